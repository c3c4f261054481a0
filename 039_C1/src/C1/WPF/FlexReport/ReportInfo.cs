using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport.Legacy;
using Utils = C1.WPF.FlexReport.Legacy.Utils;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Information about the report output document.
    /// </summary>
    public class ReportInfo : IC1Serializable, INotifyPropertyChanged
    {
        /// <summary>
        /// One static table is shared by every instance and built once, mapping each key to a write
        /// delegate and a read delegate.
        /// </summary>
        static readonly ReportInfoPropsTable propsTable = new ReportInfoPropsTable();

        class ReportInfoPropsTable : C1PropsTable<ReportInfo>
        {
            internal const string AuthorKey = "Author";
            internal const string TitleKey = "Title";
            internal const string SubjectKey = "Subject";
            internal const string KeywordsKey = "Keywords";
            internal const string CreatorKey = "Creator";

            public ReportInfoPropsTable()
            {
                // Each write delegate skips null or empty values, so an instance with all fields
                // empty writes no properties at all. Each read delegate assigns the field
                // directly, bypassing the setter and its notification.
                RegisterProp(AuthorKey, ((w, c) => w.WriteIfNotNullOrEmpty(AuthorKey, c.author)), (r, c) => c.author = r.ReadString());
                RegisterProp(TitleKey, ((w, c) => w.WriteIfNotNullOrEmpty(TitleKey, c.title)), (r, c) => c.title = r.ReadString());
                RegisterProp(SubjectKey, ((w, c) => w.WriteIfNotNullOrEmpty(SubjectKey, c.subject)), (r, c) => c.subject = r.ReadString());
                RegisterProp(KeywordsKey, ((w, c) => w.WriteIfNotNullOrEmpty(KeywordsKey, c.keywords)), (r, c) => c.keywords = r.ReadString());
                RegisterProp(CreatorKey, ((w, c) => w.WriteIfNotNullOrEmpty(CreatorKey, c.creator)), (r, c) => c.creator = r.ReadString());
            }
        }
        #region IC1Serializable interface
        void IC1Serializable.Serialize(C1WriterBase wr) => propsTable.Serialize(wr, this);
        void IC1Serializable.Deserialize(C1ReaderBase rd) => propsTable.Deserialize(rd, this);
        void IC1Serializable.ReadProp(C1ReaderBase rd) { }
        #endregion
        #region Internal methods

        /// <summary>
        /// Reads the legacy XML form; a value missing from the node falls back to string.Empty.
        /// Fields are assigned directly, so no PropertyChanged is raised.
        /// </summary>
        internal void ReadFromNode(XmlNodeWrapperBase r)
        {
            author = Utils.ReadString(r, "Author", string.Empty);
            title = Utils.ReadString(r, "Title", string.Empty);
            subject = Utils.ReadString(r, "Subject", string.Empty);
            keywords = Utils.ReadString(r, "Keywords", string.Empty);
            creator = Utils.ReadString(r, "Creator", string.Empty);
        }

        /// <summary>
        /// True as soon as any one field is non-empty; for example, keywords "sales" with every
        /// other field empty gives true, and a freshly constructed instance gives false.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return !string.IsNullOrEmpty(author) || !string.IsNullOrEmpty(title) || !string.IsNullOrEmpty(subject) ||
                   !string.IsNullOrEmpty(keywords) || !string.IsNullOrEmpty(creator);
        }

        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// Backing delegate for the event, updated without a lock by the add and remove accessors
        /// below.
        /// </summary>
        PropertyChangedEventHandler propertyChanged;
      
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: take a snapshot a and build the combined delegate b.
                // CompareExchange stores b only if the field still equals a; if another thread
                // changed it in between, the loop retries with the fresh value.
                PropertyChangedEventHandler a, b;
                do
                {
                    a = propertyChanged;
                    b = (PropertyChangedEventHandler)Delegate.Combine(a, value);
                } while (Interlocked.CompareExchange(ref propertyChanged, b, a) != a);
            }
            remove
            {
                PropertyChangedEventHandler a, b;
                do
                {
                    a = propertyChanged;
                    // Delegate.Remove returns null once the last handler is gone, so the field
                    // returns to null and OnPropertyChanged raises nothing.
                    b = (PropertyChangedEventHandler)Delegate.Remove(a, value);
                } while (Interlocked.CompareExchange(ref propertyChanged, b, a) != a);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, no event args are allocated and nothing is raised.
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportInfo"/> class.
        /// </summary>
        public ReportInfo()
        {
        }

        /// <summary>
        /// Author, title, subject and creator are copied as plain strings. Keywords are handed over
        /// as text through SetKeywordsAsText, so DocumentInfo decides how to store them.
        /// </summary>
        internal DocumentInfo ToDocumentInfo()
        {
            DocumentInfo dst = new DocumentInfo()
            {
                Author = this.Author,
                Title = this.Title,
                Subject = this.Subject,
                Creator = this.Creator
            };
            dst.SetKeywordsAsText(this.Keywords);
            return dst;
        }

        /// <summary>
        /// Copies the specified <see cref="ReportInfo" /> settings into the current object.
        /// </summary>
        /// <param name="source">The object to be copied.</param>
        public void AssignFrom(ReportInfo source)
        {
            // Copies the five string references field by field without raising PropertyChanged, so
            // bound listeners are not told about the change. A null source throws
            // NullReferenceException on the first field read.
            this.author = source.author;
            this.title = source.title;
            this.subject = source.subject;
            this.keywords = source.keywords;
            this.creator = source.creator;
        }

        /// <summary>
        /// Clears all report info fields and sets them to empty strings.
        /// </summary>
        public void Clear()
        {
            // Resets every field to empty, not null, keeping the same starting state as a new
            // instance; like AssignFrom, it raises no notification.
            this.author = string.Empty;
            this.title = string.Empty;
            this.subject = string.Empty;
            this.keywords = string.Empty;
            this.creator = string.Empty;
        }

        /// <summary>
        /// Clones the report info object into a new object.
        /// </summary>
        /// <returns>A new object containing copies of all fields of the current instance.</returns>
        public ReportInfo Clone() => (ReportInfo)MemberwiseClone();

        /// <summary>
        /// Gets the report title or otherwise <see cref="F:C1.WPF.FlexReport.Strings.None" />.
        /// </summary>
        /// <returns>The report title.</returns>
        public override string ToString() => string.IsNullOrEmpty(title) ? Strings.GetNoneInBrackets() : title;

        #endregion
        #region Public properties

        /// <summary>
        /// Gets or sets author of document.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Author
        {
            get => this.author;
            set
            {
                // The static string.Equals compares ordinally and treats null and "" as different.
                // Setting null over "" therefore raises Author, while assigning the same text
                // again does nothing.
                if (!string.Equals(author, value))
                {
                    author = value;
                    OnPropertyChanged("Author");
                }
            }
        }

        /// <summary>
        /// Gets or sets title of document.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Title
        {
            get => this.title;
            set
            {
                // Same change check as Author: an event is raised only when the new title differs
                // ordinally from the stored one.
                if (!string.Equals(title, value))
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets or sets subject of document.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Subject
        {
            get => this.subject;
            set
            {
                if (!string.Equals(subject, value))
                {
                    subject = value;
                    OnPropertyChanged("Subject");
                }
            }
        }

        /// <summary>
        /// Gets or sets keywords of document.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Keywords
        {
            get => this.keywords;
            set
            {
                if (!string.Equals(keywords, value))
                {
                    keywords = value;
                    OnPropertyChanged("Keywords");
                }
            }
        }

        /// <summary>
        /// Gets or sets application that created the document.
        /// </summary>
        [DefaultValue("")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string Creator
        {
            get => this.creator;
            set
            {
                if (!string.Equals(creator, value))
                {
                    creator = value;
                    OnPropertyChanged("Creator");
                }
            }
        }

        #endregion

        /// <summary>
        /// All fields start as empty strings rather than null. As a result, ShouldSerialize is
        /// false for a new instance and ToString falls back to the bracketed none text.
        /// </summary>
        string author = string.Empty;

        string title = string.Empty;

        string subject = string.Empty;

        string keywords = string.Empty;

        string creator = string.Empty;
    }
}
