using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car's body as NewPhys sets it up: its centre of mass, its rigidbody and its wheels.
/// </summary>
public class CarChassis : MonoBehaviour
{
    public Vector3 COM;
    public Rigidbody m_RB;
    public List<wheelAxis> wheels;
}

/// <summary>
/// One wheel of the chassis, and whether the motor drives it and the steering turns it.
/// </summary>
[System.Serializable]
public class wheelAxis
{
    public WheelPhysics wheel;
    public bool motor;
    public bool streering;
}
