/// <summary>
/// Annotation list that keeps an index of named items; AddUnique ignores an item whose Name is
/// already present, and FindByName returns null for an unknown name or an out-of-range index.
/// </summary>
internal class NamedAnnotationList : AnnotationList
{
  private System.Collections.Generic.Dictionary<string, int> indexByName;

  internal NamedAnnotationList(PdfWriter writer)
    : base(writer)
  {
    this.indexByName = new System.Collections.Generic.Dictionary<string, int>();
  }

  public void AddUnique(NamedItem item)
  {
    if (this.indexByName.ContainsKey(item.Name))
      return;
    this.indexByName.Add(item.Name, this.Count);
    this.Add(item);
  }

  internal NamedItem FindByName(string name)
  {
    if (this.indexByName.ContainsKey(name))
    {
      int index = this.indexByName[name];
      if (index >= 0 && index < this.Count)
        return (NamedItem) this[index];
    }
    return null;
  }
}
