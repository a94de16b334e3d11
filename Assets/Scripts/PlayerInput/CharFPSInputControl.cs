/*
 * Turns the Horizontal and Vertical axes into a world-space move direction for CharControlMotor
 * each frame. Unless mouse look is disabled, it then turns the body about Y with Mouse X and tilts
 * the child camera with Mouse Y, held between minimumY and maximumY.
 */
using UnityEngine;

[RequireComponent(typeof(CharControlMotor))]
public class CharFPSInputControl : MonoBehaviour {

    public float sensitivityX = 5.0f;
    public float sensitivityY = 5.0f;
    public float minimumY = -60.0f;
    public float maximumY = 60.0f;

    private CharControlMotor motor;
    private Camera playerCamera;
    private float rotationY = 0f;
    private bool mouseLookDisabled = false;

    void Start()
    {
        motor = GetComponent<CharControlMotor>();
        playerCamera = GetComponentInChildren<Camera>();
    }

    void Update()
    {
        Vector3 direction = transform.TransformDirection(new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")));
        // Diagonal input reaches length √2; capping it at 1 keeps diagonals from being faster, so
        // (1,0,1) becomes about (0.71,0,0.71).
        if (direction.magnitude > 1.0f)
        {
            direction = direction.normalized;
        }
        motor.inputMoveDirection = direction;

        if (mouseLookDisabled)
        {
            return;
        }

        Vector3 euler = transform.eulerAngles;
        euler.y += Input.GetAxis("Mouse X") * sensitivityX;
        transform.eulerAngles = euler;

        rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
        rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
        // Negated because a positive X rotation tilts the camera down, so raising the mouse looks
        // up.
        playerCamera.transform.localRotation = Quaternion.Euler(-rotationY, 0, 0);
    }

    // Broadcast by GameInput: no mouse look while paused or game over
    public void DisableMouseLookState(bool state)
    {
        mouseLookDisabled = state;
    }
}
