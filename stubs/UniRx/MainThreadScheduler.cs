// Stand-in for UniRx's main-thread scheduler from its Unity bridge: made the default for time-based
// operators when the engine starts, it runs Observable.Timer and Interval inside the frame loop on
// scaled game time, as in Unity: never inside Connect or Subscribe, never on another thread.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public class MainThreadScheduler : MonoBehaviour, IScheduler
    {
        class Item
        {
            public double due;
            public Action action;
        }

        readonly List<Item> queue = new List<Item>();
        Item running;

        [RuntimeInitializeOnLoadMethod]
        static void Install()
        {
            var go = new GameObject("MainThreadDispatcher");
            DontDestroyOnLoad(go);
            Scheduler.DefaultSchedulers.TimeBasedOperations = go.AddComponent<MainThreadScheduler>();
        }

        double Clock => running?.due ?? Time.time;

        public DateTimeOffset Now => DateTimeOffset.MinValue.AddSeconds(Clock);

        public IDisposable Schedule(Action action) => Schedule(TimeSpan.Zero, action);

        public IDisposable Schedule(TimeSpan dueTime, Action action)
        {
            // A timer rescheduling itself counts from its own due time, so periods do not drift.
            var item = new Item { due = Clock + dueTime.TotalSeconds, action = action };
            queue.Add(item);
            return Disposable.Create(() => queue.Remove(item));
        }

        void Update()
        {
            foreach (var item in queue.Where(i => i.due <= Time.time + 1e-6).OrderBy(i => i.due).ToList())
            {
                if (!queue.Remove(item)) continue;
                running = item;
                try { item.action(); }
                catch (Exception e) { Engine.LogException(e); }
                finally { running = null; }
            }
        }
    }
}
