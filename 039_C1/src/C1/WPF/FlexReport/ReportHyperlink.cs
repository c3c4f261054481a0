/*
 * Holds a report hyperlink as a status text plus a replaceable link target, and turns it into a
 * C1Hyperlink for the rendered document. Both parts are created with this object as Owner, so
 * their changes come back through IChartBinding.OnObjectChanged and go on to this object's own
 * Owner through OnChange. CreateHyperlink picks the kind of document link from the run-time type
 * of the target: bookmark, URL or script. An empty URL target with no status text is the default
 * state that ShouldSerialize tests for and Reset restores, and a static props table writes and
 * reads the two parts by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.Security;

namespace C1.WPF.FlexReport
{
    public class ReportHyperlink : IChartBinding, IC1Serializable
    {
        /// <summary>
        /// Parent that receives OnChange notices and supplies ActiveReport; while it is null,
        /// changes go unreported and ActiveReport is null.
        /// </summary>
        private IChartBinding _owner;
        private ScriptStringValue _statusText;
        private ReportLinkTargetBase _linkTarget;

        public ReportHyperlink()
        {
            _statusText = new ScriptStringValue { Owner = this };
            _linkTarget = new ReportLinkTargetUrl { Owner = this };
        }
        internal bool ShouldSerialize()
        {
            return ShouldSerializeStatusText() || ShouldSerializeLinkTarget();
        }
        internal void Reset()
        {
            ResetStatusText();
            ResetLinkTarget();
        }
        private bool ShouldSerializeStatusText()
        {
            return _statusText.ShouldSerialize(null);
        }
        private void ResetStatusText()
        {
            _statusText.ResetAll();
        }
        private bool ShouldSerializeLinkTarget()
        {
            Type type = _linkTarget.GetType();
            // The default target is a ReportLinkTargetUrl, so any other target type is written
            // even when empty, while a URL target is written only when its own ShouldSerialize
            // says its Url holds something.
            return type != typeof(ReportLinkTargetUrl) || _linkTarget.ShouldSerialize();
        }
        private void ResetLinkTarget()
        {
            // Goes through the LinkTarget setter, so the fresh URL target's values are copied into
            // the current target or replace it with the owner kept, and a change is reported.
            LinkTarget = new ReportLinkTargetUrl { Owner = this };
        }
        private void OnChange()
        {
            if (Owner != null)
            {
                Owner.OnObjectChanged(this);
            }
        }
        /// <summary>
        /// Forwards save preparation to both parts; RefreshState and RefreshAll below both reset
        /// the status text evaluation and let the target decide how much more it clears.
        /// </summary>
        internal void PrepareForSave()
        {
            _statusText.InvalidateValue();
            _linkTarget.PrepareForSave();
        }
        internal void RefreshState()
        {
            _statusText.ResetEvaluation();
            _linkTarget.RefreshState();
        }
        internal void RefreshAll()
        {
            _statusText.ResetEvaluation();
            _linkTarget.RefreshAll();
        }
        /// <summary>
        /// Returns null when the target has nothing to navigate to, so callers must allow for a
        /// missing hyperlink.
        /// </summary>
        internal C1.WPF.Document.C1Hyperlink CreateHyperlink()
        {
            C1.WPF.Document.C1DocumentAction act;
            Dictionary<string, object> ps;

            ReportLinkTargetBookmark bmLink = _linkTarget as ReportLinkTargetBookmark;
            if (bmLink != null)
            {
                // A bookmark with no separate report and no parameter values becomes a plain link
                // to that bookmark; an empty bookmark gives null rather than a link with nowhere
                // to go.
                if (bmLink.Report == null && bmLink.ParameterValues.Count <= 0)
                {
                    string bookmark = bmLink.Bookmark.Value;
                    return string.IsNullOrEmpty(bookmark) ? null : new C1.WPF.Document.C1Hyperlink(new C1LinkTarget(null, bookmark), _statusText.Value);
                }
                else
                {
                    ps = null;
                    // Parameter values are keyed by name, and Dictionary.Add throws
                    // ArgumentException if two of them share a name.
                    if (bmLink.ParameterValues.Count > 0)
                    {
                        ps = new Dictionary<string, object>();
                        foreach (ReportParameterValue pv in bmLink.ParameterValues)
                        {
                            ps.Add(pv.Name, pv.Value.Value);
                        }
                    }
                    // When a separate report is set, its definition is saved to an in-memory
                    // stream and the bytes travel inside the RenderReportAction; with parameter
                    // values only, the byte array stays null.
                    byte[] frfcode = null;
                    if (bmLink.Report != null)
                    {
                        using (MemoryStream memstream = new MemoryStream())
                        {
                            bmLink.Report.Save(memstream, true, true, false, FontEmbedType.None);
                            memstream.Flush();
                            frfcode = memstream.ToArray();
                        }
                    }
                    return new C1.WPF.Document.C1Hyperlink(new C1LinkTarget(new RenderReportAction(frfcode, ps), bmLink.Bookmark.Value));
                }
            }
            ReportLinkTargetUrl urlLink = _linkTarget as ReportLinkTargetUrl;
            if (urlLink != null)
            {
                string target = urlLink.Url.Value;
                // An empty URL does not return here; it falls through to the script check, which
                // cannot match a URL target, so null is returned.
                if (!string.IsNullOrEmpty(target))
                    return new C1.WPF.Document.C1Hyperlink(new C1LinkTargetFile(target), _statusText.Value);
            }
            ReportLinkTargetScript scriptLink = _linkTarget as ReportLinkTargetScript;
            if (scriptLink != null && !string.IsNullOrEmpty(scriptLink.OnNavigate))
            {
                act = new ExecuteScriptAction(scriptLink.OnNavigate);
                return new C1.WPF.Document.C1Hyperlink(new C1LinkTarget(act, null));
            }
            return null;
        }
        internal IChartBinding Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                _owner = value;
            }
        }

        public override string ToString()
        {
            return _linkTarget.ToString();
        }
        public void AssignFrom(ReportHyperlink source)
        {
            // Copies values only and raises no OnChange, unlike the property setters.
            _statusText.AssignFrom(source._statusText);
            ReportLinkTargetBase.AssignOrReplace(ref _linkTarget, source._linkTarget);
        }

        public ScriptStringValue StatusText
        {
            get { return _statusText; }
            set
            {
                // The passed object is not stored; its contents are copied into the existing
                // status text, and a change is reported only when TryAssignFrom returns true.
                if (_statusText.TryAssignFrom(value))
                    OnChange();
            }
        }
        public ReportLinkTargetBase LinkTarget
        {
            get { return _linkTarget; }
            set
            {
                if (value == null)
                    throw new ArgumentException();
                // Assigning the current instance again does nothing; any other instance, even one
                // with equal values, is copied in by AssignOrReplace and raises OnChange, so the
                // caller's object is never held.
                if (_linkTarget == value)
                    return;
                ReportLinkTargetBase.AssignOrReplace(ref _linkTarget, value);
                OnChange();
            }
        }

        #region IChartBinding members.
        ReportScriptContext IChartBinding.ActiveReport
        {
            get
            {
                if (_owner != null)
                    return _owner.ActiveReport;
                return null;
            }
        }
        void IChartBinding.OnObjectChanged(object obj)
        {
            OnChange();
        }
        #endregion

        #region IC1Serializable members.
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            _propsTable.Serialize(writer, this);
        }
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            _propsTable.Deserialize(reader, this);
        }
        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
        #endregion

        /// <summary>
        /// One table shared by all instances; it holds only the property delegates, and each call
        /// is given the instance to work on.
        /// </summary>
        private static readonly ReportHyperlinkPropsTable _propsTable = new ReportHyperlinkPropsTable();
        private class ReportHyperlinkPropsTable : C1PropsTable<ReportHyperlink>
        {
            const string _PropName_StatusText = "StatusText";
            const string _PropName_LinkTarget = "LinkTarget";

            public ReportHyperlinkPropsTable()
            {
                RegisterProp(_PropName_StatusText,
                    delegate(C1WriterBase writer, ReportHyperlink owner)
                    {
                        if (owner.ShouldSerializeStatusText())
                            writer.WriteObject(_PropName_StatusText, owner._statusText, false, false);
                    },
                    delegate(C1ReaderBase reader, ReportHyperlink owner)
                    {
                        // Status text is read into the existing object, so its Owner link is kept.
                        reader.ReadObject(owner._statusText, null);
                    }
                );
                RegisterProp(_PropName_LinkTarget,
                    delegate(C1WriterBase writer, ReportHyperlink owner)
                    {
                        if (owner.ShouldSerializeLinkTarget())
                            writer.WriteObject(_PropName_LinkTarget, owner._linkTarget, false, true);
                    },
                    delegate(C1ReaderBase reader, ReportHyperlink owner)
                    {
                        // The target is read as a new object whose type comes from the stream, so
                        // a saved bookmark or script target comes back as that type; its Owner is
                        // set here because it was not built through AssignOrReplace.
                        owner._linkTarget = (ReportLinkTargetBase)reader.ReadObject(null, null);
                        if (owner._linkTarget != null)
                            owner._linkTarget.Owner = owner;
                    }
                );
            }
        }
    }
}
