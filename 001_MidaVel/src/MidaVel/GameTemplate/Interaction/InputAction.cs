/*
 * Records one pointer gesture as world-space points, each paired with a Time.time stamp. AddPoint
 * keeps the two lists the same length. Update always stores the latest positions but samples a new
 * point only after more than 0.05 seconds. Distance, speed and direction are all read from the
 * tail of the lists. Several of these read index Count-2, so they need at least two samples.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MidaVel.GameTemplate.Interaction
{
	public class InputAction
	{
		/// <summary>
		/// Caps how many trailing segments GetSpeed(int) and GetDirection consider.
		/// </summary>
		private const int AVERAGE_SEGMENTS = 5;
		private const float SWIPE_FREQUENCY = 0.05f;

		[SerializeField]
		public List<Vector3> points;

		[SerializeField]
		public List<float> timestamps;

		public Vector2 ScreenPosition
		{
			get;
			private set;
		}

		public Vector3 WorldPosition
		{
			get;
			private set;
		}

		public InputType type;

		public InputAction(InputType type)
		{
			points = new List<Vector3>();
			timestamps = new List<float>();
			this.type = type;
		}

		public float GetSegmentDistance()
		{
			return Vector3.Distance(points[points.Count - 2], points[points.Count - 1]);
		}

		internal float GetTotalTime()
		{
			return timestamps.Last() - timestamps.First();
		}

		internal float GetTotalDistance()
		{
			return GetSegmentDistance(0);
		}

		public float GetSegmentDistance(int startIndex)
		{
			float distance = 0f;
			// A startIndex equal to Count passes the check and returns 0.
			if (startIndex < 0 || startIndex > points.Count)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			for (int i = startIndex; i < points.Count - 1; i++)
			{
				distance += Vector3.Distance(points[i], points[i + 1]);
			}
			return distance;
		}

		internal void Update(Vector2 screenPosition, Vector3 worldPosition)
		{
			ScreenPosition = screenPosition;
			WorldPosition = worldPosition;
			// LastRecordedUpdate gives -1 on an empty list, so the first Update always samples.
			// With a last stamp of 2.00, a call at 2.04 is skipped and a call at 2.06 is recorded.
			if (LastRecordedUpdate() + SWIPE_FREQUENCY < Time.time)
			{
				AddPoint(worldPosition);
			}
		}

		internal Vector3 GetVelocity()
		{
			return GetSpeed(AVERAGE_SEGMENTS) * GetDirection();
		}

		public float GetSegmentDistance(int startIndex, int endIndex)
		{
			float distance = 0f;
			if (startIndex < 0 || endIndex > points.Count)
			{
				throw new System.ArgumentOutOfRangeException();
			}
			// endIndex counts points, so the loop sums the segments between points startIndex and
			// endIndex-1.
			for (int i = startIndex; i < endIndex - 1; i++)
			{
				distance += Vector3.Distance(points[i], points[i + 1]);
			}
			return distance;
		}

		public float GetSpeed()
		{
			float time = Mathf.Abs(timestamps[timestamps.Count - 2] - timestamps[timestamps.Count - 1]);
			// Returns 0 when the last two samples share a timestamp.
			return time > 0f ? GetSegmentDistance() / time : 0f;
		}

		public float GetSpeed(int segments)
		{
			// With 8 points and 5 segments, the distance is summed from point 2 to point 7 and
			// divided by the time between stamps 2 and 7. With fewer points, the whole path is
			// divided by the whole duration.
			if (points.Count - 1 >= segments)
			{
				return GetSegmentDistance(points.Count - segments - 1) / Mathf.Abs(timestamps[timestamps.Count - segments - 1] - timestamps[timestamps.Count - 1]);
			}
			return GetSegmentDistance(0) / Mathf.Abs(timestamps[0] - timestamps[timestamps.Count - 1]);
		}

		public Vector3 GetDirection()
		{
			if (points.Count < 2)
			{
				return Vector3.zero;
			}
			int index = points.Count - 1;
			// Walks back over at most 5 segments, skipping any shorter than 0.1 (a squared length
			// under 0.01), and returns the newest longer one. If all are short, it falls back to
			// the last segment.
			while (index > 0 && index >= points.Count - AVERAGE_SEGMENTS)
			{
				if ((points[index] - points[index - 1]).sqrMagnitude < 0.01f)
				{
					index--;
				}
				else
				{
					return (points[index] - points[index - 1]).normalized;
				}
			}
			return (points[points.Count - 1] - points[points.Count - 2]).normalized;
		}

		internal void AddPoint(Vector3 point)
		{
			points.Add(point);
			timestamps.Add(Time.time);
		}

		public float LastRecordedUpdate()
		{
			if (timestamps != null && timestamps.Count > 0)
			{
				return timestamps.Last();
			}
			return -1f;
		}
	}
}
