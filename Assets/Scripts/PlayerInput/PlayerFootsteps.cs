/*
 * Plays footstep sounds on a timer while the player moves, driven by the setters that other
 * components call. Each step casts a ray down to choose wood or rock clips from the floor's
 * FloorTypeObject, then passes a random clip to SoundEffectCreator at the feet, with volume and
 * echo range scaled for crouching or running. Landing plays a step at once.
 */
using UnityEngine;

public class PlayerFootsteps : MonoBehaviour {

    public float WalkStepInterval = 0.5f;
    public float CrouchStepInterval = 0.8f;
    public float RunStepInterval = 0.3f;

    public float Volume = 0.5f;
    public float CrouchVolumeMultiplier = 0.5f;
    public float RunVolumeMultiplier = 1.5f;
    public float EchoRange = 5.0f;
    public float FloorCheckDistance = 2.0f;

    public AudioClip[] RockSteps;
    public AudioClip[] WoodSteps;

    bool IsPaused = false;
    bool IsCrouching = false;
    bool IsRunning = false;
    bool IsMoving = false;
    bool IsInAir = false;

    float StepTimer = 0f;

    void Update()
    {
        if (!IsMoving || IsPaused || IsInAir)
        {
            return;
        }

        // Crouching wins over running, so a player crouched with Run held steps every 0.8 s.
        float interval = (IsCrouching) ? CrouchStepInterval : (IsRunning) ? RunStepInterval : WalkStepInterval;

        // The timer is not cleared when movement stops, so resuming finishes the interval already
        // begun.
        StepTimer += Time.deltaTime;
        if (StepTimer >= interval)
        {
            PlayFootstep();
        }
    }

    void PlayFootstep()
    {
        StepTimer = 0f;

        // Rock is used when the ray misses, the collider has no FloorTypeObject, or its type is
        // not wood.
        AudioClip[] pool = RockSteps;
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, FloorCheckDistance))
        {
            FloorTypeObject floor = hit.collider.GetComponent<FloorTypeObject>();
            if (floor != null && floor.GetTypeOfFloor() == FloorType.FLOOR_WOOD)
            {
                pool = WoodSteps;
            }
        }

        AudioClip clip = null;
        if (pool.Length > 0)
        {
            int randStep = (int)(Random.value * pool.Length);
            // Random.value can be 1.0, which would index one past the end.
            if (randStep >= pool.Length)
            {
                randStep = pool.Length - 1;
            }
            clip = pool[randStep];
        }

        // Running with the defaults gives volume 0.5 × 1.5 = 0.75 and echo range 5 × 1.5 = 7.5.
        float multiplier = (IsCrouching) ? CrouchVolumeMultiplier : (IsRunning) ? RunVolumeMultiplier : 1.0f;
        Vector3 feetPos = new Vector3(transform.position.x, collider.bounds.min.y, transform.position.z);

        SoundEffectCreator.CreateSoundEffectEchoObject(false, feetPos, clip, Volume * multiplier, EchoRange * multiplier, false);
    }

    public void SetIsPaused(bool paused)
    {
        IsPaused = paused;
    }

    public void SetCrouch(bool crouching)
    {
        IsCrouching = crouching;
    }

    public void SetRunning(bool running)
    {
        IsRunning = running;
    }

    public void SetMoving(bool moving)
    {
        IsMoving = moving;
    }

    public void PlayerJumped()
    {
        IsInAir = true;
    }

    public void PlayerInAir()
    {
        IsInAir = true;
    }

    public void PlayerLanded()
    {
        IsInAir = false;
        PlayFootstep();
    }
}
