// Stand-in for the document engine's document source base (C1.WPF.Document): the generator a viewer or exporter
// asks for pages - its page count, busy state and the events it raises while generating. It holds the state the
// report sets; no viewer or exporter is rebuilt here.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.WPF.Document
{
    /// <summary>What a document source is busy with.</summary>
    public enum C1DocumentSourceBusyState { Idle, Rendering, Invalidating }

    /// <summary>The owner of generated pages.</summary>
    public interface IC1PageOwner
    {
    }

    /// <summary>The context of a long operation, which may be cancelled.</summary>
    public interface IExecutionContext
    {
        /// <summary>Reports progress (0 to 1) and throws when the operation was cancelled.</summary>
        void LongOperationThrowIfCancelled(double progress);
    }

    /// <summary>A parameter value that does not meet its parameter's rules.</summary>
    public class ParameterValidationError
    {
        public ParameterValidationError(Parameter parameter, string message)
        {
            Parameter = parameter;
            Message = message;
        }

        public Parameter Parameter { get; }
        public string Message { get; }
    }

    /// <summary>
    /// Base of the document generators.
    /// </summary>
    public abstract class C1DocumentSource : IC1PageOwner
    {
        private readonly List<C1Page> _pages = new List<C1Page>();

        /// <summary>Occurs when the document has been generated.</summary>
        public event EventHandler<AsyncCompletedEventArgs> GenerateCompleted;
        /// <summary>Occurs when the number of pages changes.</summary>
        public event EventHandler PageCountChanged;
        /// <summary>Occurs when pages become available.</summary>
        public event EventHandler PagesLoaded;

        /// <summary>Gets the generated pages.</summary>
        public virtual IList<C1Page> Pages
        {
            get { return _pages; }
        }

        /// <summary>Gets the number of pages.</summary>
        public int PageCount { get; protected set; }

        /// <summary>Gets what the source is busy with.</summary>
        public C1DocumentSourceBusyState BusyState { get; protected set; }

        protected void FirePageCountChanged()
        {
            PageCountChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Tells listeners that <paramref name="count"/> pages from <paramref name="first"/> are available.</summary>
        protected void OnPagesLoaded(int first, int count)
        {
            PagesLoaded?.Invoke(this, EventArgs.Empty);
        }

        protected void OnGenerateCompleted(Exception error, bool cancelled)
        {
            GenerateCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, cancelled, null));
        }
    }
}
