/*
 * Replaces an off-road controller setup on the object in n with engine, chassis and per-wheel
 * physics components when this script wakes. For each wheel entry it turns the two collider
 * objects into linked left/right WheelPhysics wheels and records their axis data and optional
 * trailer. It then rebuilds each wheel's children into a wheel/rotator/shaft chain carrying the
 * visual mesh. Finally it hands the wheel list to the chassis and removes the old controller.
 * WheelHitInfo holds per-wheel contact data.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewPhys : MonoBehaviour
{
    /// <summary>
    /// Must hold OffroadCarController and Rigidbody components, or Awake fails on the first lookup.
    /// </summary>
    public GameObject n;
	void Awake ()
    {
        OffroadCarController co = n.GetComponent<OffroadCarController>();
        OffRoadAudio au = n.GetComponent<OffRoadAudio>();
        Destroy(au);
        CarEngine en = n.AddComponent<CarEngine>();
        CarChassis ch = n.AddComponent<CarChassis>();
        en._CC = ch;
        ch.COM = co.CenterOfMass;
        ch.m_RB = n.GetComponent<Rigidbody>();
        // Holds two axes per wheel entry, right then left, so entry i's wheels sit at indices 2i
        // and 2i+1.
        List<wheelAxis> axises = new List<wheelAxis>();
        // Holds one slot per entry, null when it has no most object, so trailers[i] stays aligned
        // with co.Wheels[i].
        List<GameObject> trailers = new List<GameObject>();
        foreach (var entry in co.Wheels)
        {
            // Kept inactive so the wheel scripts wake only once their children are built below.
            entry.wheelColliderR.gameObject.SetActive(false);
            entry.wheelColliderL.gameObject.SetActive(false);
            WheelPhysics wr = entry.wheelColliderR.gameObject.AddComponent<WheelPhysics>();
            WheelPhysics wl = entry.wheelColliderL.gameObject.AddComponent<WheelPhysics>();
            // Both wheels get a 0.3 radius sphere collider.
            SphereCollider s = wr.gameObject.AddComponent<SphereCollider>();
            s.radius = 0.3f;
            SphereCollider s1 = wl.gameObject.AddComponent<SphereCollider>();
            s1.radius = 0.3f;
            wl.oppositeWheel = wr;
            wr.oppositeWheel = wl;
            axises.Add(new wheelAxis { wheel = wr, motor = true, streering = entry.Steering });
            axises.Add(new wheelAxis { wheel = wl, motor = true, streering = entry.Steering }); 
            if (entry.most != null)
            {
                trailers.Add(entry.most.gameObject);
            }
            else
            {
                trailers.Add(null);
            }
            // Only the original components are destroyed; their game objects stay as the new
            // wheels.
            Destroy(entry.wheelColliderL);
            Destroy(entry.wheelColliderR);
        }
        int axById = 0;
        foreach (var axis in axises)
        {
            Transform[] t = axis.wheel.gameObject.GetComponentsInChildren<Transform>(true);
            foreach (var k in t)
            {
                if (k != axis.wheel.gameObject.transform)
                {
                    // Destroy waits for the frame's end, so the old children leave the wheel now,
                    // before its Awake reads children 0 and 1.
                    k.parent = null;
                    Destroy(k.gameObject);
                }
            }
            GameObject parent = new GameObject();
            GameObject rotator = new GameObject();
            GameObject shaft = new GameObject();
            parent.name = "wheel";
            rotator.name = "wheel";
            shaft.name = "shaft";
            // The wheel holder is attached before the shaft, making them children 0 and 1
            // respectively.
            parent.transform.parent = axis.wheel.gameObject.transform;
            shaft.transform.parent = axis.wheel.gameObject.transform;
            rotator.transform.parent = parent.transform;
            parent.transform.localPosition = Vector3.zero;
            shaft.transform.localPosition = Vector3.zero;
            rotator.transform.localPosition = Vector3.zero;
            // Even index means the right wheel of entry axById / 2, odd means the left; for
            // example axById 3 gives entry 1, left mesh.
            if (axById % 2 == 0)
            {
                // A trailer follows only the right wheel's shaft.
                if (trailers[axById / 2] != null) { trailers[axById / 2].transform.parent = shaft.transform; }
                co.Wheels[axById / 2].WheelMeshR.parent = rotator.transform;
                co.Wheels[axById / 2].WheelMeshR.localPosition = Vector3.zero;
            }
            else
            {
                co.Wheels[axById / 2].WheelMeshL.parent = rotator.transform;
                co.Wheels[axById / 2].WheelMeshL.localPosition = Vector3.zero;
            }
            axis.wheel.enabled = true;
            // The chassis is set before activation, so the wheel already has it when it wakes.
            axis.wheel.chasis = ch;
            axis.wheel.gameObject.SetActive(true);
            axById++;
        }
        ch.wheels = axises;
        // Removed last, since the loops above read its Wheels and CenterOfMass.
        Destroy(co);
	}	
}
public struct WheelHitInfo
{
    public Collider Collider;
    public Vector3 Point;
    public Vector3 Normal;
    public Vector3 ForwardDir;
    public Vector3 SidewaysDir;
    public Vector3 Force;
    public float ForwardSlip;
    public float SidewaysSlip;
}
