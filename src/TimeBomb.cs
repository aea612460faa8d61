/*
 * A bomb that stays frozen until Tyakka arms it, then explodes after remainingTime seconds, or
 * sooner if a particle system hits it. Exploding spawns explosionEffect at the bomb's position and
 * destroys the bomb's object. Carrying and throwing come from LiftableItem, whose Awake runs
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class TimeBomb : LiftableItem
    {
        [SerializeField]
        private GameObject explosionEffect;

        [SerializeField]
        private float remainingTime;

        private Animator animator;

        protected override void Awake()
        {
            base.Awake();

            animator = GetComponent<Animator>();
            // Speed 0 freezes the animation until the bomb is armed.
            animator.speed = 0;
        }

        public void Tyakka()
        {
            animator.speed = 1;
            // remainingTime is read at arming time, and each call starts another countdown.
            StartCoroutine(TimeExplodeCo(remainingTime));
        }

        private void Explode()
        {
            // Stops any pending countdown before the object is destroyed.
            StopAllCoroutines();

            Instantiate(explosionEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }

        private IEnumerator TimeExplodeCo(float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Explode();
        }

        void OnParticleCollision(GameObject other)
        {
            // other is the object that owns the colliding particle system.
            var ps = other.GetComponent<ParticleSystem>();
            // The array length alone decides whether the bomb explodes. Any positive collision
            // size makes it blow up once, on the first iteration.
            var collisionEvents = new ParticleCollisionEvent[ps.GetSafeCollisionEventSize()];

            foreach (var collision in collisionEvents)
            {
                Explode();
                break;
            }
        }
    }
}
