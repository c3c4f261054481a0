/// <summary>
/// Holds one key/value string pair, with both private fields marked to serialize as XML attributes
/// named "Key" and "Value".
/// </summary>
[C1.C1Preview.Serialization.C1ClassSerialization(true)]
internal class StringPair
{
    [System.Xml .Serialization.XmlAttribute ("Key")]
    private string _key;

    [System.Xml .Serialization.XmlAttribute ("Value")]
    private string _value;

    public StringPair (string key, string value)
    {
      _key = key;
      _value = value;
    }

    /// <summary>
    /// Leaves both fields null until the Key and Value setters assign them.
    /// </summary>
    public StringPair ()
    {
    }

    public string Key
    {
      get => _key;
      set => _key = value;
    }

    public string Value
    {
      get => _value;
      set => _value = value;
    }
}
