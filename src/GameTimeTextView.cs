/*
 * Shows the remaining game time in this object's Text. It starts at GAME_TIME, shows each second
 * as it is emitted, and is cleared when the clock completes. The clock only starts once the ready
 * countdown has finished.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GGJ2019.Scripts
{
    public class GameTimeTextView : MonoBehaviour
    {
        private Text text;

        [SerializeField]
        private GameManager gameManager;

        void Start()
        {
            text = this.GetComponent<Text>();
            text.text = String.Format("{0}", GameManager.GAME_TIME);

            gameManager.GameTimeObservable.Subscribe(time =>
            {
                text.text = String.Format("{0}", time);
            }, () =>
            {
                text.text = String.Empty;
            });
        }
    }
}
