using System.Diagnostics.CodeAnalysis;
using System.Linq;
using C1.Data.ClientViews;
using C1.LiveLinq;

namespace C1.Data
{
    /// <summary>
    /// Represents a client-side view for data with progressively loaded items.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the items in this view.
    /// </typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Cmp for frozen API")]
    public class ProgressiveView<T> : ClientView<T>, IProgressiveView
    {
        /// <summary>
        /// The op passed in is the one that LoadSize later casts RootOp to.
        /// </summary>
        internal ProgressiveView(ProgressiveViewOp<T> rootOp) : base(rootOp)
        {
        }

        /// <summary>
        /// Gets or sets the size, in items, of the batch to download from the server.      
        /// </summary>
        public int LoadSize
        {
            get
            {
                // This cast depends on RootOp still being the ProgressiveViewOp given to the
                // constructor.
                return ((ProgressiveViewOp<T>)RootOp).LoadSize;
            }
            set
            {
                ((ProgressiveViewOp<T>)RootOp).LoadSize = value;           
            }
        }
    }
}
