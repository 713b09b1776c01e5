using UnityEngine;

/// <summary>
/// WheelPhysics should be put in charge of all functionality related to simulating
/// the physics of the wheels.
/// The wheel physics will calculate forces and apply suspension upwards in the rigidbody
/// 
/// The wheel physics will also handle all collision detection for the wheels using a simple raycast.
/// </summary>
public class WheelPhysics : MonoBehaviour
{
	/// <summary>
	/// Its m_RB receives this wheel's force every grounded physics step.
	/// </summary>
	public CarChassis chasis;

	public WheelFriction m_forwardFriction;		//Friction for the forward axis of the wheel
	public WheelFriction m_sidewaysFriction;	//Friction for the sideways axis of the wheel
	public float m_forwardSlip = 0;		//The amount of slip between the tire and ground surface
	public float m_sidewaysSlip = 0;	//The amount of slip between the tire and ground surface

	/// <summary>
	/// NOT TO BE ADDED TO INSPECTOR
	/// 
	/// The following variables get updated by the car controller and wheel physics and are used in calculations
	/// </summary>
	[HideInInspector]
	public Vector3 m_totalForce = Vector3.zero;		//The total force to be applied to the rigidbody
	public Vector3 m_center;
	[HideInInspector]
	public Vector3 m_prevPosition = Vector3.zero;	//Previous position of the wheel
	[HideInInspector]
	public bool m_isGrounded = false;
	private float m_wheelMotorTorque;
	private float m_wheelBrakeTorque;
	private float m_wheelSteerAngle;
	private float m_wheelAngularVelocity;
	private float m_wheelRotationAngle;
	public float m_wheelRadius;
	public float m_wheelMass;
	private RaycastHit m_raycastHit;
	public float m_suspensionDistance;
	public float m_suspensionCompression;
	public float m_suspensionCompressionPrev;	//Compression from the last frame
	public CarJointSpring m_suspensionSpring;

	private Color GizmoColor;	//Gizmos color for drawing the wheel sphere

	//These variables are used for referencing the wheel objects in the hierarchy
	[HideInInspector]
	public Transform m_WheelObject;
	[HideInInspector]
	public Transform m_Wheelaxis;
	[HideInInspector]
	public Rigidbody m_rigidbody;
	public Transform shaft;
    /// <summary>
    /// Must be assigned: every step reads its wheel position, and its RPM when LockingDifferential
    /// is set.
    /// </summary>
    public WheelPhysics oppositeWheel;
    public LayerMask ground;
    public bool LockingDifferential;


    public float maximumRetentionAngle = 20f;

	public Vector3 Center
	{
		get { return m_center; }
		set
		{
			m_center = value;
			m_prevPosition = transform.localPosition;
		}
	}

	public float WheelRadius
	{
		get { return m_wheelRadius; }
		set { m_wheelRadius = value; }
	}

	public float SuspensionDistance
	{
		get { return m_suspensionDistance; }
		set { m_suspensionDistance = value; }
	}

	public CarJointSpring SuspensionSpring
	{
		get { return m_suspensionSpring; }
		set { m_suspensionSpring = value; }
	}

	public float Mass
	{
		get { return m_wheelMass; }
		// The floor keeps mass positive because UpdateWheel divides by it; writing m_wheelMass
		// directly skips this floor.
		set { m_wheelMass = Mathf.Max(value, 0.0001f); }
	}

	public WheelFriction ForwardFriction
    {
		get { return m_forwardFriction; }
		set { m_forwardFriction = value; }
	}

	public WheelFriction SidewaysFriction
    {
		get { return m_sidewaysFriction; }
		set { m_sidewaysFriction = value; }
	}

	public float MotorTorque
	{
		get { return m_wheelMotorTorque; }
		set { m_wheelMotorTorque = value; }
	}

	public float BrakeTorque
	{
		get { return m_wheelBrakeTorque; }
		set { m_wheelBrakeTorque = value; }
	}

	public float SteerAngle
	{
		get { return m_wheelSteerAngle; }
		set { m_wheelSteerAngle = value; }
	}

	public bool IsGrounded
	{
		get { return m_isGrounded; }
	}

	public float RPM
	{
		get { return m_wheelAngularVelocity; }
		set { m_wheelAngularVelocity = value; }
	}

	public bool GetGroundHit(out WheelHitInfo wheelHit)
	{
		wheelHit = new WheelHitInfo();

		if (m_isGrounded)
		{
			wheelHit.Collider = m_raycastHit.collider;
			wheelHit.Point = m_raycastHit.point;
			wheelHit.Normal = m_raycastHit.normal;
			wheelHit.ForwardDir = m_Wheelaxis.forward;
			wheelHit.SidewaysDir = m_Wheelaxis.right;
			wheelHit.Force = m_totalForce;
			wheelHit.ForwardSlip = m_forwardSlip;
			wheelHit.SidewaysSlip = m_sidewaysSlip;
		}

		return m_isGrounded;
	}

