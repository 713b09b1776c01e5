/// <summary>
/// The suspension's spring: its stiffness, its damper, and its rest point as a fraction of the
/// travel.
/// </summary>
[System.Serializable]
public struct CarJointSpring
{
	public float Spring;
	public float Damper;
	public float TargetPosition;
}
