/*
 * Each physics step, pushes the parent rigidbody along this object's up axis, at this object's
 * position, with a force growing with squared speed.
 */
using UnityEngine;

public class DownForce : MonoBehaviour
{
    Rigidbody body;

    public float liftCoefficient;

    void Awake() { body = GetComponentInParent<Rigidbody>(); }

    void FixedUpdate()
    {
        if(body != null)
        {
            // Doubling speed quadruples the force; a negative coefficient pushes downward instead.
            float f = liftCoefficient * body.velocity.sqrMagnitude;
            body.AddForceAtPosition(f * transform.up, transform.position);
        }
    }
}
