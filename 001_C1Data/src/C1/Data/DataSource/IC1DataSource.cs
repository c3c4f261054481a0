using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.Data.DataSource
{
    /// <summary>
    /// A data source: its view sources and the client scope they load from.
    /// </summary>
    public interface IC1DataSource
    {
        IEnumerable<ClientViewSource> ViewSources { get; }

        ClientScope ClientScope { get; }

        /// <summary>
        /// Applies the settings stored while the source was initializing.
        /// </summary>
        void InitFromPropertyBag();
    }

    /// <summary>
    /// What a control handler links to: the view the control shows, the scope it loads from,
    /// lookups for its columns, and the attachment of the handler itself.
    /// </summary>
    internal interface IControlHandlerSource
    {
        ICollectionView View { get; }

        ClientScope Scope { get; }

        LookupInfo GetLookupInfo(string propertyName);

        IDisposable AttachControlHandler(object control, BaseControlHandler handler);
    }

    /// <summary>
    /// How a view source loads its rows: all at once, or as the bound control scrolls.
    /// </summary>
    public enum VirtualModeKind
    {
        None,
        Managed
    }
}
