/*
 * Holds one speed-of-sound value in a public static field any code can change.
 */
using UnityEngine;

public static class SoundControl {
	public static float speedOfSound = 347.0f;
}
