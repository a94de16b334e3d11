/*
 * Crouch state handed to CharControlMotor; SpeedReduction multiplies walking speed.
 */
using UnityEngine;

public class CrouchParam {
    public bool isCrouching = false;
    public float SpeedReduction = 1.0f;
}
