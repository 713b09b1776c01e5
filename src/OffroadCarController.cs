using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A car set up with wheel colliders, which NewPhys turns into the project's own rig.
/// </summary>
public class OffroadCarController : MonoBehaviour
{
    public Vector3 CenterOfMass;
    public List<Wheel> Wheels = new List<Wheel>();

    /// <summary>
    /// A right and left wheel: their colliders and meshes, whether they steer, and the part hung
    /// on the right wheel's shaft.
    /// </summary>
    [System.Serializable]
    public class Wheel
    {
        public WheelCollider wheelColliderR;
        public WheelCollider wheelColliderL;
        public Transform WheelMeshR;
        public Transform WheelMeshL;
        public bool Steering;
        /// <summary>
        /// May be null.
        /// </summary>
        public Transform most;
    }
}
