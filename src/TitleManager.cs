/*
 * Loads GameScene on the first frame in which any key or mouse button goes down on the title
 * screen.
 */
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using System;
using Input = UnityEngine.Input;
using KeyCode = UnityEngine.KeyCode;

namespace GGJ2019.Scripts
{
    public class TitleManager : MonoBehaviour
    {
        void Start()
        {
            //条件
            this.UpdateAsObservable()
                .Where(_ => Input.anyKeyDown)
                .Subscribe(_ => {
                    SceneManager.LoadScene("GameScene");
                });
        }
    }
}
