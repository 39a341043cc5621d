/*
 * Places a given number of points evenly on a circle in the XY plane, starting at angle zero and
 * going counterclockwise, and optionally returns them in random order.
 */
using System.Linq;
using UnityEngine;

public class LetterCircle
{
	private const int CIRCLE_ANGLE = 360;

	public Vector3[] GetLetterPositions(int numLetters, float radius, Vector3 center, bool randomize = true)
	{
		Vector3[] letterPositions = new Vector3[numLetters];

		for (int i = 0; i < numLetters; i++)
		{
			// The step between points is 360 / numLetters degrees, so 4 letters land at 0, 90, 180
			// and 270 degrees.
			float angle = (((float)CIRCLE_ANGLE / numLetters) * i);
			letterPositions[i] = center + (new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * radius);
		}

		if (randomize)
		{
            letterPositions = letterPositions.OrderBy(x => UnityEngine.Random.Range(0, 1000)).ToArray();
		}

		return letterPositions;
	}
}
