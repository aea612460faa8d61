/*
 * Base class for 2D physics objects that can be held and thrown. Setting Carrier parents the item
 * to a transform and makes its body kinematic so it follows the holder. beThrown detaches the item
 * and stores a force, and the next FixedUpdate turns physics back on and applies that force inside
 * the physics step.
 */
using UnityEngine;

namespace GGJ2019.Scripts
{
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class LiftableItem : MonoBehaviour
    {
        private Rigidbody2D rigidbody2d;
        private Vector2 throwingForce;
        private bool hasBeenThrown = false;

        public Transform Carrier
        {
            // A null value only unparents the item. The body stays kinematic until FixedUpdate
            // handles a pending throw.
            set
            {
                if (value != null)
                {
                    this.gameObject.transform.parent = value.transform;
                    rigidbody2d.isKinematic = true;
                    hasBeenThrown = false;
                }
                else
                {
                    this.gameObject.transform.parent = null;
                }
            }
        }

        /// <summary>
        /// Subclasses that override Awake have to call the base method, or rigidbody2d stays unset.
        /// </summary>
        protected virtual void Awake()
        {
            rigidbody2d = GetComponent<Rigidbody2D>();
        }

        private void FixedUpdate()
        {
            if (hasBeenThrown)
            {
                hasBeenThrown = false;
                rigidbody2d.isKinematic = false;
                rigidbody2d.AddForce(throwingForce);
            }

            // While vertical velocity is exactly 0, horizontal velocity shrinks to 75% per physics
            // step, for example 4 → 3 → 2.25, so a landed item slides to a stop.
            if (rigidbody2d.velocity.y == 0)
                if (Mathf.Abs(rigidbody2d.velocity.x) > 0)
                {
                    rigidbody2d.velocity = new Vector2(rigidbody2d.velocity.x * 0.75f, rigidbody2d.velocity.y);
                }
        }

        public void beThrown(float angle, float force)
        {
            // A second throw before FixedUpdate has applied the first one is ignored.
            if (hasBeenThrown)
            {
                return;
            }

            var radian = Mathf.Deg2Rad * angle;

            Carrier = null;
            hasBeenThrown = true;

            // The angle is in degrees, counterclockwise from +x: 0 is right, 90 is up, 180 is
            // left. For example, 80° at force 800 gives about (139, 788).
            throwingForce = new Vector2(Mathf.Cos(radian) * force, Mathf.Sin(radian) * force);
        }
    }
}
