/*
 * Defines the kinds of target a report hyperlink can point to: a bookmark, optionally in a
 * separate report and with parameter values; a URL; or a navigation script. The abstract base
 * keeps the Owner link, passes change notices from child values up the owner chain, and replaces a
 * target with one of another type through AssignOrReplace while keeping that owner. Each concrete
 * type supplies CreateSame and AssignFrom for copying and a static props table that names its
 * properties for serialization. The save and refresh hooks, called from the owning hyperlink,
 * reset the evaluation state of the script string values each target holds.
 */
using System;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using System.ComponentModel;

namespace C1.WPF.FlexReport
{
    public abstract class ReportLinkTargetBase : ICloneableObject, IChartBinding, IC1Serializable
    {
        /// <summary>
        /// Parent that NotifyChanged reports to and that supplies ActiveReport; set by the creator
        /// or carried over by AssignOrReplace.
        /// </summary>
        private IChartBinding _owner;

        protected ReportLinkTargetBase()
        {
        }

        /// <summary>
        /// Each subclass says whether it holds anything beyond its empty state; ReportHyperlink
        /// uses this to decide whether a URL target needs to be written.
        /// </summary>
        internal abstract bool ShouldSerialize();
        internal virtual void Serialize(C1WriterBase writer)
        {
            // Inherited class must implement PropsTable.
            GetPropsTable().Serialize(writer, this);
        }
        internal virtual void Deserialize(C1ReaderBase reader)
        {
            // Inherited class must implement PropsTable.
            GetPropsTable().Deserialize(reader, this);
        }

        /// <summary>
        /// Subclasses return one static table each, so this allocates nothing per call.
        /// </summary>
        internal abstract IC1PropsTable GetPropsTable();

        internal void NotifyChanged()
        {
            if (_owner != null)
            {
                _owner.OnObjectChanged(this);
            }
        }
        /// <summary>
        /// Updates the caller's variable in place. For example, if left is a ReportLinkTargetUrl
        /// owned by a hyperlink and right is a ReportLinkTargetScript, left becomes a new
        /// ReportLinkTargetScript owned by that hyperlink and then gets right's script copied in;
        /// with equal types the existing object is kept and only its values change, so right itself
        /// is never stored.
        /// </summary>
        internal static void AssignOrReplace(ref ReportLinkTargetBase left, ReportLinkTargetBase right)
        {
            // require same type.
            if (left.GetType() != right.GetType())
            {
                // keep Owner
                IChartBinding owner = left._owner;

                // left became {Type of right}.
                left = right.CreateSame();
                left._owner = owner;
            }

            left.AssignFrom(right);
        }
        internal abstract void PrepareForSave();
        internal abstract void RefreshState();
        internal abstract void RefreshAll();
        internal abstract ReportLinkTargetBase CreateSame();

        internal IChartBinding Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
        /// <override>see ICloneableObject.AssignFrom</override>
        public virtual void AssignFrom(ReportLinkTargetBase source)
        {
        }
        /// <summary>see ICloneableObject.CreateSame</summary>
        object ICloneableObject.CreateSame()
        {
            return CreateSame();
        }
        /// <summary>see ICloneableObject.AssignFrom</summary>
        void ICloneableObject.AssignFrom(object source)
        {
            // The cast throws InvalidCastException when source is not a link target at all, and
            // the subclass overrides leave this target unchanged when source is a different
            // subclass.
            this.AssignFrom((ReportLinkTargetBase)source);
        }

        #region IChartBinding members.
        ReportScriptContext IChartBinding.ActiveReport
        {
            get
            {
                // Walks up the owner chain, so a target attached to a hyperlink sees the active
                // report of whatever owns that hyperlink; a detached target gets null.
                if (_owner != null)
                    return _owner.ActiveReport;
                return null;
            }
        }
        void IChartBinding.OnObjectChanged(object obj)
        {
            // Child values such as the ScriptStringValue fields report here because they were
            // created with this target as Owner.
            NotifyChanged();
        }
        #endregion

