/*
 * Provides a shared, once-per-second countdown that stays idle until Tick connects it, and Cancel
 * disposes that connection. Subscribers that attach to CountDownObservable before Tick all share
 * the one timer.
 */
using System;
using UniRx;
using UnityEngine;

namespace GGJ2019.Scripts
{
    public class CountDownTimer : MonoBehaviour
    {
        [SerializeField]
        private int startTime = 15;
        public IObservable<int> CountDownObservable { get; private set; }

        private IConnectableObservable<int> countDownObservable;
        private IDisposable disposable;

        void Awake()
        {
            // Timer emits 0, 1, 2, … starting at once. With startTime 15 the values become 15, 14,
            // …, 1, and the sequence completes when 0 would be produced.
            countDownObservable = Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                .Select(x => (int)(startTime - x))
                .TakeWhile(x => x > 0)
                .Publish();

            CountDownObservable = countDownObservable;
        }

        private IObservable<int> CreateCountDownObservable(int CountTime)
        {
            return Observable.Timer(TimeSpan.FromSeconds(0d), TimeSpan.FromSeconds(1))
                .Select(x => (int)(CountTime - x))
                .TakeWhile(x => x > 0);
        }

        public void Tick()
        {
            // Cancel disposes the connection stored here, so Tick has to run before Cancel.
            disposable = countDownObservable.Connect();
        }

        public void Cancel()
        {
            disposable.Dispose();
        }
    }
}
