using UnityEngine;

/// <summary>
/// The car's engine; NewPhys hands it the chassis that it drives.
/// </summary>
public class CarEngine : MonoBehaviour
{
    public CarChassis _CC;
}
