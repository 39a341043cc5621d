/*
 * The object AdService runs the ad code's coroutines on.
 */
using UnityEngine;

public class AdServiceRunner : MonoBehaviour
{
}
