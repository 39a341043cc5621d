/*
 * The animation curves the word game's views ease their letters and boxes with (Resources/Curves).
 * Each runs over time 0 to 1 and ends at 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Curves")]
public class Curves : SingletonAsset<Curves>
{
    public AnimationCurve smallBounce;
    public AnimationCurve undershoot;
    public AnimationCurve bounce;
    public AnimationCurve logarithmic;
    public AnimationCurve smooth;
    public AnimationCurve staticScaleBounce;
}
