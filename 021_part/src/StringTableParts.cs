// Stand-ins for the two types that StringTable's fields name (its source and its entries); no code of this part reads them.
internal class StringTableSource
{
}

internal class StringTableEntry
{
}
