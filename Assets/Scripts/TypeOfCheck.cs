using UnityEngine;

/// <summary>
/// Stored as integers when serialized; keep existing numbers unchanged.
/// </summary>
public enum TypeOfCheck
{
    Check_Enemy = 0,
    Check_Objects = 1
}
