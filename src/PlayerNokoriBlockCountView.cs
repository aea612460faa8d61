/*
 * Shows a PlayerHouse's block count in the Text on this object and rewrites it whenever the count
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;

namespace GGJ2019.Scripts
{
    public class PlayerNokoriBlockCountView : MonoBehaviour
    {
        [SerializeField]
        private PlayerHouse house;

        private Text text;

        void Start()
        {
            this.text = GetComponent<Text>();

            // "{0:00}" pads to at least two digits: 7 becomes "07", and 123 stays "123".
            this.text.text = string.Format("{0:00}", house.BlockCount()); //tetxの文字列の中の{}はプレースホルダという


            //内部的にはSubscribeが呼ばれてる
            house.BlockCountAsObservable()
                .Subscribe(count => this.text.text = string.Format("{0:00}", count));
        }
    }
}
