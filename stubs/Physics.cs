// Stand-in for the Unity engine, which can't run here: its bodies, colliders, raycast and gizmos,
// holding only the members that the car scripts and their host call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A body that the host moves by its velocity; the stand-in does not turn it.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1;

		/// <summary>Changes velocity by force / mass over one fixed step.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => velocity += force / mass * Time.deltaTime;
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
	}

	/// <summary>Only the type of a controller's wheel entries: it collides with nothing here.</summary>
	public class WheelCollider : Collider
	{
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point, normal;
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest live SphereCollider that the ray meets within maxDistance; a ray that starts
		/// inside a sphere does not hit it. On a miss hitInfo is empty.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
			{
				Vector3 fromCenter = ray.origin - sphere.transform.position;
				float b = Vector3.Dot(fromCenter, ray.direction), c = fromCenter.sqrMagnitude - sphere.radius * sphere.radius;
				if (c < 0 || b * b < c)
					continue;
				float distance = -b - MathF.Sqrt(b * b - c);
				if (distance < 0 || distance > maxDistance)
					continue;
				maxDistance = distance;
				hitInfo.collider = sphere;
				hitInfo.point = ray.origin + ray.direction * distance;
				hitInfo.normal = (hitInfo.point - sphere.transform.position).normalized;
			}
			return hitInfo.collider != null;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		/// <summary>Every line drawn, with its colour, so that the host can show what a script drew.</summary>
		public static readonly List<(Vector3 from, Vector3 to, Color color)> Lines = new List<(Vector3 from, Vector3 to, Color color)>();

		public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to, color));
	}
}
