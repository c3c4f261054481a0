/// <summary>
/// What SurrogateClassifier.ClassifySurrogate finds a UTF-16 code unit to be: an ordinary
/// character, the first (high) half of a surrogate pair, or the second (low) half.
/// </summary>
internal enum SurrogateKind
{
    Ordinary,
    HighSurrogate,
    LowSurrogate
}
