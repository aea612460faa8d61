/*
 * Shows the ready countdown in this object's Text. It starts at READY_TIME, shows each emitted
 * value, and is cleared when the countdown completes. The subscription relies on GameManager
 * having built the observable in its Awake.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GGJ2019.Scripts
{
    public class GameStartCountDownTextView : MonoBehaviour
    {
        private Text text;

        [SerializeField]
        private GameManager gameManager;

        void Start()
        {
            text = this.GetComponent<Text>();
            text.text = String.Format("{0}", GameManager.READY_TIME);

            gameManager.GameStartCountDownObservable.Subscribe(time =>
            {
                text.text = String.Format("{0}", time);
            }, () =>
            {
                text.text = String.Empty;
            });
        }
    }
}
