/*
 * Every five seconds, spawns a TimeBomb prefab at this object's position, throws it in a random
 * direction with random strength, and plays a pop sound.
 */
using System;
using UniRx;
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class BombGenerator : MonoBehaviour
    {
        [SerializeField]
        private TimeBomb prefab;
        [SerializeField]
        private AudioSource popSound;

        private void Start()
        {
            Observable
                .Interval(TimeSpan.FromSeconds(5))
                .Subscribe(_ =>
                {
                    // The integer overload of Range excludes its maximum, so angle is 0 to 359
                    // degrees and force is 0 to 999.
                    float angle = UnityEngine.Random.Range(0, 360);
                    float force = UnityEngine.Random.Range(0, 1000);

                    Debug.Log("Angle: " + angle + " / Force: " + force);
                    var generatedBomb = Instantiate(prefab, this.transform.position, Quaternion.identity);
                    generatedBomb.beThrown(angle, force);

                    popSound.PlayOneShot(popSound.clip);
                })
                .AddTo(this);
        }
    }
}
