/*
 * One shared zero-length array per element type, reused instead of new empty arrays.
 */
namespace C1.LiveLinq {
    internal static class EmptyArray<T> {
        public static readonly T[] Instance = new T[0];
    }
}
