/*
 * Counts this object's children and publishes the count as an observable int that is refreshed
 * every frame. UniRx's reactive property notifies subscribers only when the value actually
 * changes.
 */
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using System;

namespace GGJ2019.Scripts
{
    public class PlayerHouse : MonoBehaviour
    {
        private IntReactiveProperty blockCount; //世に放たれた積み木の数

        // Awake is called when the script instance is being loaded.
        private void Awake()
        {
            // Seeded in Awake, so BlockCount already holds the child count when other scripts run
            // their Start.
            blockCount = new IntReactiveProperty(this.transform.childCount); //世に放たれた積み木の数は、世に放たれている積み木の総数
        }

        private void Start()
        {
            this.UpdateAsObservable().Subscribe(_ => blockCount.Value = this.transform.childCount);
        }

        public IObservable<int> BlockCountAsObservable()
        {
            return blockCount;
        }

        public int BlockCount()
        {
            return blockCount.Value;
        }
    }

}
