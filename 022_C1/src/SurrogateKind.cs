/// <summary>
/// What SurrogateClassifier.ClassifySurrogate finds a UTF-16 code unit to be: dxk an ordinary
/// character, ibb the first (high) half of a surrogate pair, ibc the second (low) half.
/// </summary>
internal enum SurrogateKind
{
    dxk,
    ibb,
    ibc
}
