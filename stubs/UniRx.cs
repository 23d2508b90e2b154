// Stand-in for UniRx (Reactive Extensions for Unity). A small stand-in, not the real library: only the
// observable interface, Subject, ReactiveProperty, Subscribe with an action and a one-shot Observable.Timer
// that counts the game's scaled time, checked each frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Subject, ReactiveProperty and Observable.Timer pass values to observers. Subscribe with an
    /// action wraps it in ActionObserver, and each Subscribe returns an Unsubscriber that removes
    /// that observer or pending timer when disposed. Timers fire from TimerRunner.Update on a
    /// GameObject that the first Schedule creates, so they fire only while frames run.
    /// </summary>
    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public class Subject<T> : IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public void OnNext(T value)
        {
            foreach (var observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Unsubscriber(() => observers.Remove(observer));
        }
    }

    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly Subject<T> changes = new Subject<T>();
        T value;
        // A property made without a value has nothing to give a new subscriber until one is set
        // (BottleTweaks subscribes the bottle to sliders that set theirs only when the panel opens).
        bool hasValue;

        public T Value
        {
            get
            {
                return value;
            }
            set
            {
                if (hasValue && EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                hasValue = true;
                changes.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (hasValue)
            {
                observer.OnNext(value);
            }
            return changes.Subscribe(observer);
        }
    }

    public static class Observable
    {
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new TimerObservable(dueTime);
        }
    }

    sealed class TimerObservable : IObservable<long>
    {
        readonly TimeSpan dueTime;

        public TimerObservable(TimeSpan dueTime)
        {
            this.dueTime = dueTime;
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            return TimerRunner.Schedule(Time.time + (float)dueTime.TotalSeconds, () =>
            {
                observer.OnNext(0L);
                observer.OnCompleted();
            });
        }
    }

    /// <summary>Keeps the pending timers and the hidden object whose Update fires them.</summary>
    sealed class TimerRunner : MonoBehaviour
    {
        static readonly List<Pending> pending = new List<Pending>();
        static TimerRunner instance;

        static TimerRunner()
        {
            Host.Resetting += () =>
            {
                pending.Clear();
                instance = null;
            };
        }

        public static IDisposable Schedule(float dueTime, Action action)
        {
            if (instance == null)
            {
                instance = new GameObject("UniRx.TimerRunner").AddComponent<TimerRunner>();
            }
            var entry = new Pending { dueTime = dueTime, action = action };
            pending.Add(entry);
            return new Unsubscriber(() => pending.Remove(entry));
        }

        void Update()
        {
            foreach (var entry in pending.ToArray())
            {
                if (Time.time >= entry.dueTime && pending.Remove(entry))
                {
                    entry.action();
                }
            }
        }

        sealed class Pending
        {
            public float dueTime;
            public Action action;
        }
    }

    sealed class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;

        public ActionObserver(Action<T> onNext)
        {
            this.onNext = onNext;
        }

        public void OnNext(T value)
        {
            onNext(value);
        }

        /// <summary>
        /// Errors are dropped here, unlike UniRx, whose Subscribe with only an onNext action
        /// rethrows an error it receives.
        /// </summary>
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    sealed class Unsubscriber : IDisposable
    {
        readonly Action dispose;

        public Unsubscriber(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            dispose();
        }
    }
}
