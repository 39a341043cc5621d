/*
 * Bezier curves joined end to start into one line. Evaluate runs over all of them from 0 to 1,
 * each curve taking an equal share.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MidaVel.GameTemplate.Topfloor
{
    public class BezierSpline
    {
        public List<BezierCurve> Curves = new List<BezierCurve>();

        public BezierSpline(BezierCurve curve)
        {
            Curves.Add(curve);
        }

        public void AddCurve(BezierCurve curve)
        {
            Curves.Add(curve);
        }

        public Vector3 Evaluate(float t)
        {
            float position = Mathf.Clamp01(t) * Curves.Count;
            int index = Mathf.Min((int)position, Curves.Count - 1);
            return Curves[index].Evaluate(position - index);
        }
    }
}
