/*
 * Sizes an orthographic camera so the displayArea of art pixels fits on screen at a whole-number
 * magnification. It recomputes in Awake and whenever Update sees a screen size change;
 * ExecuteInEditMode makes this run in the editor too.
 */
using UnityEngine;

namespace GGJ2019.Scripts
{
    [ExecuteInEditMode]
    public class PixelArtCamera : MonoBehaviour
    {
        public Vector2 displayArea = new Vector2(320,240);
        public float referencePixelsPerUnit = 16;
        private Vector2 lastScreenSize;

        private void Awake()
        {
            UpdateSize();
        }

        private void UpdateSize()
        {
            // Whole-number scale factors, at least 1, keep each art pixel an equal block of screen pixels.
            int SizeScaleX = Mathf.Max(1, (int)(Screen.width / displayArea.x));
            int SizeScaleY = Mathf.Max(1, (int)(Screen.height / displayArea.y));

            int MinSizeScale = 1;
            //画面の縦横サイズに対して足りないほうにカメラを合わせる
            if (SizeScaleX < SizeScaleY)
            {
                MinSizeScale = SizeScaleX;
            }
            else
            {
                MinSizeScale = SizeScaleY;
            }

            // Orthographic size is half the view height in world units. At 1920x1080 with 320x240
            // the scales are 6 and 4, so the scale is 4 and the size is 1080/(16·4·2) = 8.4375.
            // The view is then 270 art pixels tall, each drawn as 4 screen pixels.
            GetComponent<Camera>().orthographicSize = Screen.height / (referencePixelsPerUnit * MinSizeScale * 2);
            // Storing the size lets Update recompute only on a resize.
            lastScreenSize.x = Screen.width;
            lastScreenSize.y = Screen.height;
        }

        private void Update()
        {
            if (Screen.width != lastScreenSize.x || Screen.height != lastScreenSize.y)
            {
                UpdateSize();
            }
        }
    }
}
