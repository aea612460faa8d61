/*
 * Freezes scaled game time while this object is enabled. On disable it sets the time scale back to
 * exactly 1, whatever it was before.
 */
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class PauseBetweenEnablingAndDisabling : MonoBehaviour
    {
        private void OnEnable()
        {
            Time.timeScale = 0;
        }

        private void OnDisable()
        {
            Time.timeScale = 1;
        }
    }
}
