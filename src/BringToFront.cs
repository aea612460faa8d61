/*
 * Moves this object to the last sibling each time it is enabled, which draws it on top of its
 * siblings in a UI hierarchy.
 */
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class BringToFront : MonoBehaviour
    {

        private void OnEnable()
        {
            this.transform.SetAsLastSibling();
        }
    }
}
