/*
 * Shows one of three result panels when told of a winner or a draw. While a shown panel is active,
 * pressing Escape hides it and loads TitleScene. Each panel has its own per-frame subscription
 * tied to this object's lifetime. Instance lets callers find the scene's ResultManager.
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
    public class ResultManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject player1WinPanelObject;

        [SerializeField]
        private GameObject player2WinPanelObject;

        [SerializeField]
        private GameObject drawPanelObject;

        /// <summary>
        /// Cached by Instance after the first successful lookup.
        /// </summary>
        private static ResultManager inst;

        void Start()
        {
            // This stream also requires Input.anyKeyDown, which a frame with Escape pressed
            // already satisfies, so all three streams react to the same key.
            this.UpdateAsObservable()
                .Where(_ => player1WinPanelObject != null)
                .Where(_ => player1WinPanelObject.activeSelf)
                .Where(_ => Input.anyKeyDown)
                .Where(_ => Input.GetKeyDown(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    player1WinPanelObject.SetActive(false);
                    SceneManager.LoadScene("TitleScene");
                })
                .AddTo(gameObject);

            this.UpdateAsObservable()
                .Where(_ => player2WinPanelObject != null)
                .Where(_ => player2WinPanelObject.activeSelf)
                .Where(_ => Input.GetKeyDown(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    player2WinPanelObject.SetActive(false);
                    SceneManager.LoadScene("TitleScene");
                })
                .AddTo(gameObject);

            this.UpdateAsObservable()
                .Where(_ => drawPanelObject != null)
                .Where(_ => drawPanelObject.activeSelf)
                .Where(_ => Input.GetKeyDown(KeyCode.Escape))
                .Subscribe(_ =>
                {
                    drawPanelObject.SetActive(false);
                    SceneManager.LoadScene("TitleScene");
                })
                .AddTo(gameObject);

        }

        public static ResultManager Instance()
        {
            // Unity's bool test is false both for null and for destroyed objects, so a destroyed
            // instance is searched for again.
            if (!inst)
            {
                inst = FindObjectOfType(typeof(ResultManager)) as ResultManager;
                // When no instance exists, the error is logged and null is returned.
                if (!inst)
                    Debug.LogError("There needs to be one active ErrorNotificationPanel script on a GameObject in your scene.");
            }

            return inst;
        }

        /// <summary>
        /// Only activates the panel; the Escape handling set up in Start does the rest.
        /// </summary>
        public void Player1Win()
        {
            player1WinPanelObject.SetActive(true);
        }

        public void Player2Win()
        {
            player2WinPanelObject.SetActive(true);
        }

        public void Draw()
        {
            drawPanelObject.SetActive(true);
        }
    }
}
