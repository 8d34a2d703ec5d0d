// Stand-in for UniRx: the subject, subscription and frame delay the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = new Unit();
    }

    public enum FrameCountType { Update }

    public class Subject<T>
    {
        private readonly List<Action<T>> observers = new List<Action<T>>();

        public void OnNext(T value)
        {
            foreach (var observer in observers.ToArray()) observer(value);
        }

        /// <summary>
        /// Returns nothing in this stub, unlike UniRx, whose Subscribe returns an IDisposable, so a
        /// subscription here can't be removed.
        /// </summary>
        public void Subscribe(Action<T> onNext) => observers.Add(onNext);
    }

    public static class Observable
    {
        // Emits each value frameCount frames after the source does.
        public static Subject<T> DelayFrame<T>(this Subject<T> source, int frameCount, FrameCountType frameCountType)
        {
            var delayed = new Subject<T>();
            source.Subscribe(value =>
            {
                int left = frameCount;
                Action tick = null;
                tick = () =>
                {
                    if (--left > 0) return;
                    PlayerLoop.Frame -= tick;
                    delayed.OnNext(value);
                };
                PlayerLoop.Frame += tick;
            });
            return delayed;
        }
    }
}
