// ReSharper disable once CheckNamespace
namespace C1.LiveLinq.Utils
{
    using System;

    public class Disposable
    {
        private class Anonymous : IDisposable
        {
            /// <summary>
            /// The action is cleared before it is invoked. The action therefore runs at most once,
            /// and a re-entrant Dispose from inside it does nothing.
            /// </summary>
            public void Dispose()
            {
                if (_dispose != null)
                {
                    var disp = _dispose;
                    _dispose = null;
                    disp();
                }
            }

            internal Action _dispose;
        }
        public static IDisposable Create(Action dispose)
        {
            return new Anonymous
            {
                _dispose = dispose
            };
        }

        public static readonly IDisposable Empty = Create(() => { });

        /// <summary>
        /// If either argument is null, the other is returned, so two nulls give null. Otherwise a
        /// is disposed before b.
        /// </summary>
        public static IDisposable Concat(IDisposable a, IDisposable b)
        {
            if (a == null)
                return b;
            if (b == null)
                return a;
            return Create(() =>
            {
                a.Dispose();
                b.Dispose();
            });
        }
    }
}
