/*
 * Two motion modes, serializable so Unity can store and show them.
 */
using UnityEngine;

	[System.Serializable]
	public enum MotionType {
		WalkCycle,
		Grounded
	}
