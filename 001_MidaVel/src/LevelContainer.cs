/*
 * JSON shape of a level set: name and isDefault stay out of the JSON, and DifficultyCurve builds a
 * new AnimationCurve from keyframes on each read.
 */
using UnityEngine;
using MidaVel.WordGame.Gamelogic;
using Newtonsoft.Json;

public class LevelContainer
{
	[JsonIgnore]
	public string name;
	[JsonIgnore]
	public bool isDefault;
	public WordGameLevel[] Levels;
	public int tutorialLevelCount;
	public int GradedLevels;
	public Keyframe[] keyframes;
	public WordGameLevel[] discardedLevels;
	
	[JsonIgnore]
	public AnimationCurve DifficultyCurve { get { return new AnimationCurve(keyframes); } }
}
