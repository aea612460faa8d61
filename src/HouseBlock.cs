/*
 * Destroys this block's GameObject as soon as particles from any particle system collide with it;
 * Unity reports these only from systems with collision messages enabled.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class HouseBlock : MonoBehaviour
    {

        void Start()
        {
            this.OnParticleCollisionAsObservable()
                .Subscribe(other =>
                {
                    Destroy(this.gameObject);
                });
        }
    }
}
