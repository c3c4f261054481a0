using System;
using System.Windows.Media;
using System.ComponentModel;

namespace C1.WPF.MediaPlayer
{
    /// <summary>
    /// Describes a chapter of a video.
    /// </summary>
    public class C1MediaChapter : INotifyPropertyChanged
    {
        #region Fields

        object _commandTarget;
        TimeSpan _position;
        ImageSource _thumbNailSource;
        string _title;

        #endregion

        #region object model

        /// <summary>
        /// Gets or sets the property that holds command target object.
        /// </summary>
        [CLSCompliant(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public object _InternalCommandTarget
        {
            get { return _commandTarget; }
            // Only this assembly assigns it. C1MediaItem sets it whenever its Chapters collection
            // changes.
            internal set { _commandTarget = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="TimeSpan"/> that represents the position, value by which the <see cref="IC1MediaPlaybackSink.Position"/> is set, if the chapter is clicked.
        /// </summary>
        public TimeSpan Position
        {
            get { return _position; }
            set
            {
                // Stored without validation, so negative values or positions past the item's
                // duration are kept as given.
                _position = value;
                // The name passed must match the property name exactly, or bound targets will not
                // update.
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ImageSource"/> that represents the source that shows up in the chapter tooltip.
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

        /// <summary>
        /// Gets or sets the string that represents the title of the chapter that shows up in the chapter tooltip.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        #endregion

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
            // With no subscribers the event is null, and raising is skipped. Every setter calls
            // this even when the value is unchanged.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        #endregion
    }
}
