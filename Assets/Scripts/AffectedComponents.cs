/*
 * Enumerates two affected component kinds, material type object and collider.
 */
using UnityEngine;

public enum AffectedComponents
{
    Com_MaterialTypeObject = 0,
    Com_Collider = 1
}
