/*
 * Drives a 2D character from the keyboard: A and D move, Space jumps, and E either picks up an
 * overlapping bomb or readies and then throws a carried bomb. Once GameManager reports PLAYING,
 * each frame reads input, chooses a state string, updates animator flags, handles bombs, jumps and
 * moves, in that order. Grounding is set by collisions with Block-tagged objects and cleared by
 * jumping or by vertical speed. Bomb overlap comes from trigger events on Bomb-tagged colliders.
 */
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class Player : MonoBehaviour
    {
        private Rigidbody2D rb;
        private Animator animator;
        private GameManager gameManager;

        /// <summary>
        /// Move adds Speed.x to the position once per frame, so at 60 fps the default covers 4.2
        /// units per second.
        /// </summary>
        public Vector2 Speed = new Vector2(0.07f, 0.07f);
        [SerializeField]
        private float jumpForce = 350.0f;
        [SerializeField]
        private float jumpThreshold = 1.0f;

        private bool isGround = true;
        /// <summary>
        /// True while a bomb is held; the value comes only from currentCarryingBomb.
        /// </summary>
        public bool isCarry
        {
            get { return currentCarryingBomb != null; }
            protected set { }
        }
        /// <summary>
        /// Direction from GetInputKey: -1 for left, 1 for right, 0 for none.
        /// </summary>
        private int key = 0;
        private TimeBomb overlappingBomb = null;
        /// <summary>
        /// Child transform that a picked-up bomb is moved to and parented under.
        /// </summary>
        protected Transform liftPoint;
        protected TimeBomb currentCarryingBomb = null;

        /// <summary>
        /// A throw is readied on an E press, and the time held, capped at maxReadyingThrowTime
        /// seconds, sets the throw angle.
        /// </summary>
        private bool readyingThrow = false;
        private float readyingThrowTime = 0.0f;
        private float maxReadyingThrowTime = 0.3f;

        [SerializeField]
        private AudioSource jumpSE;

        [SerializeField]
        private AudioSource nageruSE;

        /// <summary>
        /// prevState lets ChangeAnimation touch the animator only when the state string changes.
        /// </summary>
        private string state;
        private string prevState;

        /// <summary>
        /// Starts false, so until a direction key is pressed, throws go to the left.
        /// </summary>
        public bool FacingRight { get; private set; }

        void Start()
        {
            // Takes the first GameManager found in the scene. transform.Find looks for a direct
            // child named LiftPoint.
            gameManager = GameObject.FindObjectOfType<GameManager>();
            rb = GetComponent<Rigidbody2D>();
            animator = GetComponent<Animator>();
            liftPoint = transform.Find("LiftPoint");
        }

        void Update()
        {
            // Before PLAYING, nothing runs: no input, no state or animation changes and no
            // movement.
            if (gameManager.GetGameState() != GameManager.GameState.PLAYING)
            {
                return;
            }

            // GetInputKey must run before ChangeState, which reads key.
            GetInputKey();
            ChangeState();
            ChangeAnimation();
            Bomb();
            Jump();
            Move();
        }

        private void GetInputKey()
        {
            // Reset every frame. A is checked after D, so holding both gives -1, matching Move,
            // which also favours A.
            key = 0;

            if (Input.GetKey(KeyCode.D)) key = 1;
            if (Input.GetKey(KeyCode.A)) key = -1;
        }

        private void ChangeState()
        {
            Vector2 localScale = transform.localScale;
            // isGround is only set back to true by touching a Block, so once airborne the player
            // stays airborne until it lands on one.
            if (Mathf.Abs(rb.velocity.y) >= jumpThreshold)
            {
                isGround = false;
            }
            if (key > 0)
            {
                // Writing ±1 into scale x flips the sprite to face the pressed direction. This
                // replaces any other x scale with a magnitude of 1.
                localScale.x = key;
                FacingRight = true;
                if (isGround && !isCarry)
                {
                    state = State.RIGHT_RUN;
                }
                else if (isGround && isCarry)
                {
                    state = State.CARRY_RIGHT_RUN;
                }
                else
                {
                    if (isCarry)
                    {
                        state = State.CARRY_JUMP;
                    }
                    else
                    {
                        state = State.JUMP;
                    }
                }
               
            }
            else if (key < 0)
            {
                localScale.x = key;
                FacingRight = false;
                if (isGround && !isCarry)
                {
                    state = State.LEFT_RUN;
                }
                else if (isGround && isCarry)
                {
                    state = State.CARRY_LEFT_RUN;
                }
                else 
                {
                    if (isCarry)
                    {
                        state = State.CARRY_JUMP;
                    }
                    else
                    {
                        state = State.JUMP;
                    }
                }
             
            }
            else
            {
                // With no direction key, scale x is left as it was, so the player keeps its last
                // facing.
                if (isGround)
                {
                    if (isCarry)
                    {
                        state = State.CARRY;
                    }
                    else
                    {
                        state = State.IDLE;
                    }
                }
                else
                {
                    if (isCarry)
                    {
                        state = State.CARRY_JUMP;
                    }
                    else
                    {
                        state = State.JUMP;
                    }
                }
               
            }
            transform.localScale = localScale;
        }

        private void ChangeAnimation()
        {
            // Each branch sets its own flag true and the other seven false, so exactly one
            // animator bool is on. The default branch covers IDLE and any other state.
            if (prevState != state)
            {
                switch (state)
                {
                    case State.JUMP:
                        animator.SetBool("isJump", true);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.LEFT_RUN:
                        animator.SetBool("isLeftRunning", true);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.RIGHT_RUN:
                        animator.SetBool("isRightRunning", true);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.CARRY:
                        animator.SetBool("isCarry", true);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.CARRY_LEFT_RUN:
                        animator.SetBool("isCarryLeftRunning", true);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.CARRY_RIGHT_RUN:
                        animator.SetBool("isCarryRightRunning", true);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    case State.CARRY_JUMP:
                        animator.SetBool("isCarryJump", true);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;
                    default:
                        animator.SetBool("isIdle", true);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isJump", false);
                        break;
                }
                prevState = state;
            }
        }

        private void Move()
        {
            Vector2 transformPosition = transform.position;
            // Moves the transform directly rather than through the rigidbody's velocity.
            if (Input.GetKey(KeyCode.A))
            {
                transformPosition.x -= Speed.x;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                transformPosition.x += Speed.x;
            }
            transform.position = transformPosition;
        }

        private void Jump()
        {
            if (isGround)
            {
                // Jumping needs a ground contact and the frame Space is pressed. Clearing isGround
                // straight away prevents a second push before the player leaves the ground.
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    rb.AddForce(Vector2.up * jumpForce);
                    isGround = false;
                    jumpSE.PlayOneShot(jumpSE.clip);
                }
            }
        }

        private void OnCollisionEnter2D(Collision2D coll)
        {
            // Any collision that begins with a Block counts as landing, including contact with its
            // side.
            if (coll.gameObject.CompareTag("Block"))
            {
                isGround = true;
            }
        }

        private void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.gameObject.CompareTag("Bomb"))
            {
                // The Bomb-tagged collider is expected on a child whose parent holds the TimeBomb.
                // Only the last bomb entered is remembered.
                overlappingBomb = coll.gameObject.transform.parent.gameObject.GetComponent<TimeBomb>();
            }
        }

        private void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.gameObject.CompareTag("Bomb"))
            {
                // Leaving any Bomb trigger clears the reference, whichever bomb it was.
                overlappingBomb = null;
            }
        }

        private void Bomb()
        {
            // Pressing E with empty hands next to a bomb picks it up. Any other press starts
            // timing a throw.
            if (Input.GetKeyDown(KeyCode.E))
            {
                if (!isCarry && overlappingBomb != null)
                {
                    TakeOutBomb();
                }
                else
                {
                    ThrowBombReady();
                }
            }

            if (Input.GetKeyUp(KeyCode.E))
            {
                // A throw needs both a held bomb and a readied throw. TakeOutBomb clears
                // readyingThrow, so releasing the key that picked the bomb up does not throw it.
                if (isCarry) ThrowBomb();
            }
        }

        public void ThrowItem(float angle, float force)
        {
            if (currentCarryingBomb != null)
            {
                // The bomb is thrown, Tyakka is called on it, and the reference is cleared, so
                // isCarry turns false.
                currentCarryingBomb.beThrown(angle, force);
                currentCarryingBomb.Tyakka();
                currentCarryingBomb = null;

                nageruSE.PlayOneShot(nageruSE.clip);
            }
        }

        public void TakeOutBomb()
        {
            if (currentCarryingBomb == null)
            {
                // The bomb is snapped to the lift point before the Carrier setter parents it and
                // makes it kinematic.
                overlappingBomb.transform.position = liftPoint.transform.position;
                currentCarryingBomb = overlappingBomb;
                currentCarryingBomb.Carrier = liftPoint;
            }
            readyingThrow = false;
        }

        public void ThrowBombReady()
        {
            if (!readyingThrow)
            {
                readyingThrow = true;
                // Only the first press is timed; later presses keep the original start while a
                // throw is readied.
                readyingThrowTime = Time.time;
            }
        }

        public void ThrowBomb()
        {
            if (readyingThrow)
            {
                // Held 0.15 s gives ratio 0.5 and an angle of 40°, or 140° when facing left.
                // Holding 0.3 s or longer gives 80°, or 100°. Force is always 800.
                float deltaTime = Time.time - readyingThrowTime;
                if (deltaTime > maxReadyingThrowTime)
                {
                    deltaTime = maxReadyingThrowTime;
                }
                float ratio = deltaTime / maxReadyingThrowTime;
                float angle = 80f * ratio;
                if (!FacingRight)
                {
                    angle = 180f - angle;
                }
                ThrowItem(angle, 800f);
            }
        }

    }
}
