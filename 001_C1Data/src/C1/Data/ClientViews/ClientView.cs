using System;
using System.ComponentModel;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

namespace C1.Data.ClientViews
{
    /// <summary>
    /// Arguments of a client view's Loaded event.
    /// </summary>
    public class ClientViewLoadedEventArgs : EventArgs
    {
        internal ClientViewLoadedEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; private set; }

        public bool HasError
        {
            get { return Error != null; }
        }
    }

    /// <summary>
    /// A view whose items are loaded in batches of <see cref="LoadSize"/>.
    /// </summary>
    public interface IProgressiveView
    {
        int LoadSize { get; set; }
    }

    /// <summary>
    /// The untyped face of a client view, for callers that know the item type only at run time.
    /// </summary>
    internal interface IClientView
    {
        bool IsLoaded { get; }
        void Load();
        event EventHandler<ClientViewLoadedEventArgs> Loaded;
        IDisposable Bind(Action<SourceChangeEventArgs<object>> action);
    }

    /// <summary>
    /// A live view over the items of a client scope, loaded from the scope's entity set.
    /// </summary>
    public class ClientView<T> : View<T>, IClientView
    {
        private bool _isFinal;

        internal ClientView(ClientViewOp<T> rootOp)
            : base(rootOp)
        {
        }

        private ClientViewOp<T> Op
        {
            get { return (ClientViewOp<T>)RootOp; }
        }

        /// <summary>
        /// Once true, the view's definition is fixed and IsFinal cannot be changed again.
        /// </summary>
        public bool IsFinal
        {
            get { return _isFinal; }
            set
            {
                if (_isFinal && !value)
                    throw new InvalidOperationException(EMData.ClientView_IsFinal);
                _isFinal = value;
            }
        }

        public bool IsLoaded
        {
            get { return Op.IsLoaded; }
        }

        /// <summary>
        /// Loads the items from the scope; Loaded is raised when the load completes.
        /// </summary>
        public void Load()
        {
            try
            {
                Op.LoadData();
            }
            catch (Exception ex)
            {
                OnLoaded(new ClientViewLoadedEventArgs(ex));
            }
        }

        public event EventHandler<ClientViewLoadedEventArgs> Loaded;

        internal virtual void OnLoaded(ClientViewLoadedEventArgs e)
        {
            var loaded = Loaded;
            if (loaded != null)
                loaded(this, e);
        }

        internal virtual IDisposable DeferRefresh()
        {
            return ((ICollectionView)this).DeferRefresh();
        }

        internal void OnPropertyChanged(string propertyName)
        {
            _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        IDisposable IClientView.Bind(Action<SourceChangeEventArgs<object>> action)
        {
            return Bind(action);
        }
    }
}
