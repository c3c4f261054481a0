using C1.LiveLinq;

/// <summary>
/// Builds items with the source's own factory when it has one, else with T's parameterless
/// constructor.
/// </summary>
internal class DefaultItemFactory<T> : ItemFactory<T> {
    public IObservableSource<T> Source { get; set; }

    public override T Create() {
        if (Source != null && Source.CreateNew != null)
            return Source.CreateNew();
        return System.Activator.CreateInstance<T>();
    }
}
