/*
 * Holds a single Type in TargetType, which is set once by the constructor.
 */
using C1.LiveLinq;
using System;

internal class ReferencedTypeAttribute : Attribute
{
    private Type _provider;
    public Type TargetType
    {
        get { return this._provider; }
        private set { this._provider = value; }
    }
    public ReferencedTypeAttribute(Type provider)
    {
        this.TargetType = provider;
    }
}
