using System;

#region ZoomEventArgs
/// <summary>
/// Only the vertical scale can be changed by a handler; the horizontal scale is fixed at
/// construction.
/// </summary>
class ZoomEventArgs : EventArgs
{
    float _scaleY;
    float _scaleX;

    internal ZoomEventArgs(float scaleX, float scaleY)
    {
        _scaleY = scaleY;
        _scaleX = scaleX;
    }

    public float ScaleY         { get { return _scaleY; } set { _scaleY = value; } }
    public float ScaleX         { get { return _scaleX; } }

}//class
#endregion ZoomEventArgs

#region ItemEventArgs
/// <summary>
/// Source and index are fixed at construction. Payload stays null until a handler or the raiser
/// assigns it.
/// </summary>
class ItemEventArgs : EventArgs
{
    internal ItemEventArgs(ItemSource source, int index)
    {
        _source = source;
        _index = index;
    }

    ItemSource _source;
    ItemPayload _payload;
    int _index;

    public ItemSource Source            { get { return _source; } }
    public int Index                    { get { return _index; } }
    public ItemPayload Payload          { get { return _payload; } set { _payload = value; } }

}//class
#endregion ItemEventArgs
