/*
 * Draws the line that follows the player's finger across letters. The line is a Bezier spline with
 * one curve per touched letter, and its end is pulled to the current pointer position.
 * Notifications drive it: a new game registers it for input, game over unregisters it, a touched
 * letter appends a curve, and an untouched letter drops the newest curve. OnInputMove reshapes the
 * last curve and resamples the LineRenderer. OnInputUp clears all state so the next drag starts
 * fresh.
 */
using MidaVel.GameTemplate.Interaction;
using MidaVel.Plugin.Backend;
using System;
using UnityEngine;
using MidaVel.GameTemplate.Topfloor;
using System.Collections.Generic;

namespace MidaVel.WordGame.Views
{
	[RequireComponent(typeof(LineRenderer))]
	public class BezierLine : MonoBehaviour, IInputHandler
	{
		/// <summary>
		/// Number of LineRenderer samples added per curve. The position count is always 1 +
		/// pointsPerSegment × letters.
		/// </summary>
		[SerializeField]
		private int pointsPerSegment = 10;

		/// <summary>
		/// Handle length at a joint, as a fraction of the distance between the two neighbouring
		/// points.
		/// </summary>
		[Range(0, 1)]
		[SerializeField]
		private float handleDistanceRelation = 0.2f;

		/// <summary>
		/// Every spline point is flattened onto this z plane.
		/// </summary>
		private const float Z_POS = 0;

		private LineRenderer line;
		private List<LetterView> letters;
		private BezierSpline bezier;

		private void Awake()
		{
			line = GetComponent<LineRenderer>();
			letters = new List<LetterView>();

			line.positionCount = 1;
		}
		private void OnEnable()
		{
			Notifications.Instance.Register("On New Game", OnNewGame);
			Notifications.Instance.Register("On Game Over", OnGameOver);
			Notifications.Instance.Register("On Letter Touched", AddLetterPoint);
			Notifications.Instance.Register("On Letter Untouched", RemoveLetterPoint);
		}

		private void OnDisable()
		{
			Notifications.Instance.Unregister("On New Game", OnNewGame);
			Notifications.Instance.Unregister("On Game Over", OnGameOver);
			Notifications.Instance.Unregister("On Letter Touched", AddLetterPoint);
			Notifications.Instance.Unregister("On Letter Untouched", RemoveLetterPoint);
		}

		/// <summary>
		/// Smooths the joint at p2 between curve curveIndex-1 and curve curveIndex. Both handles
		/// lie on the p1→p3 direction, so the tangent is continuous across p2. Example: p1 = (0,0),
		/// p3 = (10,0) and relation 0.2 give a length of 2, so the handles sit at p2 - (2,0) and p2
		/// + (2,0).
		/// </summary>
		private void SetHandles(int curveIndex, Vector3 p1, Vector3 p2, Vector3 p3)
		{
			var direction = (p3 - p1).normalized;
			var distance = Vector3.Distance(p1, p3) * handleDistanceRelation;
			Vector3 handle1 = p2 - direction * distance;
			Vector3 handle2 = p2 + direction * distance;

			bezier.Curves[curveIndex - 1].BezierPoints[0] = p1;
			bezier.Curves[curveIndex - 1].BezierPoints[3] = p2;
			bezier.Curves[curveIndex].BezierPoints[0] = p2;
			bezier.Curves[curveIndex].BezierPoints[3] = p3;
			bezier.Curves[curveIndex - 1].BezierPoints[2] = handle1;
			bezier.Curves[curveIndex].BezierPoints[1] = handle2;
		}
		private void OnNewGame(object payload)
		{
			Notifications.Instance.Dispatch("Register Input", this);
		}

		private void OnGameOver(object payload)
		{
			Notifications.Instance.Dispatch("Unregister Input", this);
		}

		private void AddLetterPoint(object payload)
		{
			if(payload is LetterView)
			{
				line.enabled = true;
				var letter = payload as LetterView;

				letters.Add(letter);
				line.positionCount += pointsPerSegment;

				if(bezier == null)
				{
					// The first three control points start at the letter. The end point stays at
					// zero until the next OnInputMove moves it to the pointer.
					bezier = new BezierSpline(new BezierCurve(new Vector3[] {
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						Vector3.zero
					}));
				}
				else
				{
					bezier.AddCurve(new BezierCurve(new Vector3[] {
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						new Vector3(letter.transform.position.x, letter.transform.position.y, Z_POS),
						Vector3.zero
					}));
				}
			}
		}

		private void RemoveLetterPoint(object payload)
		{
			if (payload is LetterView)
			{
				var letter = payload as LetterView;

				letters.Remove(letter);
				line.positionCount -= pointsPerSegment;

				// Drops the newest curve, whichever letter was released.
				bezier.Curves.RemoveAt(bezier.Curves.Count - 1);
			}
		}

		public void OnInputUp(InputAction action)
		{
			letters.Clear();
			line.enabled = false;
			line.positionCount = 1;

            if (bezier != null)
            {
                bezier.Curves.Clear();
            }
            bezier = null;
		}

		public void OnInputMove(InputAction action)
		{
			if(bezier != null)
			{
				bezier.Curves[bezier.Curves.Count - 1].BezierPoints[3] = action.WorldPosition;

				var direction = action.WorldPosition - new Vector3(letters[letters.Count - 1].transform.position.x, letters[letters.Count - 1].transform.position.y, Z_POS);
				// The second handle sits a quarter of the way back from the pointer toward the
				// last letter.
				bezier.Curves[bezier.Curves.Count - 1].BezierPoints[2] = action.WorldPosition - direction / 4;

				if(letters.Count == 1)
				{
					// With a single letter, the first handle sits a quarter of the way from that
					// letter toward the pointer.
					bezier.Curves[0].BezierPoints[1] = new Vector3(letters[0].transform.position.x, letters[0].transform.position.y, Z_POS) + direction / 4;
				}

				// The step size spreads the samples over the whole spline. Example: 2 letters and
				// 10 points per segment give 21 positions and t = 1/20, so i runs over parameters
				// 0 to 1.
				var t = 1.0f / (pointsPerSegment * bezier.Curves.Count);
				for(var i = 0; i < line.positionCount; i++)
				{
					line.SetPosition(i, bezier.Evaluate(i * t));
				}
			}

			// Joint smoothing runs after the samples are taken, so the adjusted handles appear on
			// the next move.
			if(letters.Count > 1)
			{
				var p1 = new Vector3(letters[letters.Count - 2].transform.position.x, letters[letters.Count - 2].transform.position.y, Z_POS);
				var p2 = new Vector3(letters[letters.Count - 1].transform.position.x, letters[letters.Count - 1].transform.position.y, Z_POS);
				var p3 = bezier.Curves[bezier.Curves.Count - 1].BezierPoints[3];
				SetHandles(bezier.Curves.Count - 1, p1, p2, p3);
			}
		}

		public void OnInputDown(InputAction action)
		{

		}
	}
}
