/*
 * Drives a runner that moves along x at moveSpeed, turns around at two x limits and jumps, using
 * an int state machine over CharacterState. Move is the per-frame entry point: it turns the
 * character, feeds the Animator, sets x velocity, and either starts a jump or adds extra gravity.
 * FixedUpdate advances the timed states and the power-up and shield timers, returning to Normal
 * when each runs out. Collision and trigger callbacks set Grounded, parent the character to ground
 * and apply obstacle hits and item pickups. Defeat, Death and Victory stop motion and set
 * Finished, in which Move no longer sets x velocity.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
[RequireComponent(typeof(Animator))]
public class Character : MonoBehaviour
{

    [SerializeField] private LayerMask groundLayer;
    /// <summary>
    /// Multiplies moveSpeed while Damaged, and its sign sets the direction. A negative value pushes
    /// the character against its facing.
    /// </summary>
    [SerializeField] private float damagedMoveSpeed;
    /// <summary>
    /// Seconds left on the jump power-up; positive means active. CameraFollow reads it to speed up
    /// its follow.
    /// </summary>
    public float jumpPowerUpTimer;
    /// <summary>
    /// Seconds of shield left. While above 0, the next obstacle hit is absorbed instead of causing
    /// damage.
    /// </summary>
    [SerializeField] private float shield;

    /// <summary>
    /// Start assigns these from this object's AudioSource components by index.
    /// </summary>
    private AudioSource audioDamaged;
    private AudioSource audioJump;
    private AudioSource audioFail;
    private AudioSource audioFinished;
    private AudioSource audioHP;
    private AudioSource audioTornado;
    private AudioSource audioJumpPowerUp;
    private AudioSource audioShieldItem;

    /// <summary>
    /// Both effects are found by tag in the scene and reparented to the character in Start.
    /// </summary>
    private ParticleSystem jumpPowerUpFx;
    private ParticleSystem shieldFx;

    private TrailRenderer trail;

    private CameraShake camShake;

    private Rigidbody rb;
    private Animator anim;
    private CapsuleCollider col;

    /// <summary>
    /// Set from the Rigidbody in Move, so the Damaged branch of FixedUpdate can replace x while
    /// keeping y and z.
    /// </summary>
    private float velocityY;
    private float velocityZ;

    /// <summary>
    /// Holds a CharacterState value cast to int.
    /// </summary>
    public int state;
    /// <summary>
    /// Seconds spent in the current timed state. It is reset to 0 on each entry and exit.
    /// </summary>
    private float stateTime;

    [SerializeField] private float jumpPower = 12f;
    [SerializeField] private float jumpingTime = 0.2f;
    [SerializeField] private float moveSpeed = 2f;
    [SerializeField] private float m_GravityMultiplier = 2f;
    /// <summary>
    /// x limits at which CheckTurn faces the character the other way.
    /// </summary>
    [SerializeField] private float turnR = 2.5f;
    [SerializeField] private float turnL = -2.5f;
    [SerializeField] private float damagedTime = 1f;
    [SerializeField] private float jumpBoost = 5f;
    [SerializeField] private float BoostStateTime = 1f;
    [SerializeField] private float jumpPowerUpTime = 10f;
    [SerializeField] private float jumpPowerUp = 10f;
    [SerializeField] private float shieldTime = 10f;
    [SerializeField] private float camShakeAmt = 0.05f;
    [SerializeField] private float camShakeLength = 0.1f;

    /// <summary>
    /// Yaw in degrees: +90 faces +x and -90 faces -x.
    /// </summary>
    private readonly float turn = 90f;

    public enum CharacterState
    {
        Normal = 0,
        Damaged = 1,
        Finished = 2,
        Boost = 3,
        /// <summary>
        /// A short pre-jump delay: the upward velocity is applied only once jumpingTime has passed
        /// in this state.
        /// </summary>
        jumping = 4,
    }

    public bool Grounded { get; set; }

    private void Start()
    {
        Grounded = true;
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
        // Freezing z and rotation keeps the body on the x-y plane, so physics never turns it and
        // CheckTurn sets rotation directly.
        rb.constraints = RigidbodyConstraints.FreezePositionZ| RigidbodyConstraints.FreezeRotation;
        // Faces +x to match the positive default moveSpeed.
        transform.Rotate(0, turn , 0);
        col = GetComponent<CapsuleCollider>();
        // Needs at least eight AudioSources, in this order: jump, damaged, fail, finished, HP,
        // tornado, jump power-up, shield item. Fewer throws an index exception.
        AudioSource[] audio = GetComponents<AudioSource>();
        audioJump = audio[0];
        audioDamaged = audio[1];
        audioFail = audio[2];
        audioFinished = audio[3];
        audioHP = audio[4];
        audioTornado = audio[5];
        audioJumpPowerUp = audio[6];
        audioShieldItem = audio[7];
        state = (int)CharacterState.Normal;

        shieldFx = GameObject.FindGameObjectWithTag("ShieldFx").GetComponent<ParticleSystem>();
        // Parenting makes the shield effect follow the character. It stays hidden until a shield
        // pickup.
        shieldFx.transform.parent = transform;
        shieldFx.gameObject.SetActive(false);

        jumpPowerUpFx = GameObject.FindGameObjectWithTag("ElectricFx").GetComponent<ParticleSystem>();
        jumpPowerUpFx.transform.parent = transform;
        // Aligned to the character's starting facing.
        jumpPowerUpFx.transform.rotation = transform.rotation;
        jumpPowerUpFx.gameObject.SetActive(false);

        trail = GetComponent<TrailRenderer>();

        // The CameraShake component must be on the object tagged MainCamera.
        camShake = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShake>();
        
    }

    private void FixedUpdate()
    {

        // Boost lasts BoostStateTime seconds of fixed steps. For example, 1 s at a 0.02 s step is
        // 50 steps.
        if (state == (int)CharacterState.Boost)
        {
            stateTime += Time.deltaTime;
            if (stateTime >= BoostStateTime)
            {
                state = (int)CharacterState.Normal;
                stateTime = 0;
            }
        }

        // While Damaged, this overrides x velocity every fixed step; Move leaves x alone in this
        // state.
        if (state == (int)CharacterState.Damaged)
        {
            rb.velocity = new Vector3(moveSpeed * damagedMoveSpeed, velocityY, velocityZ);
            stateTime += Time.deltaTime;
            if (stateTime >= damagedTime)
            {
                state = (int)CharacterState.Normal;
                stateTime = 0;
                // Undoes the ground parenting from OnCollisionStay and restores the jump effect's
                // pose that Damaged changed.
                transform.parent = null;
                jumpPowerUpFx.transform.rotation = Quaternion.identity;
                jumpPowerUpFx.transform.localPosition = new Vector3(0, 1f, 0);
            }
        }

        if (state == (int)CharacterState.jumping)
        {
            // After jumpingTime (0.2 s by default), HandleGroundedMovement applies the actual jump
            // velocity.
            stateTime += Time.deltaTime;
            if (stateTime >= jumpingTime)
            {
                state = (int)CharacterState.Normal;
                stateTime = 0;
                transform.parent = null;
                HandleGroundedMovement(true);
            }
        }

        // Jump Power Up
        if (jumpPowerUpTimer > 0)
        {
            // The timer counts past zero and then stays put until another pickup. A value below
            // zero turns the trail off below.
            jumpPowerUpTimer -=  Time.deltaTime;
        }

        // Counts the shield down the same way and hides its effect on the step it reaches zero or
        // less.
        if (shield > 0)
        {
            shield -= Time.deltaTime;
            if (shield <= 0)
            {
                shieldFx.gameObject.SetActive(false);
            }
        }

        if (jumpPowerUpTimer < 0)
        {
            trail.enabled = false;
        }
    }

    /// <summary>
    /// jump is the jump input for this call.
    /// </summary>
    public void Move(bool jump)
    {

        CheckTurn();
        UpdateAnimator();

        // Keeps the current y and z so only x is replaced below, which leaves gravity's effect
        // intact.
        velocityY = rb.velocity.y;
        velocityZ = rb.velocity.z;

        if (state == (int)CharacterState.Normal || state == (int)CharacterState.Boost)
        {
            rb.velocity = new Vector3(moveSpeed, velocityY, velocityZ);
        }
        // A jump press only switches to jumping; the upward velocity comes later in FixedUpdate.
        // Every other case, including Normal while airborne and any non-Normal state, adds extra
        // gravity.
        if (Grounded && state == (int)CharacterState.Normal)
        {
            if (jump)
            {
                state = (int)CharacterState.jumping;
            }
        }
        else
        {
            HandleAirborneMovement();
        }

    }

    /// <summary>
    /// Called from the jumping-state expiry with jump true. It adds jumpPowerUp during a power-up,
    /// so the defaults give an upward speed of 12 or 22.
    /// </summary>
    private void HandleGroundedMovement(bool jump)
    {
        if (jump)
        {
            if (jumpPowerUpTimer > 0)
            {
                rb.velocity = new Vector3(rb.velocity.x, jumpPower + jumpPowerUp, rb.velocity.z);
            }
            else
            {
                rb.velocity = new Vector3(rb.velocity.x, jumpPower, rb.velocity.z);
            }

            anim.applyRootMotion = false;
            Grounded = false;
            audioJump.PlayOneShot(audioJump.clip);
        }
    }

    /// <summary>
    /// Applied as a force, so the added acceleration is divided by the Rigidbody's mass. With mass
    /// 1 and multiplier 2, the body falls at twice normal gravity.
    /// </summary>
    private void HandleAirborneMovement()
    {
        // apply extra gravity from multiplier:
        Vector3 extraGravityForce = (Physics.gravity * m_GravityMultiplier) - Physics.gravity;
        rb.AddForce(extraGravityForce);
    }

    /// <summary>
    /// Crossing turnR faces -x and sets moveSpeed to -2; crossing turnL faces +x and sets it to 2.
    /// Both replace the inspector's moveSpeed.
    /// </summary>
    private void CheckTurn()
    {
        if (this.transform.position.x > turnR)
        {
            Quaternion turnChar = Quaternion.Euler(0, -turn, 0);
            transform.rotation = turnChar;
            moveSpeed = -2;
        }
        

        if (this.transform.position.x < turnL)
        {
            Quaternion turnChar = Quaternion.Euler(0, turn, 0);
            transform.rotation = turnChar;
            moveSpeed = 2;
        }
    }

    private void UpdateAnimator()
    {
        // Running uses the speed's magnitude so both directions animate alike. Jump carries the
        // vertical velocity while airborne.
        anim.SetBool("Grounded", Grounded);
        anim.SetBool("Jumping", state == (int)CharacterState.jumping);
        anim.SetBool("Damaged", state == (int)CharacterState.Damaged);
        if (Grounded && state == (int)CharacterState.Normal)
        {
            anim.SetFloat("Running", Mathf.Abs(moveSpeed));
            anim.applyRootMotion = false;
            anim.SetFloat("Jump", 0);
        }
        else if (!Grounded)
        {
            anim.SetFloat("Jump", rb.velocity.y);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "Ground")
        {
            Grounded = true;
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (collision.transform.tag == "Ground")
        {
            Grounded = true;

             // While jumping or Damaged, the character is parented to the ground so it rides a
             // moving ground object. FixedUpdate and OnCollisionExit clear the parent.
             if (state == (int)CharacterState.jumping || state == (int)CharacterState.Damaged)
             {
                transform.parent = collision.transform;
             }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.transform.tag == "Ground")
        {
            Grounded = false;
            transform.parent = null;
        }
    }

    /// <summary>
    /// An obstacle particle only hurts when the Animator reports grounded, the obstacle is below
    /// the character, and the state is Normal or jumping. A shield absorbs the hit and is used up.
    /// In both cases the obstacle's AttackPower runs, so it must have one.
    /// </summary>
    void OnParticleCollision(GameObject other)
    {
        if (other.transform.tag == "Obstacle")
        {
            if (anim.GetBool("Grounded") == true)
            {
                if (other.transform.position.y < transform.position.y)
                {
                    if (state == (int)CharacterState.Normal || state == (int)CharacterState.jumping)
                    {
                        if (shield > 0)
                        {
                            shieldFx.Stop();
                            shieldFx.gameObject.SetActive(false);
                            shield = 0;

                            // Plays a later section of the same clip that the shield pickup starts
                            // at 0.2 s.
                            audioShieldItem.time = 3.5f;
                            audioShieldItem.Play();
                        }
                        else
                        {
                            Damaged();
                        }

                        other.GetComponent<AttackPower>().Attack();
                    }
                }

            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "ItemHP")
        {
            audioHP.PlayOneShot(audioHP.clip);
        }

        // The same launch as ExtraJump: Boost state, an upward speed of jumpPower plus jumpBoost
        // (17 with defaults), and Grounded cleared.
        if (other.tag == "ItemBoost")
        {
            stateTime = 0;
            state = (int)CharacterState.Boost;
            rb.velocity = new Vector3(rb.velocity.x, jumpPower + jumpBoost, rb.velocity.z);
            anim.applyRootMotion = false;
            Grounded = false;
            audioTornado.PlayOneShot(audioTornado.clip);
        }

        if (other.tag == "ItemShield")
        {
            // A new pickup resets the shield to the full shieldTime; it does not add to what is
            // left.
            shield = shieldTime;
            shieldFx.Stop();
            shieldFx.gameObject.SetActive(true);
            shieldFx.Play();

            audioShieldItem.time = 0.2f;
            audioShieldItem.Play();
            // Stops playback 0.3 s of DSP time from now, so only that part of the clip sounds.
            audioShieldItem.SetScheduledEndTime(AudioSettings.dspTime + 0.3f);
        }

        if (other.tag == "ItemPowerJump")
        {
            // Restarts the power-up at jumpPowerUpTime. The trail stays on until the timer drops
            // below zero.
            jumpPowerUpTimer = jumpPowerUpTime;
            jumpPowerUpFx.Stop();
            jumpPowerUpFx.gameObject.SetActive(true);
            jumpPowerUpFx.Play();
            audioJumpPowerUp.PlayOneShot(audioJumpPowerUp.clip);
            trail.enabled = true;
        }
    }

    /// <summary>
    /// CheckCapsule with equal ends is a sphere test of col.radius at the bounds centre against
    /// groundLayer.
    /// </summary>
    private bool Is_Ground()
    {
        var bounds = col.bounds;
        return Physics.CheckCapsule(bounds.center, bounds.center, col.radius,
            groundLayer);
    }

    /// <summary>
    /// Sets yaw to 180, stops motion and plays the Defeat trigger with root motion. Unlike Death
    /// and Victory, it leaves the body non-kinematic.
    /// </summary>
    public void Defeat()
    {
        rb.velocity = Vector3.zero;
        Quaternion turnChar = Quaternion.Euler(0, 180f, 0);
        transform.rotation = turnChar;
        anim.SetTrigger("Defeat");
        anim.applyRootMotion = true;
        state = (int)CharacterState.Finished;
        audioFail.PlayOneShot(audioFail.clip);
    }

    public void Death()
    {
        rb.velocity = Vector3.zero;
        anim.SetTrigger("Death");
        anim.applyRootMotion = true;
        rb.isKinematic = true;
        state = (int)CharacterState.Finished;
        audioFail.PlayOneShot(audioFail.clip);
        jumpPowerUpFx.transform.rotation = Quaternion.Euler(0, 0, 90);
    }

    /// <summary>
    /// Resetting stateTime means a repeat hit restarts the full damagedTime. The jump effect is
    /// lowered and turned here and restored when Damaged ends.
    /// </summary>
    public void Damaged()
    {
        stateTime = 0;
        state = (int)CharacterState.Damaged;
        audioDamaged.PlayOneShot(audioDamaged.clip);

        jumpPowerUpFx.transform.localPosition = new Vector3(0, -0.1f, 0);
        jumpPowerUpFx.transform.rotation = Quaternion.Euler(0, 0, 90);

        camShake.Shake(camShakeAmt, camShakeLength);
    }

    public void Victory()
    {
        rb.velocity = Vector3.zero;
        Quaternion turnChar = Quaternion.Euler(0, 180f, 0);
        transform.rotation = turnChar;
        anim.SetTrigger("Victory");
        anim.applyRootMotion = true;
        rb.isKinematic = true;
        state = (int)CharacterState.Finished;
        audioFinished.PlayOneShot(audioFinished.clip);
    }

    /// <summary>
    /// The ItemBoost launch, callable from other code.
    /// </summary>
    public void ExtraJump()
    {
        stateTime = 0;
        state = (int)CharacterState.Boost;
        rb.velocity = new Vector3(rb.velocity.x, jumpPower + jumpBoost, rb.velocity.z);
        anim.applyRootMotion = false;
        Grounded = false;
        audioTornado.PlayOneShot(audioTornado.clip);
    }

}
