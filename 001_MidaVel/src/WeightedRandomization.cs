/*
 * Picks one item from a list, each with a chance in proportion to its integer Weight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WeightedRandomization
{
	public static T Choose<T>(List<T> list) where T : IWeighted
	{
		if (list.Count == 0)
		{
			// An empty list gives default(T), which is null for reference types.
			return default(T);
		}
		int totalWeight = list.Sum((T c) => c.Weight);
		int result = Random.Range(0, totalWeight);
		int previousWeights = 0;
		foreach (T val in list)
		{
			// Returns val once result falls inside its span from previousWeights up to previousWeights +
			// Weight. With weights 3 and 1, a result of 3 passes over the first item and picks the
			// second.
			for (int i = previousWeights; i < val.Weight + previousWeights; i++)
			{
				if (i >= result)
				{
					return val;
				}
			}
			previousWeights += val.Weight;
		}
		return list.First();
	}
}
