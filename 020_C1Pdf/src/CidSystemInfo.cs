/// <summary>
/// Holds the Registry, Ordering and Supplement values read from a CIDSystemInfo dictionary, copying
/// only the keys present in that dictionary. Two instances are equal when all three values match.
/// The hash XORs Supplement with the hashes of the non-null strings, so equal instances hash alike.
/// </summary>
internal class CidSystemInfo
{
	public string Registry;

	public string Ordering;

	public int Supplement;

	public void Load(System.Collections.Generic.Dictionary<string, object> entries)
	{
		object value;
		if (entries.TryGetValue("/Registry", out value))
		{
			this.Registry = NumericConverter.ToText(value);
		}
		if (entries.TryGetValue("/Ordering", out value))
		{
			this.Ordering = NumericConverter.ToText(value);
		}
		if (entries.TryGetValue("/Supplement", out value))
		{
			this.Supplement = NumericConverter.ToInt32(value);
		}
	}

	public override bool Equals(object obj)
	{
		CidSystemInfo other = obj as CidSystemInfo;
		if (other == null)
		{
			return false;
		}
		return this.Registry == other.Registry && this.Ordering == other.Ordering && this.Supplement == other.Supplement;
	}

	public override int GetHashCode()
	{
		int hash = this.Supplement;
		if (this.Registry != null)
		{
			hash ^= this.Registry.GetHashCode();
		}
		if (this.Ordering != null)
		{
			hash ^= this.Ordering.GetHashCode();
		}
		return hash;
	}
}
