/*
 * Serializable gravity direction, strength and drag settings for physics zones.
 */
using UnityEngine;
namespace PhysicsInfo {
	[System.Serializable]
	public class PhysicsSystem{
		public Vector3 gravDirection;
		public float gravPower;
		public float dragModifier;

		

	}
}
