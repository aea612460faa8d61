/*
 * Makes a UI Image or Text on the same object blink by switching its alpha fully on and off each
 * half-cycle. Start picks which component to drive, with Image taking priority when both are
 * present, and Update writes the recomputed colour back every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GGJ2019.Scripts
{
    public class BlinkTextOrImage : MonoBehaviour
    {

        private enum ObjType{
            TEXT,
            IMAGE
            
        }
        private ObjType thisObjType = ObjType.TEXT;
        private Text text;
        private Image image;
        private float time;
        public float speed = 5.0f;

        void Start()
        {
            if(this.gameObject.GetComponent<Image>())
            {
                thisObjType = ObjType.IMAGE;                
                image = this.gameObject.GetComponent<Image>();
            }
            else if(this.gameObject.GetComponent<Text>())
            {
                thisObjType = ObjType.TEXT;
                text = this.gameObject.GetComponent<Text>();
            }
            
        }

        void Update()
        {
            if(thisObjType == ObjType.IMAGE)
            {
                image.color = GetAlphaColor(image.color);
            }
           
            if(thisObjType == ObjType.TEXT)
            {
                text.color = GetAlphaColor(text.color);
            }
        }

        Color GetAlphaColor(Color color)
        {
            // Uses unscaled time, so blinking continues while Time.timeScale is 0; one on/off
            // cycle lasts 2π/speed seconds, about 1.26 s at the default speed of 5.
            time += Time.unscaledDeltaTime * speed;
            // Alpha is 0 while the sine is zero or positive and 1 otherwise, so the element starts
            // hidden for the first half-cycle.
            color.a = Mathf.Sin(time) >= 0 ? 0 : 1;

            return color;
        }
    }
}
