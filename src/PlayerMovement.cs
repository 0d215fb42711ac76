/*
 * Moves a single player character through a two-level state machine, where a global state (Normal,
 * OnLedge, Dash) selects which sub-state applies. Update reads input into flags, makes state
 * decisions and picks animations. FixedUpdate checks for ground, sets velocity and gravity for the
 * current global state, then clears the jump flag. Jump and dash counts, movement locks and forced
 * movement come from the sibling PlayerAbilities component, and other scripts reach this one
 * through the static instance.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; later copies leave it pointing at the first one.
    /// </summary>
    public static PlayerMovement instance;
    [Header("Settings")]
    [SerializeField] private float movementSpeed;
    [SerializeField] private float jumpForce;
    [SerializeField] private float fallMultiplier;
    [SerializeField] private float lowJumpMultiplier;
    [SerializeField] private LayerMask groundMask;
    [SerializeField] private BoxCollider2D groundCheckCollider2d;
    [SerializeField] private AudioSource grabAudio;

    private PlayerAnimator playerAnimator;
    private LedgeGrabBehaviour ledgeGrabBehaviour;
    private PlayerAbilities playerAbilities;

    public Rigidbody2D Rb;
    /// <summary>
    /// Read from the Rigidbody2D at startup and restored every Normal physics step, since the ledge
    /// and dash states set gravity to 0.
    /// </summary>
    private float defaultGravityScale;

    [SerializeField] private Transform teleportPointAfterClimb;
    [SerializeField] private Transform ledgeGrabPoint;
    public Transform wormHeadPosition;

    public enum PlayerStateGlobal
    {
        Normal,
        OnLedge,
        Dash
    }
    /// <summary>
    /// The matching sub-state field below only means something while this holds its global value,
    /// which is why each SetState method checks both.
    /// </summary>
    public PlayerStateGlobal currentPlayerStateGlobal = PlayerStateGlobal.Normal;

    public enum PlayerStateNormal
    {
        Idle,
        Run,
        Walk,
        Jump,
        Fall
    }
    private PlayerStateNormal currentPlayerStateNormal;

    public enum PlayerStateOnLedge
    {
        ledgeIdle,
        ledgeClimb
    }
    private PlayerStateOnLedge currentPlayerStateOnLedge;

    public enum PlayerStateDash
    {
        Dash,
    }
    private PlayerStateDash currentPlayerStateDash;

    // Privées
    private float currentInputX;
    private float currentInputY;
    /// <summary>
    /// Latched on the frame the button goes down and kept until FixedUpdate clears it, so a press
    /// made on a frame with no physics step still reaches Saut.
    /// </summary>
    private bool askToJump;
    private bool jumpBtnStillPressed;
    /// <summary>
    /// Cleared at the end of every Update, so a dash request lives only for the frame it was
    /// pressed in.
    /// </summary>
    private bool askToDash;

    // Public
    public bool IsGrounded { get; private set; }
    public bool IsFacingRight { get; set; }


    void Awake()
    {
        // Je suis le 1er SINGLETON du jeu (instance doit être vide)
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of PlayerMovement found !");
            // A second copy stops here without running AwakeContinue, so its Rb and component
            // references stay null.
            return;
        }
        instance = this;

        AwakeContinue();
    }


    // Pour compléter mes autres méthodes Awake()
    private void AwakeContinue()
    {
        // Valeur Default
        IsFacingRight = true;

        Rb = GetComponent<Rigidbody2D>();
        defaultGravityScale = Rb.gravityScale;
        // A missing teleport point fails at startup rather than later, when
        // TeleportPlayerAfterClimb runs.
        if (teleportPointAfterClimb == null) { throw new System.Exception("Il manque le point de teleportation du personnage apres le Climb 'teleportPointAfterClim'"); }

        // These components must sit on the same GameObject, because the rest of the class uses
        // them without null checks.
        playerAnimator = GetComponent<PlayerAnimator>();
        ledgeGrabBehaviour = GetComponent<LedgeGrabBehaviour>();
        playerAbilities = GetComponent<PlayerAbilities>();
    }


    // ** UNITY METHOD ** //

    void Update()
    {
        // Inputs are read first, behaviour may then switch the global state, and the animation
        // logic sees the new state in the same frame.
        GetPlayerInputs();
        PlayerBehavior();
        PlayerAnimationLogic();

        ResetPlayerInputsForUpdate();
    }


    private void GetPlayerInputs()
    {
        // Input X
        currentInputX = Input.GetAxisRaw("Horizontal");
        // A blocked side is zeroed before forced movement is applied, so a lock cannot cancel an
        // auto-move.
        if (currentInputX < 0 && !playerAbilities.CanMoveLeft ||
            currentInputX > 0 && !playerAbilities.CanMoveRight)
        {
            currentInputX = 0;
        }
        // Forced movement sets a minimum speed toward its side but lets a stronger matching input
        // through: with auto-left, an input of 1 becomes -0.5 and an input of -1 stays -1.
        if (playerAbilities.IsMovingAutoLeft)
        {
            currentInputX = currentInputX > -0.5f ? -0.5f : currentInputX;
        }
        else if (playerAbilities.IsMovingAutoRight)
        {
            currentInputX = currentInputX < 0.5f ? 0.5f : currentInputX;
        }

        // Input Y
        currentInputY = Input.GetAxisRaw("Vertical");

        // Jump Button Held ?
        jumpBtnStillPressed = Input.GetButton("Jump");
        // Jump Button pressed ?
        if (Input.GetButtonDown("Jump"))
        {
            askToJump = true;
        }
        // Dash Button
        if (Input.GetButtonDown("Dash"))
        {
            // The request is dropped when the facing side is blocked, because the dash always goes
            // in the facing direction.
            askToDash = true;

            // on ne dash pas si on ne peut pas aller dans cette direction...
            if (!playerAbilities.CanMoveLeft && !IsFacingRight) askToDash = false;
            if (!playerAbilities.CanMoveRight && IsFacingRight) askToDash = false;
        }
    }
    private void PlayerBehavior()
    {
        switch (currentPlayerStateGlobal)
        {
            case PlayerStateGlobal.Normal:
                PlayerBehaviorNormal();
                break;
            case PlayerStateGlobal.OnLedge:
                PlayerBehaviorOnLedge();
                break;
            default:
                break;
        }
    }
    private void PlayerAnimationLogic()
    {
        if (currentPlayerStateGlobal == PlayerStateGlobal.Normal)
        {
            PlayerAnimationNormal();
        }
    }

    private void ResetPlayerInputsForUpdate()
    {
        askToDash = false;

    }
    private void ResetPlayerInputsForFixedUpdate()
    {
        askToJump = false;
    }


    // FixedUpdate
    private void FixedUpdate()
    {
        // Update du isGrounded
        if (groundCheckCollider2d.IsTouchingLayers(groundMask))
        {
            // Ground means any overlap between the check collider and groundMask; while touching,
            // jump and dash counts are refilled every physics step.
            IsGrounded = true;

            playerAbilities.ResetJumpCount();
            playerAbilities.ResetDashCount();
        }
        else
        {
            IsGrounded = false;
            playerAbilities.Reduce1MaxJump();
        }

        switch (currentPlayerStateGlobal)
        {
            case PlayerStateGlobal.Normal:
                FixedUpdateStateNormal();
                break;
            case PlayerStateGlobal.OnLedge:
                FixedUpdateStateOnLedge();
                break;
            case PlayerStateGlobal.Dash:
                FixedUpdateStateDash();
                break;
            default:
                throw new System.Exception("PlayerGlobalState inconnu!");
        }

        // Reset Inputs
        ResetPlayerInputsForFixedUpdate();
    }
    private void FixedUpdateStateNormal()
    {
        Rb.gravityScale = defaultGravityScale;

        DeplacementLateral();
        Saut();
        AppliquerGravityEtJumpShades();
    }
    private void FixedUpdateStateOnLedge()
    {
        // Keeps the body still and weightless while hanging, so position changes only through
        // ChangeGrabLedge and TeleportPlayerAfterClimb.
        Rb.velocity = Vector2.zero;
        Rb.gravityScale = 0;
    }
    private void FixedUpdateStateDash()
    {
        Rb.velocity = Vector2.zero;
        Rb.gravityScale = 0;
        // Velocity is rewritten every step, so the dash moves at exactly DashSpeed with no
        // vertical drift: DashSpeed 20 covers 0.4 units per 0.02 s step.
        if (IsFacingRight)
        {
            Rb.velocity = new Vector2(playerAbilities.DashSpeed, 0);
        }
        else
        {
            Rb.velocity = new Vector2(-playerAbilities.DashSpeed, 0);
        }

        // Going to Idle through SetStateNormal also puts the global state back to Normal, and the
        // next Update picks the right ground or air clip.
        if (playerAbilities.DashComplete())
        {
            SetStateNormal(PlayerStateNormal.Idle);
        }
    }

    private void DeplacementLateral()
    {
        Rb.velocity = new Vector2(currentInputX * movementSpeed, Rb.velocity.y);
    }

    private void Saut()
    {
        // The flag is cleared on use, so one press can never spend two jumps.
        if (playerAbilities.HasJumpAvailable() && askToJump)
        {
            playerAbilities.UseJump();
            askToJump = false;
            Rb.velocity = Vector2.up * jumpForce;
        }
    }
    private void AppliquerGravityEtJumpShades()
    {
        // Adds gravity on top of the Rigidbody's own: falling always uses fallMultiplier, and
        // rising uses lowJumpMultiplier only after the button is released, which shortens jumps.
        // With gravity.y = -9.81, fallMultiplier = 2 and a 0.02 s step, vertical speed drops by a
        // further 0.39 each step.
        if (Rb.velocity.y < 0)
        {
            Rb.velocity += Vector2.up * Physics2D.gravity.y * fallMultiplier * Time.fixedDeltaTime;
        }
        else if (Rb.velocity.y > 0 && !jumpBtnStillPressed)
        {
            Rb.velocity += Vector2.up * Physics2D.gravity.y * lowJumpMultiplier * Time.fixedDeltaTime;
        }
    }

    // ** MES MÉTHODES ** //
    private void PlayerBehaviorNormal()
    {
        // The dash count is spent before the state change calls StartDash.
        if (askToDash && playerAbilities.HasDashAvailable())
        {
            askToDash = false;
            playerAbilities.UseDash();
            SetStateDash(PlayerStateDash.Dash);
        }
    }
    private void PlayerBehaviorOnLedge()
    {
        if (currentPlayerStateOnLedge == PlayerStateOnLedge.ledgeIdle)
        {
            // ASCENSION
            if (askToJump)
            {
                // The press is consumed here so that, after letting go, the next FixedUpdate does
                // not turn the same press into a jump.
                askToJump = false;
                // Neutral or up climbs; holding down lets go of the ledge and starts
                // LedgeGrabBehaviour's no-grab period.
                if (currentInputY >= 0)
                {
                    SetStateOnLedge(PlayerStateOnLedge.ledgeClimb);
                }
                else // Descendre
                {
                    EndGrabLedge();
                    ledgeGrabBehaviour.BeginCantGrabForDuration();
                }
            }
        }
    }
    private void ChangeAnimation(PlayerAnimator.AnimationState _state)
    {
        playerAnimator.ChangeAnimationState(_state);
    }
    private void PlayerAnimationNormal()
    {
        // Facing is corrected before the clip is chosen. On the ground, no input gives Idle,
        // forced movement gives Walk and other input gives Run; in the air, the sign of vertical
        // speed picks Jump or Fall, and a speed of exactly zero keeps the current clip.
        CheckFlipAnimation();

        if (IsGrounded)
        {
            if (currentInputX == 0)
            {
                SetStateNormal(PlayerStateNormal.Idle);
            }
            else if (playerAbilities.IsMovingAutoLeft || playerAbilities.IsMovingAutoRight)
            {
                SetStateNormal(PlayerStateNormal.Walk);
            }
            else if (!playerAbilities.CanMoveLeft && currentInputX < 0)
            {
                return;
            }
            else
            {
                SetStateNormal(PlayerStateNormal.Run);
            }
        }
        else if (Rb.velocity.y > 0)
        {
            SetStateNormal(PlayerStateNormal.Jump);
        }
        else if (Rb.velocity.y < 0)
        {
            SetStateNormal(PlayerStateNormal.Fall);
        }
    }
    private void CheckFlipAnimation()
    {
        // Flips when input points away from the facing side, but turning left is skipped while
        // left movement is blocked.
        if (currentInputX > 0 && !IsFacingRight || currentInputX < 0 && playerAbilities.CanMoveLeft && IsFacingRight)
        {
            CorrectFlipAnimation();
        }
    }


    // ** GETTER AND SETTER ** //
    private void CorrectFlipAnimation()
    {
        IsFacingRight = !IsFacingRight;
        Vector3 theScale = gameObject.transform.localScale;
        theScale.x *= -1;
        gameObject.transform.localScale = theScale;
    }

    private void SetStateGlobal(PlayerStateGlobal _state)
    {
        if ((currentPlayerStateGlobal == _state) && currentPlayerStateGlobal == PlayerStateGlobal.Normal) return;

        currentPlayerStateGlobal = _state;
    }
    public void SetStateNormal(PlayerStateNormal _state)
    {
        // Skipping a repeat while already Normal stops the clip from restarting every frame;
        // coming from another global state, such as Dash to Idle, always passes.
        if ((currentPlayerStateNormal == _state) && currentPlayerStateGlobal == PlayerStateGlobal.Normal) return;
        SetStateGlobal(PlayerStateGlobal.Normal);

        currentPlayerStateNormal = _state;

        switch (currentPlayerStateNormal)
        {
            case PlayerStateNormal.Idle:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_idle);
                break;
            case PlayerStateNormal.Run:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_run);
                break;
            case PlayerStateNormal.Walk:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_walk);
                break;
            case PlayerStateNormal.Jump:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_jump);
                break;
            case PlayerStateNormal.Fall:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_fall);
                break;
            default:
                throw new System.Exception("currentPlayerNormalState Inconnu!");
        }
    }
    private void SetStateOnLedge(PlayerStateOnLedge _state)
    {
        if ((currentPlayerStateOnLedge == _state) && currentPlayerStateGlobal == PlayerStateGlobal.OnLedge) return;
        SetStateGlobal(PlayerStateGlobal.OnLedge);

        currentPlayerStateOnLedge = _state;
        switch (currentPlayerStateOnLedge)
        {
            case PlayerStateOnLedge.ledgeIdle:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_ledgeIdle);
                break;
            case PlayerStateOnLedge.ledgeClimb:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_ledgeClimb);
                break;
            default:
                throw new System.Exception("currentPlayerOnLedgeState Inconnu!");
        }
    }
    private void SetStateDash(PlayerStateDash _state)
    {
        if ((currentPlayerStateDash == _state) && currentPlayerStateGlobal == PlayerStateGlobal.Dash) return;
        SetStateGlobal(PlayerStateGlobal.Dash);

        currentPlayerStateDash = _state;
        switch (currentPlayerStateDash)
        {
            case PlayerStateDash.Dash:
                ChangeAnimation(PlayerAnimator.AnimationState.Player_dash);
                playerAbilities.StartDash();
                break;
            default:
                throw new System.Exception("currentPlayerStateDash Inconnu!");
        }
    }
    // ** FONCTIONS APPELÉES **

    // Appelée de LedgeGrabBehaviour
    public void ChangeGrabLedge(Vector3 _grabbedTileWorldPosition)
    {
        SetStateOnLedge(PlayerStateOnLedge.ledgeIdle);

        Rb.velocity = Vector2.zero;
        // Puts ledgeGrabPoint on the tile: a body at (0,0) with its grab point at (0.5,1) and a
        // tile at (3,4) gets an offset of (-0.5,-1) and lands at (2.5,3).
        gameObject.transform.position = _grabbedTileWorldPosition + (gameObject.transform.position - ledgeGrabPoint.position);
    }
    public void EndGrabLedge()
    {
        // Dropping off always enters Fall; the next Update's animation logic corrects this if the
        // player is grounded.
        SetStateNormal(PlayerStateNormal.Fall);
    }

    // Animation
    public void TeleportPlayerAfterClimb()
    {
        gameObject.transform.position = teleportPointAfterClimb.position;
    }

    // Setters
    public void AppliquerPreventMoveLeft()
    {
        playerAbilities.SetPreventMoveLeft();
    }
    public void AppliquerPreventMoveRight()
    {
        playerAbilities.SetPreventMoveRight();
    }
    public void AppliquerMoveLeftAuto()
    {
        playerAbilities.SetMoveLeftAuto();
    }
    public void AppliquerMoveRightAuto()
    {
        playerAbilities.SetMoveRightAuto();
    }
    public void AnnulerMindControl()
    {
        playerAbilities.ResetMindControl();
    }
    public void Tuer()
    {
        Instantiate(PrefabManager.instance.GetParticles_ExplosionSang(), transform.position, Quaternion.identity);
        EnemyLangues.instance.DesactiveGroupAll();
        PrefabManager.instance.ReloadLevel();
        // The reload coroutine runs on PrefabManager, so it keeps going after this GameObject is
        // deactivated.
        gameObject.SetActive(false);
    }

    public void PlayGrabAudio()
    {
        grabAudio.Play();
    }
}