        #region IC1Serializable members.
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            GetPropsTable().Serialize(writer, this);
        }
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            GetPropsTable().Deserialize(reader, this);
        }
        void IC1Serializable.ReadProp(C1ReaderBase reader)
        { 
        }
        #endregion

        /// <summary>
        /// Adds nothing to C1PropsTable; it only restricts T to link targets so the three concrete
        /// tables share one base.
        /// </summary>
        internal class ReportLinkTargetPropsTable<T> : C1PropsTable<T>
            where T : ReportLinkTargetBase
        {
            public ReportLinkTargetPropsTable()
            {
            }
        }
    }

    /// <summary>
    /// Points at a bookmark, optionally inside a separate report definition and with parameter
    /// values for rendering it.
    /// </summary>
    public class ReportLinkTargetBookmark : ReportLinkTargetBase, IReportParameterValuesOwner
    {
        private ScriptStringValue _bookmark;
        /// <summary>
        /// When this is null and there are no parameter values, ReportHyperlink builds a plain
        /// bookmark link instead of a RenderReportAction.
        /// </summary>
        private C1FlexReport _reportDefinition;
        private ReportParameterValues _parameterValues;

        public ReportLinkTargetBookmark()
        {
            _bookmark = new ScriptStringValue { Owner = this };
            this._parameterValues = new ReportParameterValues() { Owner = this };
        }

        internal override bool ShouldSerialize()
        {
            // A set Report counts as content even when the bookmark and the parameter values are
            // empty.
            return ShouldSerializeBookmark() || Report != null || ShouldSerializeParameterValues();
        }
        private bool ShouldSerializeBookmark()
        {
            return _bookmark.ShouldSerialize(null);
        }
        private void ResetBookmark()
        {
            _bookmark.ResetAll();
        }
        private bool ShouldSerializeParameterValues()
        {
            return this._parameterValues.Count > 0;
        }
        private void ResetParameterValues()
        {
            this._parameterValues.Clear();
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }
        internal override void PrepareForSave()
        {
            _bookmark.InvalidateValue();
            this._parameterValues.PrepareScriptValues();
        }
        internal override void RefreshState()
        {
            _bookmark.ResetEvaluation();
        }
        /// <summary>
        /// RefreshState only re-evaluates the bookmark, while RefreshAll also releases the script
        /// values of every parameter, the counterpart of PrepareScriptValues in PrepareForSave.
        /// </summary>
        internal override void RefreshAll()
        {
            _bookmark.ResetEvaluation();
            this._parameterValues.ReleaseScriptValues();
        }
        internal override ReportLinkTargetBase CreateSame()
        {
            return new ReportLinkTargetBookmark();
        }

        public override string ToString()
        {
            // For example, a report named R with bookmark B gives "R\B", only B gives "B", only R
            // gives "R", and neither gives the bracketed none text.
            string result = string.Empty;
            if (this._reportDefinition != null)
                result += this._reportDefinition.ReportName;
            if (ShouldSerializeBookmark())
            {
                if (string.IsNullOrEmpty(result))
                    result = this._bookmark.ToString();
                else
                    result += "\\" + this._bookmark.ToString();
            }
            return string.IsNullOrEmpty(result) ? Strings.GetNoneInBrackets() : result;
        }
        public override void AssignFrom(ReportLinkTargetBase source)
        {
            // The base does nothing, and a source of another subclass leaves this target
            // unchanged.
            base.AssignFrom(source);
            ReportLinkTargetBookmark another = source as ReportLinkTargetBookmark;
            if (another == null)
                return;
            _bookmark.AssignFrom(another._bookmark);
            this._parameterValues.AssignFrom(another._parameterValues);
            // The report is taken as it is, with no CreateSame or AssignFrom step as used for the
            // bookmark and parameter values, and no change is raised.
            this._reportDefinition = another._reportDefinition;
        }

        [DefaultValue(null)]
        public C1FlexReport Report
        {
            get { return this._reportDefinition; }
            set
            {
                // Notifies only when a different report reference is set.
                if (this._reportDefinition != value)
                {
                    this._reportDefinition = value;
                    NotifyChanged();
                }
            }
        }
        public ScriptStringValue Bookmark
        {
            get { return _bookmark; }
            set
            {
                // Copies into the existing bookmark value, so its Owner link stays on this target.
                if (_bookmark.TryAssignFrom(value))
                    NotifyChanged();
            }
        }
        /// <summary>
        /// There is no setter; callers change the existing collection, whose Owner is this target.
        /// </summary>
        public ReportParameterValues ParameterValues
        {
            get { return this._parameterValues; }
        }

        C1FlexReport IReportParameterValuesOwner.Report
        {
            get
            {
                // Unlike the public Report, this gives the report currently active up the owner
                // chain, which the parameter values use; it is null when the target is detached.
                if (Owner != null && Owner.ActiveReport != null)
                    return Owner.ActiveReport.Report;
                else
                    return null;
            }
        }

        static readonly ReportLinkTargetBookmarkPropsTable _propsTable = new ReportLinkTargetBookmarkPropsTable();
        internal class ReportLinkTargetBookmarkPropsTable : ReportLinkTargetPropsTable<ReportLinkTargetBookmark>
        {
            const string _PropName_Bookmark = "Bookmark";
            const string _PropName_Report = "Report";
            const string _PropName_ParameterValues = "ParameterValues";

            public ReportLinkTargetBookmarkPropsTable()
            {
                RegisterProp(_PropName_Bookmark,
                    delegate(C1WriterBase writer, ReportLinkTargetBookmark owner)
                    {
                        if (owner.ShouldSerializeBookmark())
                            writer.WriteObject(_PropName_Bookmark, owner._bookmark, false, false);
                    },
                    delegate(C1ReaderBase reader, ReportLinkTargetBookmark owner)
                    {
                        reader.ReadObject(owner._bookmark);
                    }
                );
                RegisterProp(_PropName_Report,
                    delegate(C1WriterBase writer, ReportLinkTargetBookmark owner)
                    {
                        // Written on every save with no ShouldSerialize check; WriteReport
                        // receives the field even when it is null.
                        FontSerializer2.WriteReport(writer, _PropName_Report, owner._reportDefinition);
                    },
                    delegate(C1ReaderBase reader, ReportLinkTargetBookmark owner)
                    {
                        // Read straight into the field, bypassing the Report setter, so no change
                        // notice fires while loading; the other readers also fill fields directly.
                        owner._reportDefinition = FontSerializer2.ReadReport(reader);
                    }
                );
                RegisterProp(_PropName_ParameterValues,
                    delegate(C1WriterBase writer, ReportLinkTargetBookmark owner)
                    {
                        if (owner.ShouldSerializeParameterValues())
                            writer.WriteCollection(_PropName_ParameterValues, owner._parameterValues, false, false, false, true);
                    },
                    delegate(C1ReaderBase reader, ReportLinkTargetBookmark owner)
                    {
                        // Reads into the existing collection, so its Owner stays this target.
                        reader.ReadCollection(owner._parameterValues);
                    }
                );
            }
        }
    }
    public class ReportLinkTargetUrl : ReportLinkTargetBase
    {
        private ScriptStringValue _url;

        public ReportLinkTargetUrl()
        {
            this._url = new ScriptStringValue { Owner = this };
        }
        public ReportLinkTargetUrl(string target)
            : this()
        {
            _url = target;
        }

        /// <summary>
        /// A URL target is worth saving only when its Url holds something; ReportHyperlink treats
        /// an unsaved URL target as its default.
        /// </summary>
        internal override bool ShouldSerialize()
        {
            return ShouldSerializeUrl();
        }
        private bool ShouldSerializeUrl()
        {
            return _url.ShouldSerialize(null);
        }
        private void ResetUrl()
        {
            _url.ResetAll();
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }
        internal override void PrepareForSave()
        {
            _url.InvalidateValue();
        }
        internal override void RefreshState()
        {
            _url.ResetEvaluation();
        }
        internal override void RefreshAll()
        {
            _url.ResetEvaluation();
        }
        internal override ReportLinkTargetBase CreateSame()
        {
            return new ReportLinkTargetUrl();
        }

        public override string ToString()
        {
            // The format string receives the URL text, or the bracketed none text when the Url is
            // empty.
            return string.Format(Strings.ReportLinkTagetUrlToStringFmt, ShouldSerialize() ? this._url.ToString() : Strings.GetNoneInBrackets());
        }
        public override void AssignFrom(ReportLinkTargetBase source)
        {
            base.AssignFrom(source);
            ReportLinkTargetUrl another = source as ReportLinkTargetUrl;
            if (another == null)
                return;
            _url.AssignFrom(another._url);
        }

        public ScriptStringValue Url
        {
            get { return _url; }
            set
            {
                // Copies into the existing value so its Owner stays this target, and reports a
                // change only when TryAssignFrom returns true.
                if (_url.TryAssignFrom(value))
                    NotifyChanged();
            }
        }

        static readonly ReportLinkTargetUrlPropsTable _propsTable = new ReportLinkTargetUrlPropsTable();
        internal class ReportLinkTargetUrlPropsTable : ReportLinkTargetPropsTable<ReportLinkTargetUrl>
        {
            const string _PropName_Url = "Url";

            public ReportLinkTargetUrlPropsTable()
            {
                RegisterProp(_PropName_Url,
                    delegate(C1WriterBase writer, ReportLinkTargetUrl owner)
                    {
                        if (owner.ShouldSerializeUrl())
                            writer.WriteObject(_PropName_Url, owner._url, false, false);
                    },
                    delegate(C1ReaderBase reader, ReportLinkTargetUrl owner)
                    {
                        reader.ReadObject (owner._url);
                    }
                );
            }
        }
    }
    public class ReportLinkTargetScript : ReportLinkTargetBase
    {
        /// <summary>
        /// Plain text rather than a ScriptStringValue, so there is no evaluation state and the save
        /// and refresh hooks below do nothing.
        /// </summary>
        private string _script;

        public ReportLinkTargetScript()
        {
        }

        internal override bool ShouldSerialize()
        {
            return ShouldSerializeScript();
        }
        private bool ShouldSerializeScript()
        {
            // Null and empty both count as no script.
            return !string.IsNullOrEmpty(this._script);
        }
        private void ResetScript()
        {
            this._script = null;
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }
        internal override void PrepareForSave()
        {
        }
        internal override void RefreshState()
        {
        }
        internal override void RefreshAll()
        {
        }
        internal override ReportLinkTargetBase CreateSame()
        {
            return new ReportLinkTargetScript();
        }

        public override string ToString()
        {
            // Constant label; the script text itself is not included.
            return "Script";
        }
        public override void AssignFrom(ReportLinkTargetBase source)
        {
            base.AssignFrom(source);
            ReportLinkTargetScript another = source as ReportLinkTargetScript;
            if (another == null)
                return;
            this._script = another._script;
        }

        public string OnNavigate
        {
            get { return _script; }
            set
            {
                // String inequality compares the text, so assigning the same script again raises
                // no change.
                if (this._script != value)
                {
                    this._script = value;
                    this.NotifyChanged();
                }
            }
        }

        static readonly ReportLinkTargetScriptPropsTable _propsTable = new ReportLinkTargetScriptPropsTable();
        internal class ReportLinkTargetScriptPropsTable : ReportLinkTargetPropsTable<ReportLinkTargetScript>
        {
            const string _PropName_OnNavigate = "OnNavigate";

            public ReportLinkTargetScriptPropsTable()
            {
                RegisterProp(_PropName_OnNavigate,
                    delegate(C1WriterBase writer, ReportLinkTargetScript owner)
                    {
                        // Written only when the script has text, matching ShouldSerializeScript.
                        writer.WriteIfNotNullOrEmpty(_PropName_OnNavigate, owner._script);
                    },
                    delegate(C1ReaderBase reader, ReportLinkTargetScript owner)
                    {
                        // Read into the field directly, with no NotifyChanged.
                        owner._script = reader.ReadString();
                    }
                );
            }
        }
    }
}
