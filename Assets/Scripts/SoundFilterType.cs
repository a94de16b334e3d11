using UnityEngine;

/// <summary>
/// Serialized as integers; changing a value remaps existing inspector choices.
/// </summary>
[System.Serializable] //add to inspector
public enum SoundFilterType
{
    Filter_HighPass = 0,
    Filter_LowPass = 1,
    Filter_Echo = 2,
    Filter_KeyChange = 3
}
