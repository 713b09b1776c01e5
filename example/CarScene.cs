// The start: does the Unity engine's part for the car scripts, on the stand-in in stubs/.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the scene that a user would set up, and calls its scripts as Unity would.
/// </summary>
public static class CarScene
{
	/// <summary>
	/// Builds the ground and a car set up with OffroadCarController, lets NewPhys convert it and
	/// sets each wheel as a caller would. Returns the car.
	/// </summary>
	public static GameObject Build()
	{
		foreach (GameObject old in UnityEngine.Object.FindObjectsOfType<GameObject>())
			UnityEngine.Object.Destroy(old);
		// The ground's top is the road, at height 0.
		GameObject ground = new GameObject("ground");
		ground.transform.position = new Vector3(0, -1000, 0);
		ground.AddComponent<SphereCollider>().radius = 1000;

		GameObject car = new GameObject("car");
		car.transform.position = new Vector3(0, 0.45f, 0);
		car.AddComponent<Rigidbody>().mass = 1200;
		OffroadCarController controller = car.AddComponent<OffroadCarController>();
		foreach (string axle in new[] { "front", "rear" })
		{
			float z = axle == "front" ? 1.3f : -1.3f;
			controller.Wheels.Add(new OffroadCarController.Wheel
			{
				wheelColliderR = Part(car, axle + " right", 0.8f, z).AddComponent<WheelCollider>(),
				wheelColliderL = Part(car, axle + " left", -0.8f, z).AddComponent<WheelCollider>(),
				WheelMeshR = Part(car, axle + " right mesh", 0.8f, z).transform,
				WheelMeshL = Part(car, axle + " left mesh", -0.8f, z).transform,
				Steering = axle == "front",
				// Only the rear entry has a linked part.
				most = axle == "rear" ? Part(car, axle + " most", 0.4f, z).transform : null,
			});
		}
		// A wheel object may hold children of its own, which NewPhys replaces.
		foreach (WheelCollider collider in car.GetComponentsInChildren<WheelCollider>())
			Part(collider.gameObject, collider.name + " old", 0, 0);
		car.AddComponent<OffRoadAudio>();
		DownForce wing = Part(car, "wing", 0, -2).AddComponent<DownForce>();
		wing.liftCoefficient = -0.5f;

		// As in a loaded scene, NewPhys has its Awake once its field is set.
		GameObject rig = new GameObject("rig");
		rig.SetActive(false);
		rig.AddComponent<NewPhys>().n = car;
		rig.SetActive(true);

		WheelFriction friction = new WheelFriction { ExtremumSlip = 0.4f, ExtremumValue = 6000, AsymptoteSlip = 0.8f, AsymptoteValue = 4000 };
		foreach (WheelPhysics wheel in car.GetComponentsInChildren<WheelPhysics>())
		{
			wheel.WheelRadius = 0.35f;
			wheel.SuspensionDistance = 0.3f;
			wheel.SuspensionSpring = new CarJointSpring { Spring = 35000, Damper = 4500, TargetPosition = 0.5f };
			wheel.Mass = 20;
			wheel.ForwardFriction = friction;
			wheel.SidewaysFriction = friction;
		}
		return car;
	}

	static GameObject Part(GameObject parent, string name, float x, float z)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = parent.transform;
		part.transform.localPosition = new Vector3(x, 0, z);
		return part;
	}

	/// <summary>
	/// Calls a script's message by name, private or not, as Unity does.
	/// </summary>
	public static void Send(MonoBehaviour script, string message) =>
		script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(script, null);

	/// <summary>
	/// One fixed step: the scripts' FixedUpdate, then gravity and the car's motion. Returns the
	/// force that DownForce put on the car.
	/// </summary>
	public static Vector3 Step(GameObject car)
	{
		Rigidbody body = car.GetComponent<Rigidbody>();
		foreach (WheelPhysics wheel in car.GetComponentsInChildren<WheelPhysics>())
			wheel.FixedUpdate();
		Vector3 pushed = ForceOf(body, () =>
		{
			foreach (DownForce downForce in car.GetComponentsInChildren<DownForce>())
				Send(downForce, "FixedUpdate");
		});
		body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
		car.transform.position += body.velocity * Time.deltaTime;
		return pushed;
	}

	/// <summary>
	/// The force that a script's step puts on the body, read from the velocity that it adds.
	/// </summary>
	public static Vector3 ForceOf(Rigidbody body, Action step)
	{
		Vector3 before = body.velocity;
		step();
		return (body.velocity - before) * body.mass / Time.deltaTime;
	}

	static void Main()
	{
		GameObject car = Build();
		CarChassis chassis = car.GetComponent<CarChassis>();
		Rigidbody body = car.GetComponent<Rigidbody>();
		Transform wing = car.GetComponentsInChildren<DownForce>()[0].transform;
		Console.WriteLine($"NewPhys turned the car into {chassis.wheels.Count} WheelPhysics; controller left: {car.GetComponent<OffroadCarController>() != null}");
		foreach (wheelAxis axis in chassis.wheels)
		{
			axis.wheel.MotorTorque = 1500;
			axis.wheel.SteerAngle = axis.streering ? 15 : 0;
		}
		for (int step = 1; step <= 150; step++)
		{
			Vector3 downForce = Step(car);
			if (step % 30 != 0)
				continue;
			Console.WriteLine($"t={step * Time.deltaTime:F1}s height {car.transform.position.y:F3} velocity {body.velocity} DownForce {downForce} along wing up {wing.up}");
			foreach (wheelAxis axis in chassis.wheels)
			{
				axis.wheel.GetGroundHit(out WheelHitInfo hit);
				Console.WriteLine($"  {axis.wheel.name,-11} grounded {axis.wheel.IsGrounded} compression {axis.wheel.m_suspensionCompression:F3} RPM {axis.wheel.RPM,7:F1} point {hit.Point} force {hit.Force} facing {hit.ForwardDir}");
			}
		}
		Console.WriteLine($"Gizmos of {chassis.wheels[0].wheel.name}:");
		chassis.wheels[0].wheel.OnDrawGizmosSelected();
		foreach (var line in Gizmos.Lines)
			Console.WriteLine($"  {line.from} -> {line.to} {line.color}");
	}
}
