using UnityEngine;

/// <summary>
/// The car's sound; NewPhys removes it.
/// </summary>
public class OffRoadAudio : MonoBehaviour
{
}
