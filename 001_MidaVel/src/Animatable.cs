/*
 * Marks an object that ObjectAnimations (AnimateTo) move: a coin or a text that flies or floats
 * off in the UI.
 */
using UnityEngine;

public class Animatable : MonoBehaviour
{
}
