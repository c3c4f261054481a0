/*
 * Holds one shared identity function view for each item type T.
 */
using C1.LiveLinq;
internal static class IdentityViewHolder<T>
{
    public static readonly FunctionView<T, T> Instance = new FunctionView<T, T>(IdentitySelector<T>.Instance, null, true);
}
