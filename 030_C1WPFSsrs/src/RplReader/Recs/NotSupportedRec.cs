/*
 * Stands for a record type that cannot be read, so reading one throws NotImplementedException.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class NotSupportedRec : RplRec
	{
		override protected void Read(RplReader rr)
		{
			throw new NotImplementedException();
		}
	}
}
