/*
 * Moves the CharacterController each frame from inputMoveDirection. Horizontal speed is walkSpeed
 * times the crouch parameter's SpeedReduction, scaled by runSpeedMultiplier while Run is held and
 * by crouchSpeedMultiplier while crouching. Vertical speed is a fall speed that grows by gravity
 * every second and restarts on the ground.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharControlMotor : MonoBehaviour {

    [System.Serializable]
    public class CharControlMotorMovement
    {
        public float walkSpeed = 3.0f;
        public float runSpeedMultiplier = 2.0f;
        public float crouchSpeedMultiplier = 0.5f;
        public float gravity = 10.0f;
    }

    public bool canControl = true;
    public CharControlMotorMovement movement = new CharControlMotorMovement();

    // Set by CharFPSInputControl: world direction, length up to 1
    [System.NonSerialized]
    public Vector3 inputMoveDirection = Vector3.zero;

    private CharacterController controller;
    private CrouchParam crouch = new CrouchParam();
    private float fallSpeed = 0f;

    void Start()
    {
        controller = GetComponent<CharacterController>();
    }

    void Update()
    {
        // Returning here also skips gravity, so an uncontrollable player does not fall.
        if (!canControl)
        {
            return;
        }

        // With full forward input and the defaults, this gives 3 m/s walking, 6 running and 1.5
        // crouching, and 3 when Run is held while crouched, because both multipliers apply.
        Vector3 velocity = inputMoveDirection * movement.walkSpeed * crouch.SpeedReduction;
        if (Input.GetButton("Run"))
        {
            velocity *= movement.runSpeedMultiplier;
        }
        if (crouch.isCrouching)
        {
            velocity *= movement.crouchSpeedMultiplier;
        }

        // Reset on the ground, then one frame of gravity is added back, so each Move still pushes
        // down into the floor.
        if (controller.isGrounded)
        {
            fallSpeed = 0f;
        }
        fallSpeed += movement.gravity * Time.deltaTime;
        velocity.y = -fallSpeed;

        controller.Move(velocity * Time.deltaTime);
    }

    public void SetControllable(bool controllable)
    {
        canControl = controllable;
    }

    public void SetCrouch(CrouchParam param)
    {
        crouch = param;
    }

    public bool IsRunning()
    {
        return Input.GetButton("Run") && IsMoving() && !crouch.isCrouching;
    }

    public bool IsMoving()
    {
        return canControl && inputMoveDirection.sqrMagnitude > 0f;
    }
}
