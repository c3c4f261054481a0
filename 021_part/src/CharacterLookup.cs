/*
 * Holds a static map from string names to single characters.
 */
using System.Collections.Generic;

internal partial class CharacterLookup
{
    /// <summary>
    /// Shared across all instances, and null until something assigns it.
    /// </summary>
    private static Dictionary<string, char> characterNames;
}
