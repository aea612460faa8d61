/*
 * Sets the game window to 1280 by 960, windowed, with a requested refresh rate of 60.
 */
using UnityEngine;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;

namespace GGJ2019.Scripts
{
    public class WindowSizeInitialize : MonoBehaviour
    {
        /// <summary>
        /// Unity calls this static method once at startup, without it being attached to any object.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        static void OnRuntimeMethodLoad()
        {
            Screen.SetResolution(1280, 960, false, 60);
        }

    }

}
