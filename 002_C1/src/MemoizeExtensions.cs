/*
 * Wraps functions so that repeated calls reuse a stored result, each returned delegate keeping its
 * own cache in captured variables. SwapArguments reverses the parameter order of a two-argument
 * function.
 */
using System;
using System.Collections.Generic;
using C1;

internal static class MemoizeExtensions {
    public static Func<TResult> MemoizeThunk<TResult>(this Func<TResult> func) {
        Argument.NotNull(func, "func");
        var result = default(TResult);
        bool hasResult = false;
        return () => {
            // The result is stored only after func returns, so if it throws, the next call tries
            // again.
            if (!hasResult) {
                result = func();
                hasResult = true;
            }
            return result;
        };
    }

    public static Func<T1, TResult> MemoizeSingle<T1, TResult>(this Func<T1, TResult> func) {
        Argument.NotNull(func, "func");
        var arg1Cached = default(T1);
        var resultCached = default(TResult);
        bool hasResult = false;
        return arg1 => {
            // Only the latest argument is kept, compared with the default equality comparer: calls
            // with 1, 1 compute once, but 1, 2, 1 compute three times.
            if (!hasResult || !EqualityComparer<T1>.Default.Equals(arg1, arg1Cached)) {
                resultCached = func(arg1);
                arg1Cached = arg1;
                hasResult = true;
            }
            return resultCached;
        };
    }

    public static Func<T1, T2, TResult> MemoizePair<T1, T2, TResult>(this Func<T1, T2, TResult> func) {
        Argument.NotNull(func, "func");
        var arg1Cached = default(T1);
        var arg2Cached = default(T2);
        var resultCached = default(TResult);
        bool hasResult = false;
        return (arg1, arg2) => {
            // Both arguments must equal the stored ones for a hit; a change in either recomputes
            // and replaces the cache.
            if (!hasResult
                || !EqualityComparer<T1>.Default.Equals(arg1, arg1Cached)
                || !EqualityComparer<T2>.Default.Equals(arg2, arg2Cached)) {
                resultCached = func(arg1, arg2);
                arg1Cached = arg1;
                arg2Cached = arg2;
                hasResult = true;
            }
            return resultCached;
        };
    }

    public static Func<T2, T1, TResult> SwapArguments<T1, T2, TResult>(this Func<T1, T2, TResult> func) {
        return (arg2, arg1) => func(arg1, arg2);
    }
}
