using System;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Markup;

namespace C1.WPF.MediaPlayer
{
    /// <summary>
    /// Describes a video item to be played.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Chapters")]
    public class C1MediaItem : INotifyPropertyChanged
    {
		object _commandTarget;
        string _title;
        Uri _mediaSource;
        TimeSpan _naturalDuration;
        ImageSource _thumbNailSource;

        /// <summary>
        /// Gets or sets the property that holds command target object.
        /// </summary>
        [CLSCompliant(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public object _InternalCommandTarget
        {
            get { return _commandTarget; }
            // Only this assembly can assign it, and the value is copied to chapters only when the
            // Chapters collection changes.
            internal set { _commandTarget = value; }
        }

        /// <summary>
        /// Creates new instance of MediaItem
        /// </summary>
        public C1MediaItem()
        {
            // Every add, remove, move, replace or reset copies this item's current command target
            // onto all chapters, so a chapter inserted later shares the same target. Changing the
            // target afterwards does not reach existing chapters until the collection changes
            // again.
            Chapters.CollectionChanged += ((sender, e) =>
                {
                    // Chapters is filled by its property initializer before this constructor body
                    // runs, so the collection already exists when the handler is attached.
                    foreach (C1MediaChapter chapter in Chapters)
                        chapter._InternalCommandTarget = this._InternalCommandTarget;
                });
        }

        /// <summary>
        /// Gets the collection of <see cref="C1MediaChapter"/> that describes chapters of this media item.
        /// </summary>

        public ObservableCollection<C1MediaChapter> Chapters { get; } = new ObservableCollection<C1MediaChapter>();

        /// <summary>
        /// Gets or sets the string that represents the title of the media item that shows up in the MediaItem list.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                // Every setter raises PropertyChanged on each assignment, even when the new value
                // equals the old one, so bindings refresh each time.
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the url for the video.
        /// </summary>
        public Uri MediaSource
        {
            get { return _mediaSource; }
            set
            {
                _mediaSource = value;
                OnPropertyChanged("MediaSource");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan"/> that represents the total duration.
        /// </summary>
        public TimeSpan NaturalDuration
        {
            get { return _naturalDuration; }
            set
            {
                // Any TimeSpan is stored as given, including zero or negative, and nothing checks
                // it against chapter positions.
                _naturalDuration = value;
                OnPropertyChanged("NaturalDuration");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ImageSource"/> that represents the source for the thumb shown up in MediaItem list.
        /// </summary>
        public ImageSource ThumbnailSource
        {
            get { return _thumbNailSource; }
            set
            {
                _thumbNailSource = value;
                OnPropertyChanged("ThumbnailSource");
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="prop">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string prop)
        {
            // With no subscribers the event is null, and raising is skipped.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
    }
}
