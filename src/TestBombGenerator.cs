/*
 * Spawns TimeBomb prefabs on mouse input. A click on this object's collider places one at the
 * world origin, and any left click places one under the cursor.
 */
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using System;

namespace GGJ2019.Scripts
{
    public class TestBombGenerator : MonoBehaviour
    {

        [SerializeField]
        private TimeBomb bombPrefab;

        // Start is called before the first frame update
        void Start()
        {
            this.OnMouseDownAsObservable().Subscribe(_ => {
                // Needs a collider on this object; a click on it also hits the Update branch, so
                // two bombs appear.
                Instantiate(bombPrefab, Vector3.zero, Quaternion.identity);
            });
        }

        // Update is called once per frame
        void Update()
        {
            if(Input.GetMouseButtonDown(0))
            {
                var pos = Input.mousePosition;
                // The cursor is converted to world space, and z is forced to 0 so the bomb lies on
                // the 2D play plane.
                var cameraPos = Camera.main.ScreenToWorldPoint(pos);

                Instantiate(bombPrefab, new Vector3(cameraPos.x, cameraPos.y, 0), Quaternion.identity);
            }
        }
    }

}
