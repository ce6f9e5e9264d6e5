// Stand-in for the UniRx plug-in: the old .NET 3.5 layout with its own IObservable / IObserver,
// and the Subscribe and Where extensions the game's scripts call.
using System;

namespace UniRx
{
    public struct Unit
    {
    }

    /// <summary>
    /// Unlike UniRx, this IObserver has only OnNext, so nothing here can signal completion or an
    /// error.
    /// </summary>
    public interface IObserver<T>
    {
        void OnNext(T value);
    }

    public interface IObservable<T>
    {
        IDisposable Subscribe(IObserver<T> observer);
    }

    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult>
    {
    }

    public interface ISubject<T> : ISubject<T, T>, IObserver<T>, IObservable<T>
    {
    }

    internal class ActionObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;

        public ActionObserver(Action<T> onNext)
        {
            this.onNext = onNext;
        }

        public void OnNext(T value)
        {
            onNext(value);
        }
    }

    internal class WhereObservable<T> : IObservable<T>
    {
        private readonly IObservable<T> source;
        private readonly Func<T, bool> predicate;

        public WhereObservable(IObservable<T> source, Func<T, bool> predicate)
        {
            this.source = source;
            this.predicate = predicate;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return source.Subscribe(new ActionObserver<T>(x =>
            {
                // A throwing predicate propagates out of OnNext here, whereas UniRx's Where passes
                // the exception to the observer's OnError.
                if (predicate(x))
                {
                    observer.OnNext(x);
                }
            }));
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return new WhereObservable<T>(source, predicate);
        }
    }
}
