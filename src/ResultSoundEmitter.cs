/*
 * Plays the assigned AudioSource's clip once, as a one-shot, when this object starts.
 */
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using Input = UnityEngine.Input;
using KeyCode = UnityEngine.KeyCode;

namespace GGJ2019.Scripts
{
    public class ResultSoundEmitter : MonoBehaviour
    {

        [SerializeField]
        private AudioSource resultJingle;

        void Start()
        {
            resultJingle.PlayOneShot(resultJingle.clip);
        }

    }
}
