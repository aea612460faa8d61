// Stand-in for the part of UniRx that lives in its Unity bridge (which is not compiled here): the
// triggers that turn engine messages into observables, AddTo for a GameObject's lifetime,
// IntReactiveProperty, and the UniRx.Async namespace that the scripts import.
using System;
using UnityEngine;

namespace UniRx
{
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    public static class GameObjectDisposableExtensions
    {
        /// <summary>Disposes the subscription when that GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (!gameObject) disposable.Dispose();
            else Triggers.ObservableTriggerExtensions.Trigger<Triggers.ObservableDestroyTrigger>(gameObject.transform).OnDestroyAsObservable()
                .Subscribe(_ => { }, () => disposable.Dispose());
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);
    }
}

namespace UniRx.Async { }

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        internal static T Trigger<T>(Component component) where T : Component, new() =>
            component.GetComponent<T>() ?? component.gameObject.AddComponent<T>();

        public static IObservable<Unit> UpdateAsObservable(this Component component) =>
            Trigger<ObservableUpdateTrigger>(component).subject;

        /// <summary>Yields the GameObject of the particle system that hit this object.</summary>
        public static IObservable<GameObject> OnParticleCollisionAsObservable(this Component component) =>
            Trigger<ObservableParticleTrigger>(component).subject;

        public static IObservable<Unit> OnMouseDownAsObservable(this Component component) =>
            Trigger<ObservableMouseTrigger>(component).subject;
    }

    public abstract class ObservableTrigger<T> : MonoBehaviour
    {
        internal readonly Subject<T> subject = new Subject<T>();

        void OnDestroy() => subject.OnCompleted();
    }

    public class ObservableUpdateTrigger : ObservableTrigger<Unit>
    {
        void Update() => subject.OnNext(Unit.Default);
    }

    public class ObservableParticleTrigger : ObservableTrigger<GameObject>
    {
        void OnParticleCollision(GameObject other) => subject.OnNext(other);
    }

    public class ObservableMouseTrigger : ObservableTrigger<Unit>
    {
        void OnMouseDown() => subject.OnNext(Unit.Default);
    }

    public class ObservableDestroyTrigger : ObservableTrigger<Unit>
    {
        public IObservable<Unit> OnDestroyAsObservable() => subject;
    }
}
