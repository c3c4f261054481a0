using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Base of the report fields: a box in a section that computes its value, measures itself, and lays out
    /// its content on the pages.
    /// </summary>
    public abstract partial class FieldBase : VisualReportObject
    {
        #region ** value and runtime state

        /// <summary>Gets the running-sum value carried between records.</summary>
        internal virtual object GetRunningValue()
        {
            return null;
        }

        /// <summary>Sets the running-sum value carried between records.</summary>
        internal virtual void SetRunningValue(object value)
        {
        }

        /// <summary>Recomputes the field's value for the current record.</summary>
        internal virtual void RefreshValue()
        {
        }

        /// <summary>Restarts a running sum at a group break.</summary>
        internal virtual void ResetGroupSum()
        {
        }

        /// <summary>Prepares the field for a new rendering.</summary>
        internal virtual void ResetRuntimeState()
        {
        }

        /// <summary>Drops what the field holds for a rendering once it is finished.</summary>
        internal virtual void ReleaseResources()
        {
        }

        /// <summary>Drops the cached render state, so the next rendering builds it again.</summary>
        internal virtual void ClearRenderState()
        {
        }

        /// <summary>Called when a property that changes the field's layout changes.</summary>
        internal virtual void InvalidateLayout()
        {
        }

        #endregion

        #region ** layout

        /// <summary>Creates the render element of the field in a subsection fragment.</summary>
        internal abstract FieldElement CreateRenderObject(SubSectionFragment parent);

        /// <summary>Refreshes a render element made by <see cref="CreateRenderObject"/>.</summary>
        internal abstract void UpdateRenderObject(FieldElement element);

        /// <summary>Gets the height the content needs at a width.</summary>
        internal abstract double MeasureHeight(double width);

        /// <summary>Gets the width the content needs at a height.</summary>
        internal abstract double MeasureWidth(double height);

        /// <summary>Gets the size the content needs.</summary>
        internal abstract void MeasureContent(out double requiredWidth, out double requiredHeight);

        /// <summary>Gets how the field grows and shrinks horizontally.</summary>
        internal virtual AutoSizeBehavior GetHorizontalAutoSize()
        {
            return AutoWidth;
        }

        /// <summary>Gets how the field grows and shrinks vertically.</summary>
        internal virtual AutoSizeBehavior GetVerticalAutoSize()
        {
            return AutoHeight;
        }

        /// <summary>Gets how the field's element splits across columns.</summary>
        internal virtual SplitBehavior GetHorizontalSplit()
        {
            return SplitHorzBehavior;
        }

        /// <summary>Gets how the field's element splits across pages.</summary>
        internal virtual SplitBehavior GetVerticalSplit()
        {
            return SplitVertBehavior;
        }

        #endregion

        #region ** serialization

        /// <summary>Called before the field is written.</summary>
        internal virtual void OnBeforeSerialize()
        {
        }

        /// <summary>Called after the field is written.</summary>
        internal virtual void OnAfterSerialize()
        {
        }

        internal override void Serialize(C1WriterBase wr)
        {
            OnBeforeSerialize();
            try
            {
                base.Serialize(wr);
            }
            finally
            {
                OnAfterSerialize();
            }
        }

        /// <summary>Reads the field from a legacy report definition.</summary>
        internal virtual void ReadLegacyXml(XmlNodeWrapperBase node)
        {
        }

        #endregion
    }
}
