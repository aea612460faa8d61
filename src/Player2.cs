/*
 * Drives the second player from the arrow keys, L and P, but only while the GameManager reports
 * PLAYING. Each frame it reads input, derives a state string, pushes that state to the Animator,
 * handles bombs, then jumps and moves. Ground contact is a flag that is cleared by vertical speed
 * or by jumping, and set again only by touching a "Block". A bomb in trigger range is picked up
 * and held at a child LiftPoint. Releasing P throws it, at an angle that grows with how long P was
 * held.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GGJ2019.Scripts
{
    /// <summary>
    /// Expects a Rigidbody2D and an Animator on this object and a child named LiftPoint, all looked
    /// up in Start.
    /// </summary>
    public class Player2 : MonoBehaviour
    {
        private Rigidbody2D rb;
        private Animator animator;

        [SerializeField]
        private float jumpForce = 350.0f;
        [SerializeField]
        private float jumpThreshold = 1.0f;
        /// <summary>
        /// Starts true. It becomes false on jumping or when the vertical speed reaches
        /// jumpThreshold, and true again only in OnCollisionEnter2D with a "Block".
        /// </summary>
        private bool isGround = true;

        private GameManager gameManager;

        [SerializeField]
        private AudioSource jumpSE;

        [SerializeField]
        private AudioSource nageruSE;

        private string state; //プレイヤーの状態をここで記録
        private string prevState; //前回のプレイヤーの状態をここで記録

        /// <summary>
        /// Horizontal input for this frame: 1 for right, -1 for left, 0 for neither; ChangeState
        /// uses it for facing and for the run states.
        /// </summary>
        private int key = 0;

        public Vector2 Speed = new Vector2(0.07f, 0.07f);
        /// <summary>
        /// Defaults to false and changes only while an arrow key is held, so standing still keeps
        /// the last facing; ThrowBomb mirrors the throw angle from it.
        /// </summary>
        public bool FacingRight { get; private set; }

        /// <summary>
        /// The bomb whose trigger the player is currently inside, and the only one TakeOutBomb can
        /// pick up.
        /// </summary>
        private TimeBomb overlappingBomb = null;
        protected TimeBomb currentCarryingBomb = null;
        protected Transform liftPoint;
        /// <summary>
        /// Derived from currentCarryingBomb; the empty setter means assigning it has no effect.
        /// </summary>
        public bool isCarry
        {
            get
            {
                return currentCarryingBomb != null;
            }

            protected set { }
        }

        /// <summary>
        /// Set when P is pressed in any case other than a pickup, and read on release to decide
        /// whether to throw. Picking up clears it, so the release that follows a pickup does not
        /// throw.
        /// </summary>
        private bool readyingThrow = false;
        private float readyingThrowTime = 0.0f;
        /// <summary>
        /// Hold time in seconds that gives the steepest throw; longer holds are clamped to it.
        /// </summary>
        private float maxReadyingThrowTime = 0.3f;

        // Use this for initialization
        void Start()
        {
            gameManager = FindObjectOfType<GameManager>();
            rb = GetComponent<Rigidbody2D>();
            animator = GetComponent<Animator>();
            liftPoint = transform.Find("LiftPoint");
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing below runs unless the game is PLAYING.
            if (gameManager.GetGameState() == GameManager.GameState.PLAYING)
            {
                // ChangeState must follow GetInputKey because it reads key, and ChangeAnimation
                // must follow ChangeState because it compares the new state with prevState.
                GetInputKey();
                ChangeState();
                ChangeAnimation();
                Bomb();
                Jump();
                Move();
            }
        }

        private void GetInputKey()
        {
            key = 0;
            // When both arrows are held, the left check runs last and wins with -1; Move also
            // prefers left, so facing and motion agree.
            if (Input.GetKey(KeyCode.RightArrow)) key = 1;
            if (Input.GetKey(KeyCode.LeftArrow)) key = -1;
        }

        void ChangeState() //プレイヤーの状態を変更
        {
            Vector2 scale = transform.localScale; //プレイヤーのスケール値を取得

            // Speed in either direction clears the flag, so falling off an edge also counts as
            // airborne; nothing here sets it back to true.
            if (Mathf.Abs(rb.velocity.y) >= jumpThreshold)
            {
                isGround = false;
            }

            if (key > 0)
            {
                // scale.x becomes exactly 1 or -1, mirroring the sprite; any other x magnitude set
                // on the transform is replaced.
                scale.x = key;
                FacingRight = true;
                if (isGround && !isCarry)
                {
                    state = "RIGHT_RUN";
                }
                else if (isGround && isCarry)
                {
                    state = "CARRY_RIGHT_RUN";
                }
                else
                {
                    if (isCarry)
                    {
                        state = "CARRY_JUMP";
                    }
                    else
                    {
                        state = "JUMP";
                    }
                }
            }
            else if (key < 0)
            {
                scale.x = key;
                FacingRight = false;
                if (isGround && !isCarry)
                {
                    state = "LEFT_RUN";
                }
                else if (isGround && isCarry)
                {
                    state = "CARRY_LEFT_RUN";
                }
                else
                {
                    if (isCarry)
                    {
                        state = "CARRY_JUMP";
                    }
                    else
                    {
                        state = "JUMP";
                    }
                }
            }
            else
            {
                // With no horizontal key, the scale and FacingRight keep their last values.
                if (isGround)
                {
                    if (isCarry)
                    {
                        state = "CARRY";
                    }
                    else
                    {
                        state = "IDLE";
                    }
                }
                else
                {
                    if (isCarry)
                    {
                        state = "CARRY_JUMP";
                    }
                    else
                    {
                        state = "JUMP";
                    }
                }
            }

            transform.localScale = scale; //取得した値を代入
        }

        void ChangeAnimation() //player2のアニメーションを変更
        {
            // Animator bools are rewritten only when the state changes, so holding one state does
            // not reset them every frame.
            if (prevState != state) //前回のプレイヤーの状態と違うなら
            {
                // Each case sets exactly one of the eight bools true and the other seven false;
                // IDLE falls through to default.
                switch (state)
                {
                    case "JUMP":
                        animator.SetBool("isJump", true);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "LEFT_RUN":
                        animator.SetBool("isLeftRunning", true);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "RIGHT_RUN":
                        animator.SetBool("isRightRunning", true);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "CARRY":
                        animator.SetBool("isCarry", true);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "CARRY_LEFT_RUN":
                        animator.SetBool("isCarryLeftRunning", true);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryRightRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "CARRY_RIGHT_RUN":
                        animator.SetBool("isCarryRightRunning", true);
                        animator.SetBool("isCarryLeftRunning", false);
                        animator.SetBool("isCarry", false);
                        animator.SetBool("isRightRunning", false);
                        animator.SetBool("isLeftRunning", false);
                        animator.SetBool("isCarryJump", false);
                        animator.SetBool("isJump", false);
                        animator.SetBool("isIdle", false);
                        break;

                    case "CARRY_JUMP":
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
                prevState = state; //ここでアニメーション処理後に最新のプレイヤーの状態を記録
            }
        }

        // プレイヤーを左右に移動
        void Move()
        {
            // Moves the transform directly by Speed.x (0.07) units per frame, not per second; the
            // Rigidbody2D still handles vertical motion.
            Vector2 pos = transform.position;

            // キーに応じて座標を移動
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                pos.x = pos.x - this.Speed.x;

            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                pos.x = pos.x + this.Speed.x;
            }

            transform.position = pos;
        }

        // プレイヤーをジャンプさせる
        void Jump()
        {
            // 接地状態のとき、Lキーが押されたら
            if (isGround == true)
            {
                if (Input.GetKeyDown(KeyCode.L))
                {
                    // Pushes up with jumpForce (350) using AddForce's default force mode.
                    rb.AddForce(Vector2.up * jumpForce);
                    // Cleared at once, so a second L press cannot jump again before the upward
                    // speed reaches jumpThreshold.
                    isGround = false;
                    jumpSE.PlayOneShot(jumpSE.clip);
                }
            }
        }

        void OnCollisionEnter2D(Collision2D coll)
        {
            // Any new contact with a "Block", from any side, marks the player grounded.
            if (coll.gameObject.CompareTag("Block"))
            {
                isGround = true;
            }
        }

        void OnTriggerEnter2D(Collider2D coll)
        {
            if (coll.gameObject.CompareTag("Bomb"))
            {
                // The "Bomb" trigger collider sits on a child, so the TimeBomb component is read
                // from its parent.
                overlappingBomb = coll.gameObject.transform.parent.gameObject.GetComponent<TimeBomb>();
            }
        }

        void OnTriggerExit2D(Collider2D coll)
        {
            if (coll.gameObject.CompareTag("Bomb"))
            {
                // Leaving any "Bomb" trigger clears the recorded bomb.
                overlappingBomb = null;
            }
        }

        void Bomb()
        {
            // P picks up a bomb only when empty-handed with one in reach; in every other case it
            // starts timing a throw.
            if (Input.GetKeyDown(KeyCode.P))
            {
                if (isCarry == false && overlappingBomb != null)
                {
                    TakeOutBomb();
                }
                else
                {

                    ThrowBombReady();
                }
            }
            // Example: P pressed over a bomb picks it up and clears readyingThrow, so that release
            // throws nothing; the next press starts the timer, and its release throws.
            if (Input.GetKeyUp(KeyCode.P))
            {
                if (isCarry == true)
                {
                    ThrowBomb();
                }
            }
        }

        public void ThrowItem(float angle, float force)
        {
            if (currentCarryingBomb != null)
            {
                // The bomb is launched and then armed by Tyakka, which starts its countdown;
                // dropping the reference turns isCarry false.
                currentCarryingBomb.beThrown(angle, force);
                currentCarryingBomb.Tyakka();
                currentCarryingBomb = null;
                nageruSE.PlayOneShot(nageruSE.clip);
            }
        }

        public void TakeOutBomb()
        {
            // Leaves the carried bomb alone if one is already held, but still clears
            // readyingThrow. It relies on overlappingBomb being non-null, which Bomb checks before
            // calling.
            if (currentCarryingBomb == null)
            {
                // The bomb is snapped to LiftPoint and given it as Carrier.
                overlappingBomb.transform.position = liftPoint.transform.position;
                currentCarryingBomb = overlappingBomb;
                currentCarryingBomb.Carrier = liftPoint;
            }
            readyingThrow = false;
        }

        public void ThrowBombReady()
        {
            // Repeated presses keep the first timestamp.
            if (readyingThrow == false)
            {
                readyingThrow = true;
                readyingThrowTime = Time.time;
            }
        }

        public void ThrowBomb()
        {
            if (readyingThrow)
            {
                // Example: a 0.15 s hold gives scale 0.15 / 0.3 = 0.5 and an angle of 40 degrees,
                // which becomes 140 when facing left. Any hold of 0.3 s or more gives 80, or 100
                // when facing left.
                float time = Time.time - readyingThrowTime;
                if (time > maxReadyingThrowTime)
                {
                    time = maxReadyingThrowTime;
                }
                float scale = time / maxReadyingThrowTime;
                float angle = 80.0f * scale;
                if (FacingRight == false)
                {
                    angle = 180.0f - angle;
                }
                // The force is fixed at 800; only the angle depends on the hold time.
                ThrowItem(angle, 800);
            }
        }
    }
}
