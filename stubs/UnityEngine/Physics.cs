// Stand-in for the Unity engine: plain physics in the fixed step. Rigidbodies move by velocity, forces,
// drag and gravity; a solid box stops a rigidbody's box from passing into it; a trigger box sends
// OnTriggerEnter to the scripts on both objects the first step they overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1, drag;
		public bool useGravity = true;
		internal Vector3 acceleration, velocityChange;

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force) acceleration += force / mass;
			else if (mode == ForceMode.Acceleration) acceleration += force;
			else if (mode == ForceMode.Impulse) velocityChange += force / mass;
			else velocityChange += force;
		}

		internal override string State() { return "(velocity " + velocity + ")"; }
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		internal Vector3 HalfSize { get { Vector3 s = transform.localScale; return new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) / 2; } }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(new Vector3(center.x * transform.localScale.x, center.y * transform.localScale.y, center.z * transform.localScale.z)); } }
		// The radius of the sphere that stands for this box when it meets another box.
		internal float Radius { get { Vector3 h = HalfSize; return Math.Min(h.x, Math.Min(h.y, h.z)); } }

		// The other box's centre in this box's frame, and how far it lies inside this box grown by its radius on each axis.
		internal Vector3 Depths(BoxCollider other, out Vector3 local)
		{
			local = Quaternion.Inverse(transform.rotation) * (other.WorldCenter - WorldCenter);
			Vector3 h = HalfSize;
			float r = other.Radius;
			return new Vector3(h.x + r - Math.Abs(local.x), h.y + r - Math.Abs(local.y), h.z + r - Math.Abs(local.z));
		}

		internal bool Overlaps(BoxCollider other)
		{
			Vector3 local;
			Vector3 d = Depths(other, out local);
			return d.x > 0 && d.y > 0 && d.z > 0;
		}

		internal override string State() { return "(" + (isTrigger ? "trigger " : "") + "size " + size + ")"; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		static bool Live(Component c) { return !c.destroyed && !c.gameObject.destroyed && !c.gameObject.asset; }

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			var boxes = Engine.objects.SelectMany(g => g.components.OfType<BoxCollider>()).Where(b => Live(b) && b.enabled).ToList();
			foreach (Rigidbody body in Engine.objects.SelectMany(g => g.components.OfType<Rigidbody>()).Where(Live).ToList()) {
				Vector3 a = body.acceleration + (body.useGravity ? gravity : Vector3.zero);
				body.velocity += a * dt + body.velocityChange;
				body.velocity *= Math.Max(0, 1 - body.drag * dt);
				body.acceleration = body.velocityChange = Vector3.zero;
				body.transform.position += body.velocity * dt;
				BoxCollider own = body.GetComponent<BoxCollider>();
				if (own == null || own.isTrigger) continue;
				foreach (BoxCollider wall in boxes)
					if (!wall.isTrigger && wall.transform.root != body.transform.root) PushOut(body, own, wall);
			}
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			foreach (BoxCollider trigger in boxes.Where(b => b.isTrigger))
				foreach (BoxCollider other in boxes)
					if (other != trigger && (trigger.rigidbody != null || other.rigidbody != null) && trigger.Overlaps(other)) {
						now.Add((trigger, other));
						if (!touching.Contains((trigger, other))) {
							trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
							other.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
						}
					}
			touching = now;
		}

		// Moves the body out of the wall along the axis of least depth and takes away its speed into the wall.
		static void PushOut(Rigidbody body, BoxCollider own, BoxCollider wall)
		{
			Vector3 local;
			Vector3 d = wall.Depths(own, out local);
			if (d.x <= 0 || d.y <= 0 || d.z <= 0) return;
			Vector3 axis;
			float depth;
			if (d.x < d.y && d.x < d.z) { axis = new Vector3(Math.Sign(local.x), 0, 0); depth = d.x; }
			else if (d.y < d.z) { axis = new Vector3(0, Math.Sign(local.y), 0); depth = d.y; }
			else { axis = new Vector3(0, 0, Math.Sign(local.z)); depth = d.z; }
			if (axis == Vector3.zero) axis = Vector3.up;
			Vector3 normal = wall.transform.rotation * axis;
			body.transform.position += normal * depth;
			float into = Vector3.Dot(body.velocity, normal);
			if (into < 0) body.velocity -= normal * into;
		}
	}
}
