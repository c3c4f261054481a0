/*
 * Carries a float progress value to event handlers; only code in the same assembly can create it.
 */
using System;

namespace C1.WPF.Excel
{
	public class XLProgressEventArgs : EventArgs
	{
		#region Public Properties
		public float Percent { get; private set; }
		#endregion

		#region Internal Ctor
		internal XLProgressEventArgs(float percent)
		{
			Percent = percent;
		}
		#endregion
	}
}
