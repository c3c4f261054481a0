using C1.LiveLinq;

/// <summary>
/// Builds items with T's parameterless constructor, which the new() constraint requires.
/// </summary>
internal class DefaultItemFactory<T> : ItemFactory<T> where T : new() {
    public override T Create() {
        return new T();
    }
}
