/*
 * Collection of parameter values; its Report comes from the owner. Its helpers reset or invalidate
 * every value's script evaluation.
 */
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
	public class ReportParameterValues : ReportNamedCollection<ReportParameterValue>
	{
		internal void ReleaseScriptValues()
		{
			foreach (var p in this)
				p.Value.ResetEvaluation();
		}

		internal void PrepareScriptValues()
		{
			foreach (var p in this)
				p.Value.InvalidateValue();
		}

		public new IReportParameterValuesOwner Owner
		{
			get => (IReportParameterValuesOwner)base.Owner;
			internal set => base.Owner = value;
		}
		/// <summary>
		/// Throws if Owner is unset.
		/// </summary>
		public override C1FlexReport Report => Owner.Report;
	}
}
