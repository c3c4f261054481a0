/*
 * Declares an internal class with an empty constructor and one private static read-only date
 * field.
 */
using System;

internal class Beta
{
    internal Beta()
    {
    }

    static readonly DateTime _expirationDate = new DateTime(2011, 12, 15);
}