	public void Awake()
	{
		// Expected hierarchy: child 0 is the steering axis, whose child 0 is the visual wheel;
		// child 1 is the shaft.
		m_Wheelaxis = transform.GetChild(0);
		m_WheelObject = transform.GetChild(0).GetChild(0);
        shaft = transform.GetChild(1);
		// Goes through the setter so m_prevPosition is also recorded.
		Center = Vector3.zero;

	}

	public void Start()
    {
	}

	/// <summary>
	/// The main update of the wheel physics
	/// 
	/// Update any calculations for on ground position, friction forces and suspension forces here
	/// </summary>
	public void FixedUpdate()
	{

		/// <summary>
		/// Update the suspension raycast
		/// If the suspension is hitting the ground, we want to calculate any slips and forces
		/// </summary>
		UpdateSuspension();

		/// <summary>
		/// Update the pose of the wheel. This is used for applying any graphical properties or rotation to the visual wheel
		/// </summary>
		UpdateWheel();

		/// <summary>
		/// If the wheel is grounded, we need to update the slips and forces provided by them
		/// </summary>
		if (m_isGrounded)
		{
			CalculateSlips();
			CalculateForcesFromSlips();
			CalculateSuspensionForces();


            // Force is applied at the wheel origin, and only while grounded.
            chasis.m_RB.AddForceAtPosition(m_totalForce, transform.position);
		}

        // Faces the opposite wheel, then turns 90 degrees by side: +90 for positive local x, -90
        // otherwise (including x = 0).
        transform.rotation = Quaternion.LookRotation(oppositeWheel.m_WheelObject.position - m_WheelObject.position, chasis.transform.up)
            * Quaternion.Euler(0f, -90f*Mathf.Sign(-transform.localPosition.x), 0f);

        if (shaft != null)
        {
            shaft.localPosition = m_WheelObject.localPosition;
        }

        if(LockingDifferential)
        {
            // Moves RPM halfway to the opposite wheel's. With 100 and 60 this wheel becomes 80; if
            // the opposite wheel updates afterwards it sees 80 and becomes 70.
            RPM += (oppositeWheel.RPM - RPM) / 2f;
        }

	}

	/// <summary>
	/// This function will handle the suspension raycast and set several variables which are used by API to calculate forces and slips.
	/// 
	/// The chasis will then use these results to apply forces at the wheel positions.
	/// </summary>
	private void UpdateSuspension()
	{
        bool hit = Physics.Raycast(new Ray(m_Wheelaxis.position, -m_Wheelaxis.up), out m_raycastHit, m_wheelRadius + m_suspensionDistance);

		if (hit)
		{
			if (!m_isGrounded)
			{
				// On landing, resets the previous position so the first slip velocity excludes
				// airborne travel.
				m_prevPosition = m_WheelObject.position;
			}

			GizmoColor = Color.green;
			m_isGrounded = true;

			//Just set the compression previous to the last frames compression
			m_suspensionCompressionPrev = m_suspensionCompression;

			//Calculate the current compression based on ground raycast position and the suspension distance
			m_suspensionCompression = (m_suspensionDistance + m_wheelRadius)  - (m_raycastHit.point - m_Wheelaxis.position).magnitude;

			if (m_suspensionCompression > m_suspensionDistance)
			{
				GizmoColor = Color.red;
            }
		}

		//If we have no hit, it means the wheel is no where near the ground, so we zero out the suspension compression.
		else
		{
			m_suspensionCompression = 0;
			GizmoColor = Color.blue;
			m_isGrounded = false;
		}
	}

