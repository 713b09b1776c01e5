/*
 * xUnit tests for the car rig that CarScene builds, run against the engine in stubs/. Each test
 * gets a new class instance, whose field initializer rebuilds the scene from scratch, so no test
 * sees another's car. Forces are read through CarScene.ForceOf, which turns the velocity a single
 * step adds into force as change times mass over the 0.02 s step. Lift puts the car in the air for
 * the airborne cases, while the other tests leave the wheels on the road where Build placed them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is shared static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CarTests
{
	/// <summary>
	/// Build first destroys every GameObject in the shared scene, so a bump or loose object left by
	/// an earlier test is gone before this car exists.
	/// </summary>
	readonly GameObject car = CarScene.Build();
	readonly WheelPhysics frontRight;
	readonly Rigidbody body;

	public CarTests()
	{
		// Index 0 is the front right wheel, in the order that the first test asserts.
		frontRight = car.GetComponent<CarChassis>().wheels[0].wheel;
		body = car.GetComponent<Rigidbody>();
	}

	/// <summary>The force that one step of the wheel puts on the body.</summary>
	Vector3 Push(WheelPhysics wheel) => CarScene.ForceOf(body, wheel.FixedUpdate);

	/// <summary>
	/// Height 5 is far beyond the wheel radius 0.35 plus travel 0.30 that Build sets, so the tests
	/// use this as a wheel in the air.
	/// </summary>
	void Lift() => car.transform.position = new Vector3(0, 5, 0);

	[Fact]
	public void NewPhysTurnsTheControllerCarIntoTheRig()
	{
		CarChassis chassis = car.GetComponent<CarChassis>();
		Assert.Equal(new[] { "front right", "front left", "rear right", "rear left" }, chassis.wheels.Select(a => a.wheel.name));
		Assert.Equal(new[] { true, true, false, false }, chassis.wheels.Select(a => a.streering));
		for (int i = 0; i < 4; i++)
		{
			WheelPhysics physics = chassis.wheels[i].wheel;
			Transform wheel = physics.transform;
			// i ^ 1 pairs 0 with 1 and 2 with 3, the right and left wheels of one axle.
			Assert.Same(chassis.wheels[i ^ 1].wheel, physics.oppositeWheel);
			Assert.Equal(new[] { "wheel", "wheel", wheel.name + " mesh" }, new[] { wheel.GetChild(0), wheel.GetChild(0).GetChild(0), wheel.GetChild(0).GetChild(0).GetChild(0) }.Select(t => t.name));
			Assert.Equal(new[] { wheel.GetChild(0), wheel.GetChild(0).GetChild(0), wheel.GetChild(1) }, new[] { physics.m_Wheelaxis, physics.m_WheelObject, physics.shaft });
			// Only the rear entry has a linked part, which hangs on its right wheel's shaft.
			Assert.Equal(i == 2 ? new[] { "shaft", "rear most" } : new[] { "shaft" }, wheel.GetChild(1).gameObject.GetComponentsInChildren<Transform>().Select(t => t.name));
		}
		Assert.Same(chassis, car.GetComponent<CarEngine>()._CC);
		Assert.Same(body, chassis.m_RB);
		Assert.Empty(car.GetComponentsInChildren<WheelCollider>());
		Assert.Null(car.GetComponent<OffRoadAudio>());
		Assert.Null(car.GetComponent<OffroadCarController>());
	}

	[Fact]
	public void SuspensionPushesByItsSpringAndDamperAndNotInTheAir()
	{
		// Wheel 0.35 then 0.33 over the road (which curves 1 mm lower there): compression 0.30 then
		// 0.32 of radius 0.35 plus travel 0.30, rest point 0.15.
		car.transform.position = new Vector3(0, 0.35f, 0);
		frontRight.FixedUpdate();
		car.transform.position = new Vector3(0, 0.33f, 0);
		Vector3 pushed = Push(frontRight);
		Assert.True(frontRight.IsGrounded);
		// Spring (0.32 - 0.15) * 35000 = 5950 plus damper at 0.02 m over one 0.02 s step, 1 m/s *
		// 4500 = 4500, gives 10450; the margin of 60 covers the road's curve.
		Assert.Equal((0.32 - 0.15) * 35000 + 0.02 / 0.02 * 4500, pushed.y, 60.0);

		Lift();
		Assert.Equal(Vector3.zero, Push(frontRight));
		Assert.False(frontRight.IsGrounded);
	}

	[Fact]
	public void MotorBrakeSteeringAndLockingDifferentialDriveTheWheel()
	{
		Lift();
		frontRight.MotorTorque = 100;
		frontRight.FixedUpdate();
		// Expected value: 100 / 0.35 = 285.7, / 20 = 14.29, * 0.02 = 0.2857.
		Assert.Equal(100 / 0.35 / 20 * 0.02, frontRight.RPM, 4);

		frontRight.MotorTorque = 0;
		frontRight.BrakeTorque = 1000;
		frontRight.FixedUpdate();
		Assert.Equal(0, frontRight.RPM);
		frontRight.RPM = -100;
		frontRight.FixedUpdate();
		// Braking from -100 must bring the spin toward zero without passing it.
		Assert.InRange(frontRight.RPM, -99.9, 0);

		frontRight.SteerAngle = 30;
		frontRight.FixedUpdate();
		Assert.Equal(30, Vector3.Angle(frontRight.transform.forward, frontRight.m_Wheelaxis.forward), 0.1);
		Assert.True(Vector3.Dot(frontRight.transform.right, frontRight.m_Wheelaxis.forward) > 0);

		frontRight.BrakeTorque = 0;
		frontRight.RPM = 100;
		frontRight.oppositeWheel.RPM = 60;
		frontRight.LockingDifferential = true;
		frontRight.FixedUpdate();
		// 80 is the mean of this wheel's 100 and the opposite wheel's 60.
		Assert.Equal(80, frontRight.RPM, 4);
	}

	[Fact]
	public void GetGroundHitTellsWhereTheWheelTouches()
	{
		frontRight.FixedUpdate();
		Assert.True(frontRight.GetGroundHit(out WheelHitInfo hit));
		Assert.Equal(0, (new Vector3(0.8f, 0, 1.3f) - hit.Point).magnitude, 0.01);
		Assert.Equal(0, Vector3.Angle(Vector3.up, hit.Normal), 1.0);

		Lift();
		frontRight.FixedUpdate();
		Assert.False(frontRight.GetGroundHit(out hit));
	}

	[Fact]
	public void GizmosDrawTheSuspensionTheHitNormalAndTheRim()
	{
		frontRight.FixedUpdate();
		frontRight.GetGroundHit(out WheelHitInfo hit);
		Gizmos.Lines.Clear();
		frontRight.OnDrawGizmosSelected();
		var lines = Gizmos.Lines;
		Vector3 center = frontRight.transform.position;
		// 22 lines are the suspension line, the hit normal and 20 rim segments.
		Assert.Equal(22, lines.Count);
		// From one radius below the wheel to the travel left above it: 0.45 - 0.35 and 0.45 + 0.30 - 0.20.
		Assert.Equal(0.10, lines[0].from.y, 0.01);
		Assert.Equal(0.55, lines[0].to.y, 0.01);
		Assert.Equal(hit.Point, lines[1].from);
		Assert.Equal(0, Vector3.Angle(hit.Normal, lines[1].to - lines[1].from), 0.1);
		Assert.All(lines.Skip(2), line => Assert.Equal(0.35, (line.from - center).magnitude, 0.001));
		// Each of 20 chords on a circle of radius 0.35 spans 2 * 0.35 * sin(PI / 20), about
		// 0.1095, so the total is about 2.19.
		Assert.Equal(20 * 0.7 * Mathf.Sin(Mathf.PI / 20), lines.Skip(2).Sum(line => (line.to - line.from).magnitude), 0.001);
		// The last segment ends where the first begins, so the rim is closed.
		Assert.Equal(0, (lines[2].from - lines[21].to).magnitude, 0.001);

		Lift();
		frontRight.FixedUpdate();
		lines.Clear();
		frontRight.OnDrawGizmosSelected();
		// With no ground hit the normal line is missing, leaving 21.
		Assert.Equal(21, lines.Count);
	}

	[Fact]
	public void DownForcePushesItsParentsBodyAlongItsUpBySpeedSquared()
	{
		DownForce wing = car.GetComponentsInChildren<DownForce>()[0];
		wing.transform.rotation = Quaternion.Euler(0, 0, 30);
		body.velocity = new Vector3(0, 0, 10);
		Vector3 pushed = CarScene.ForceOf(body, () => CarScene.Send(wing, "FixedUpdate"));
		// Lift coefficient -0.5 times speed squared 100 gives -50 along the wing's up.
		Assert.Equal(0, (pushed - -0.5f * 100 * wing.transform.up).magnitude, 0.01);

		DownForce loose = new GameObject("loose").AddComponent<DownForce>();
		// A DownForce on an object with no body above it must not throw.
		Assert.Null(Record.Exception(() => CarScene.Send(loose, "FixedUpdate")));
	}

	[Theory]
	[InlineData(0.5f, 5)] // rising to the extremum
	[InlineData(2, 8)] // from the extremum down to the asymptote
	[InlineData(5, 6)] // flat beyond the asymptote
	[InlineData(-2, 8)] // negative slip: the same force
	public void FrictionFollowsItsCurve(float slip, double force) =>
		Assert.Equal(force, new WheelFriction { ExtremumSlip = 1, ExtremumValue = 10, AsymptoteSlip = 3, AsymptoteValue = 6 }.Evaluate(slip), 0.0001);

	[Theory]
	[InlineData(10, false)]
	[InlineData(30, true)]
	public void SuspensionPushesUpOnGentleGroundAndAlongTheNormalOnSteeperThanMaximumRetentionAngle(float slope, bool steep)
	{
		// With every field zero, Evaluate skips both ramps and returns AsymptoteValue, 0, for any
		// slip, so friction adds no force to the push measured.
		frontRight.ForwardFriction = frontRight.SidewaysFriction = default;
		// A bump whose surface 0.3 under the wheel is tilted by slope.
		Vector3 normal = new Vector3(Mathf.Sin(slope * Mathf.PI / 180), Mathf.Cos(slope * Mathf.PI / 180), 0);
		GameObject bump = new GameObject("bump");
		// The sphere's centre sits one radius back along the normal from the point 0.3 under the
		// wheel, so its surface there faces along normal.
		bump.transform.position = frontRight.transform.position - new Vector3(0, 0.3f, 0) - normal;
		bump.AddComponent<SphereCollider>().radius = 1;
		Vector3 pushed = Push(frontRight);
		Assert.Equal(0, Vector3.Angle(steep ? normal : Vector3.up, pushed), 0.1);
	}

	[Fact]
	public void MassIsKeptAboveZeroForTheWheelsSpin()
	{
		Lift();
		frontRight.Mass = 0;
		frontRight.MotorTorque = 1;
		frontRight.FixedUpdate();
		// The test asserts only that a zero mass leaves RPM finite.
		Assert.True(float.IsFinite(frontRight.RPM));
	}
}
