/*
 * A cubic Bezier curve: BezierPoints holds the start point, its handle, the end point's handle and
 * the end point.
 */
using UnityEngine;

namespace MidaVel.GameTemplate.Topfloor
{
    public class BezierCurve
    {
        public Vector3[] BezierPoints;

        public BezierCurve(Vector3[] bezierPoints)
        {
            BezierPoints = bezierPoints;
        }

        /// <summary>
        /// The point at t, from the start (0) to the end (1).
        /// </summary>
        public Vector3 Evaluate(float t)
        {
            float u = 1f - t;
            return u * u * u * BezierPoints[0]
                + 3f * u * u * t * BezierPoints[1]
                + 3f * u * t * t * BezierPoints[2]
                + t * t * t * BezierPoints[3];
        }
    }
}