	/// <summary>
	/// This is only for visual update of the wheel.
	/// </summary>
	private void UpdateWheel()
	{
		//Steer the wheel
		m_Wheelaxis.localEulerAngles = new Vector3(0, m_wheelSteerAngle, 0);

		//Update the rotation of the visual wheel
		m_wheelRotationAngle += m_wheelAngularVelocity * Time.deltaTime;
		// Angular velocity is in degrees per second here; CalculateSlips converts with PI / 180.
		m_WheelObject.localEulerAngles = new Vector3(m_wheelRotationAngle, 0, 0);

		//Set the visual position of the wheel, plus some clamping
		m_WheelObject.localPosition = (-Vector3.up * Mathf.Clamp(m_suspensionDistance - m_suspensionCompression, -0.1f, m_suspensionDistance));

		/// <summary>
		/// Calculate the angular velocity of the car wheel.
		/// 
		/// Simplification is used when calculating the resistence angular velocity.
		///
		/// Notice the formula is now divided by 2 * Pi * mass. This prevents a lot of simulating speed based on
		/// the wheels of the car and the mass, since we're using a rigidbody of the car that is based on how much
		/// the tires weigh.
		/// </summary>
		if (m_isGrounded)
        {
			m_wheelAngularVelocity -= Mathf.Sign(m_wheelAngularVelocity) * Mathf.Min(Mathf.Abs(m_wheelAngularVelocity), 0.1f) + Mathf.Sign(m_forwardSlip) * ( m_forwardFriction.Evaluate(m_forwardSlip) * 4f) / (2f * Mathf.PI * m_wheelRadius) / m_wheelMass * Time.deltaTime;
		}
		//Add motor torque
		m_wheelAngularVelocity += m_wheelMotorTorque / m_wheelRadius / m_wheelMass * Time.deltaTime;

		//Add brake torque
		m_wheelAngularVelocity -= Mathf.Sign(m_wheelAngularVelocity) * Mathf.Min(Mathf.Abs(m_wheelAngularVelocity), m_wheelBrakeTorque * m_wheelRadius / m_wheelMass * Time.deltaTime);
	}

	private void CalculateSlips()
	{
		//Calculate speed this frame
		Vector3 velocity = (m_WheelObject.position - m_prevPosition) / Time.deltaTime;
		m_prevPosition = m_WheelObject.position;

		Vector3 forward = m_Wheelaxis.forward;
		Vector3 sideways = -m_Wheelaxis.right;

		//Make velocity relative to our wheel axis then we can calculate the slip
		Vector3 velForward = Vector3.Dot(velocity, forward) * forward;
		Vector3 velSideways = Vector3.Dot(velocity, sideways) * sideways;

		//Create slip vectors
        m_forwardSlip = -Mathf.Sign(Vector3.Dot(forward, velForward)) * velForward.magnitude + m_wheelAngularVelocity * Mathf.PI / 180f * m_wheelRadius;
        m_sidewaysSlip = -Mathf.Sign(Vector3.Dot(sideways, velSideways)) * velSideways.magnitude;
	}

	private void CalculateForcesFromSlips()
	{
        // Overwrites m_totalForce, so this must run before CalculateSuspensionForces adds to it.
        m_totalForce = m_Wheelaxis.forward * Mathf.Sign(m_forwardSlip) * m_forwardFriction.Evaluate(m_forwardSlip);
        m_totalForce -= m_Wheelaxis.right * Mathf.Sign(m_sidewaysSlip) * m_sidewaysFriction.Evaluate(m_sidewaysSlip);
	}

	private void CalculateSuspensionForces()
	{
        // Ground within maximumRetentionAngle of level pushes straight up, so suspension adds no
        // sideways push there; steeper ground uses the hit normal.
        Vector3 normal = Vector3.Angle(m_raycastHit.normal.normalized, Vector3.up) < maximumRetentionAngle ?
            Vector3.up : m_raycastHit.normal.normalized;
		// Rest point is TargetPosition times travel. Example: travel 0.3, target 0.5, compression
		// 0.2 gives (0.2 - 0.15) * Spring; below the rest point the force turns negative.
		m_totalForce += normal * (m_suspensionCompression - m_suspensionDistance* m_suspensionSpring.TargetPosition) * m_suspensionSpring.Spring;
		// Damping uses the compression change since the previous grounded step.
		m_totalForce += normal * ((m_suspensionCompression - m_suspensionCompressionPrev) / Time.deltaTime) * m_suspensionSpring.Damper;
	}

	//Draw the debug stuff
	public void OnDrawGizmosSelected()
	{
		// Normally 0 to 1, blending blue to cyan as compression grows.
		float m = m_suspensionCompression / m_suspensionDistance;
		Gizmos.color = new Color(0, m, 1 - m);
        Gizmos.DrawLine(transform.position - transform.parent.up * m_wheelRadius, 
            transform.position + transform.parent.up * (m_suspensionDistance - m_suspensionCompression));


		if (m_raycastHit.collider != null)
		{
            Gizmos.DrawLine(m_raycastHit.point, m_raycastHit.point + m_raycastHit.normal.normalized * (1+m));
        }

		//Draw a loop of the wheel.
		Vector3 p, pprev;
		pprev = transform.TransformPoint(m_wheelRadius * new Vector3(0, Mathf.Sin(0), Mathf.Cos(0)));
		// Traces the rim as 20 segments in the local YZ plane.
		for (int i = 1; i <= 20; ++i)
		{
			p = transform.TransformPoint(m_wheelRadius * new Vector3(0, Mathf.Sin(i / 20f * Mathf.PI * 2), Mathf.Cos(i / 20f * Mathf.PI * 2)));
			Gizmos.DrawLine(pprev, p);
			pprev = p;
		}

		Gizmos.color = Color.white;
	}
}
