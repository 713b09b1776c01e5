using UnityEngine;

/// <summary>
/// A tyre's friction force for its slip: a straight line from zero to the extremum, then to the
/// asymptote, and flat beyond it.
/// </summary>
[System.Serializable]
public struct WheelFriction
{
	public float ExtremumSlip;
	public float ExtremumValue;
	public float AsymptoteSlip;
	public float AsymptoteValue;

	/// <summary>
	/// The force for |slip|; WheelPhysics gives it the sign of the slip.
	/// </summary>
	public float Evaluate(float slip)
	{
		slip = Mathf.Abs(slip);
		if (slip < ExtremumSlip)
			return ExtremumValue * slip / ExtremumSlip;
		if (slip < AsymptoteSlip)
			return ExtremumValue + (AsymptoteValue - ExtremumValue) * (slip - ExtremumSlip) / (AsymptoteSlip - ExtremumSlip);
		return AsymptoteValue;
	}
}
