internal partial class RangeLookupProvider
{
	private static RangeLookupProvider.RangeLookup theInstance;

	/// <summary>
	/// Creates the shared lookup on first read; the lock stops concurrent first reads from each
	/// creating their own.
	/// </summary>
	static public RangeLookupProvider.RangeLookup Instance
	{
		get
		{
			lock (locker)
			{
				if (theInstance == null)
				{
					theInstance = new DefaultRangeLookup();
				}
			}

			return theInstance;
		}
	}

	public RangeLookupProvider()
	{
	}

	static private object locker = new object();

	public class RangeLookup
	{
		/// <summary>
		/// For each 256-code block, the running code total before an entry and that entry's index,
		/// so a lookup starts near its block instead of at the first entry.
		/// </summary>
		protected ushort[,] BlockIndex;
		/// <summary>
		/// Entries are char pairs: the first holds the count of codes skipped in its high byte and
		/// the run length minus one in its low byte; the second holds the value of the run's first
		/// code, zero meaning none.
		/// </summary>
		protected string RangeData;

		internal RangeLookup(string aReorganized)
		{
			RangeData = aReorganized;

			BlockIndex = new ushort[256, 2];

			int sum = 0;
			int iSumOld = 65535;
			for (int i = 0; i < RangeData.Length; i += 2)
			{
				int iC0 = sum;
				int iCount = RangeData[i] >> 8;
				int iGap = RangeData[i] & 255;
				sum += iCount;

				int iSum = sum >> 8;
				// The first entry whose skip ends in a new block marks where scans for that block
				// begin.
				if (iSum != iSumOld >> 8)
				{
					BlockIndex[iSum, 0] = (ushort)iC0;
					BlockIndex[iSum, 1] = (ushort)i;
					iSumOld = sum;
				}

				// A run reaching into later blocks is where a lookup in those blocks starts.
				int iEnd = (sum + iGap) >> 8;
				for (int iBlock = iSum + 1; iBlock <= iEnd; iBlock++)
				{
					BlockIndex[iBlock, 0] = (ushort)iC0;
					BlockIndex[iBlock, 1] = (ushort)i;
					iSumOld = sum + iGap;
				}

				sum += iGap + 1;
			}
		}

		/// <summary>
		/// Example: an entry skipping 0x41 codes with gap 25 and value 1 maps 'A'..'Z' to 1..26, so
		/// 'C' gives 1 + 2 = 3; codes falling in a skip or past the data give 0.
		/// </summary>
		public int Lookup(ushort anUnicode)
		{
			int iRegister = 0;			// no character
			int iBlock = anUnicode >> 8;
			int iMin = BlockIndex[iBlock, 0];
			for (int iMax = BlockIndex[iBlock, 1]; iMax < RangeData.Length; iMax += 2)
			{
				int iCount = RangeData[iMax] >> 8;
				int iGap = RangeData[iMax] & 255;
				int iReg0 = RangeData[iMax + 1];
				iMin += iCount;
				// The code lies in the skipped stretch before this run, so it has no value.
				if (anUnicode < iMin)
					break;
				if (iReg0 != 0 && anUnicode >= iMin && anUnicode <= iMin + iGap)
				{
					iRegister = iReg0 + (anUnicode - iMin);
					break;
				}
				iMin += iGap + 1;
			}
			return iRegister;
		}
	}
}
