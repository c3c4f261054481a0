/*
 * Holds a set of integers as an array of inclusive ranges, where int.MinValue as a start or
 * int.MaxValue as an end marks an open side, plus a flag that makes enumeration run from high to
 * low. Sets come from a pair of bounds, a list of single values, or comma-separated text such as
 * "1-3,7,10-" read by TryParseEntries. A null range array means no restriction: Contains and
 * CoversRange answer true, CountIn gives the window size and enumeration walks the whole window.
 * RangeEnumerator yields members clipped to an origin-limit window, range by range along the
 * array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GrapeCity.Documents.Common.Localization;

internal class IntRangeSet : IEnumerable<int>
{
	/// <summary>
	/// One inclusive run of integers; both Start and End are members, and the extreme int values
	/// stand for an open side.
	/// </summary>
	internal struct IntRange
	{
		public int Start;

		public int End;

		public IntRange(int aOrigin, int aLimit)
		{
			Start = aOrigin;
			End = aLimit;
		}

		/// <summary>
		/// Prints "a-b", a single number when both ends match, "a-" or "-b" for one open side, and
		/// ".." when both are open.
		/// </summary>
		public override string ToString()
		{
			if (Start != int.MinValue && End != int.MaxValue)
			{
				if (Start != End)
				{
					return string.Format("{0}-{1}", Start, End);
				}
				return Start.ToString();
			}
			if (Start != int.MinValue)
			{
				return Start.ToString() + "-";
			}
			if (End != int.MaxValue)
			{
				return "-" + End.ToString();
			}
			return "..";
		}

		/// <summary>
		/// True when each finite bound lies inside aOrigin..aLimit, with an open bound counting as
		/// inside: against 1..10, 3-7 and 5- give true, 0-7 gives false.
		/// </summary>
		public bool Covers(int aOrigin, int aLimit)
		{
			if (Start == int.MinValue || Start >= aOrigin)
			{
				if (End != int.MaxValue)
				{
					return !(End > aLimit);
				}
				return true;
			}
			return false;
		}

		public bool Contains(int aValue)
		{
			if (aValue >= Start)
			{
				return !(aValue > End);
			}
			return false;
		}

		/// <summary>
		/// Only open bounds are replaced by the window ends; finite bounds are used as they are, so
		/// 5- in 1..10 gives 10 - 5 + 1 = 6.
		/// </summary>
		public int CountIn(int aOrigin, int aLimit)
		{
			int start = ((Start != int.MinValue) ? Start : aOrigin);
			int end = ((End != int.MaxValue) ? End : aLimit);
			return end - start + 1;
		}

		public int ClampStart(int aValue)
		{
			return Math.Max(Start, aValue);
		}

		public int ClampEnd(int aValue)
		{
			return Math.Min(End, aValue);
		}
	}

	/// <summary>
	/// rangeIndex is -1 before the first MoveNext, -2 once finished, and otherwise the index of the
	/// range being walked, which is why Current throws outside an active walk.
	/// </summary>
	public class RangeEnumerator : IDisposable, IEnumerator, IEnumerator<int>
	{
		private IntRangeSet set;

		private int origin;

		private int limit;

		private int step;

		private int rangeIndex;

		private int rangeStart;

		private int rangeEnd;

		private int firstRange;

		private int lastRange;

		private int current;

		public int Current
		{
			get
			{
				if (rangeIndex < 0)
				{
					throw new InvalidOperationException();
				}
				return current;
			}
		}

		public RangeEnumerator(IntRangeSet aSet, int aOrigin, int aLimit)
		{
			set = aSet;
			origin = aOrigin;
			limit = aLimit;
			step = ((!aSet.Reversed) ? 1 : (-1));
			rangeIndex = -1;
		}

		public void Reset()
		{
			rangeIndex = -1;
		}

		public bool MoveNext()
		{
			// Steps within the current clipped range; when it runs out, moves to the neighbouring
			// range and starts at its near end.
			if (rangeIndex >= 0)
			{
				current += step;
				if (current >= rangeStart && current <= rangeEnd)
				{
					return true;
				}
				rangeIndex += step;
				// With no ranges the window is walked as index 0, so any step away from it ends
				// the walk.
				if (set.ranges == null || set.ranges.Length == 0 || rangeIndex < firstRange || rangeIndex > lastRange)
				{
					rangeIndex = -2;
					return false;
				}
				rangeStart = set.ranges[rangeIndex].ClampStart(origin);
				rangeEnd = set.ranges[rangeIndex].ClampEnd(limit);
				current = ((step < 0) ? rangeEnd : rangeStart);
				return true;
			}
			if (rangeIndex == -1)
			{
				// An unrestricted set yields the window itself, or nothing if origin exceeds
				// limit.
				if (set.ranges == null || set.ranges.Length == 0)
				{
					if (origin > limit)
					{
						rangeIndex = -2;
						return false;
					}
					rangeIndex = 0;
					rangeStart = origin;
					rangeEnd = limit;
				}
				else
				{
					// The scans pick the ranges that reach into the window: last stops at the
					// highest range ending within the limit, then takes one more if it starts
					// within it; first skips ranges starting before origin, then steps back one if
					// that range still reaches origin. With 1-3,5-8,10-12 and window 6..11, last
					// is 2 and first is 1, so the walk yields 6,7,8 and then 10,11.
					int count = set.ranges.Length;
					int last = count - 1;
					while (last >= 0 && set.ranges[last].End > limit)
					{
						last--;
					}
					if (last < count - 1 && set.ranges[last + 1].Start <= limit)
					{
						last++;
					}
					int first = 0;
					while (first < count && set.ranges[first].Start < origin)
					{
						first++;
					}
					if (first > 0 && set.ranges[first - 1].End >= origin)
					{
						first--;
					}
					if (first > last)
					{
						rangeIndex = -2;
						return false;
					}
					if (first == -1)
					{
						first = 0;
					}
					else if (last == -1)
					{
						last = set.ranges.Length - 1;
					}
					firstRange = first;
					lastRange = last;
					rangeIndex = ((step < 0) ? last : first);
					rangeStart = set.ranges[rangeIndex].ClampStart(origin);
					rangeEnd = set.ranges[rangeIndex].ClampEnd(limit);
				}
				current = ((step < 0) ? rangeEnd : rangeStart);
				return true;
			}
			return false;
		}

		int IEnumerator<int>.Current => Current;

		object IEnumerator.Current => Current;

		void IDisposable.Dispose()
		{
		}

		bool IEnumerator.MoveNext()
		{
			return MoveNext();
		}

		void IEnumerator.Reset()
		{
			Reset();
		}
	}

	public static readonly IntRangeSet Empty = new IntRangeSet();

	public static readonly IntRangeSet EmptyReversed = new IntRangeSet
	{
		reversed = true
	};

	private IntRange[] ranges;

	private bool reversed;

	private IntRangeSet()
	{
	}

	public IntRangeSet(int aOrigin, int aLimit, bool aReversed)
	{
		reversed = aReversed;
		if (aLimit < aOrigin)
		{
			ranges = new IntRange[1]
			{
				new IntRange(aLimit, aOrigin)
			};
		}
		else
		{
			ranges = new IntRange[1]
			{
				new IntRange(aOrigin, aLimit)
			};
		}
	}

	/// <summary>
	/// Infers the direction from argument order: (9, 3) stores 3-9 and walks from 9 down to 3.
	/// </summary>
	public IntRangeSet(int aOrigin, int aLimit)
		: this(aOrigin, aLimit, aOrigin > aLimit)
	{
	}

	public IntRangeSet(int[] aIndices)
		: this(aIndices, aReversed: false)
	{
	}

	public IntRangeSet(string s)
		: this(s, aReversed: false)
	{
	}

	/// <summary>
	/// Each index becomes a one-value range in the given order; null and empty input both throw
	/// ArgumentNullException.
	/// </summary>
	public IntRangeSet(int[] aIndices, bool aReversed)
	{
		if (aIndices == null || aIndices.Length == 0)
		{
			throw new ArgumentNullException();
		}
		reversed = aReversed;
		ranges = new IntRange[aIndices.Length];
		for (int i = 0; i < aIndices.Length; i++)
		{
			ranges[i] = new IntRange(aIndices[i], aIndices[i]);
		}
	}

	public IntRangeSet(string s, bool aReversed)
	{
		if (!TryParseEntries(s, out var aEntries))
		{
			throw new Exception(string.Format(Strings.f, s, typeof(IntRangeSet).Name));
		}
		reversed = aReversed;
		ranges = aEntries;
	}

	internal IntRangeSet(IntRange[] aEntries)
	{
		ranges = aEntries;
	}

	/// <summary>
	/// A null or blank string, or any empty entry as in "1,,3", fails the whole parse. An entry
	/// without a dash must be one integer; otherwise the first dash splits it, an empty side
	/// becomes an open bound and swapped bounds are reordered, so "-5" means everything up to 5 and
	/// "9-3" stores 3-9.
	/// </summary>
	private static bool TryParseEntries(string aString, out IntRange[] aEntries)
	{
		aEntries = null;
		if (aString == null)
		{
			return false;
		}
		aString = aString.Trim();
		if (aString.Length == 0)
		{
			return false;
		}
		List<IntRange> list = new List<IntRange>();
		string[] entries = aString.Split(new char[1] { ',' });
		foreach (string entry in entries)
		{
			string trimmed = entry.Trim();
			if (string.IsNullOrEmpty(trimmed))
			{
				return false;
			}
			int dash = trimmed.IndexOf('-');
			if (dash < 0)
			{
				if (!int.TryParse(trimmed, out var single))
				{
					return false;
				}
				list.Add(new IntRange(single, single));
				continue;
			}
			int low = int.MinValue;
			int high = int.MaxValue;
			string bound = trimmed.Substring(0, dash).Trim();
			if (!string.IsNullOrEmpty(bound) && !int.TryParse(bound, out low))
			{
				return false;
			}
			bound = trimmed.Substring(dash + 1).Trim();
			if (!string.IsNullOrEmpty(bound) && !int.TryParse(bound, out high))
			{
				return false;
			}
			if (low == int.MinValue && high == int.MaxValue)
			{
				return false;
			}
			if (low > high)
			{
				list.Add(new IntRange(high, low));
			}
			else
			{
				list.Add(new IntRange(low, high));
			}
		}
		aEntries = list.ToArray();
		return true;
	}

	internal IntRange[] Ranges => ranges;

	/// <summary>
	/// XOR ignores range order, which still agrees with Equals; two identical ranges cancel each
	/// other out.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = 0;
		if (ranges != null)
		{
			foreach (IntRange range in ranges)
			{
				hash ^= range.GetHashCode();
			}
		}
		return hash ^ (reversed ? 1 : 0);
	}

	/// <summary>
	/// Equal only with the same direction and the same ranges in the same order, so "1,2" and "2,1"
	/// differ; a null array equals only another null array.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!(obj is IntRangeSet other))
		{
			return false;
		}
		if (reversed != other.reversed)
		{
			return false;
		}
		if (ranges == null && other.ranges != null)
		{
			return false;
		}
		if (ranges != null && other.ranges == null)
		{
			return false;
		}
		if (ranges == null && other.ranges == null)
		{
			return true;
		}
		if (ranges.Length != other.ranges.Length)
		{
			return false;
		}
		int index = 0;
		while (index < ranges.Length)
		{
			if (ranges[index].Equals(other.ranges[index]))
			{
				index++;
				continue;
			}
			return false;
		}
		return true;
	}

	public override string ToString()
	{
		if (ranges == null || ranges.Length == 0)
		{
			return Strings.i;
		}
		if (ranges.Length == 1)
		{
			return ranges[0].ToString();
		}
		StringBuilder stringBuilder = new StringBuilder(ranges[0].ToString());
		for (int i = 1; i < ranges.Length; i++)
		{
			stringBuilder.Append(",");
			stringBuilder.Append(ranges[i].ToString());
		}
		return stringBuilder.ToString();
	}

	public bool Contains(int aIndex)
	{
		if (ranges == null || ranges.Length == 0)
		{
			return true;
		}
		foreach (IntRange range in ranges)
		{
			if (range.Contains(aIndex))
			{
				return true;
			}
		}
		return false;
	}

	public IEnumerator<int> EnumerateRange(int aOrigin, int aLimit)
	{
		return new RangeEnumerator(this, aOrigin, aLimit);
	}

	/// <summary>
	/// These windows start at 1, so enumeration and foreach never yield values below 1.
	/// </summary>
	public IEnumerator<int> EnumerateTo(int aLimit)
	{
		return EnumerateRange(1, aLimit);
	}

	public IEnumerator<int> Enumerate()
	{
		return EnumerateRange(1, int.MaxValue);
	}

	public bool CoversRange(int aOrigin, int aLimit)
	{
		if (ranges == null || ranges.Length == 0)
		{
			return true;
		}
		foreach (IntRange range in ranges)
		{
			if (!range.Covers(aOrigin, aLimit))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Zero-based position in the clipped walk, following the set's direction, or -1 when the
	/// window holds fewer values; for 2-4 in 1..10 index 0 is 2, or 4 when reversed.
	/// </summary>
	public int ElementAt(int aIndex, int aOrigin, int aLimit)
	{
		IEnumerator<int> enumerator = EnumerateRange(aOrigin, aLimit);
		while (enumerator.MoveNext())
		{
			if (aIndex == 0)
			{
				return enumerator.Current;
			}
			aIndex--;
		}
		return -1;
	}

	/// <summary>
	/// Sums per-range counts, so a value in two overlapping ranges is counted twice.
	/// </summary>
	public int CountIn(int aOrigin, int aLimit)
	{
		if (ranges == null || ranges.Length == 0)
		{
			return aLimit - aOrigin + 1;
		}
		int total = 0;
		foreach (IntRange range in ranges)
		{
			total += range.CountIn(aOrigin, aLimit);
		}
		return total;
	}

	/// <summary>
	/// Smallest range start after each is raised to aStart: with 5-8,2-3 and aStart 4 this is
	/// min(5, 4) = 4.
	/// </summary>
	public int FirstAtOrAfter(int aStart)
	{
		if (ranges == null || ranges.Length == 0)
		{
			return aStart;
		}
		int first = ranges[0].ClampStart(aStart);
		for (int i = 1; i < ranges.Length; i++)
		{
			first = Math.Min(first, ranges[i].ClampStart(aStart));
		}
		return first;
	}

	public int LastAtOrBefore(int aEnd)
	{
		if (ranges == null || ranges.Length == 0)
		{
			return aEnd;
		}
		int last = ranges[0].ClampEnd(aEnd);
		for (int i = 1; i < ranges.Length; i++)
		{
			last = Math.Max(last, ranges[i].ClampEnd(aEnd));
		}
		return last;
	}

	/// <summary>
	/// PaintMode.a when there are no ranges, PaintMode.c for exactly one range with both ends
	/// finite, PaintMode.b otherwise; Start and End throw unless it is PaintMode.c.
	/// </summary>
	public PaintMode Kind
	{
		get
		{
			if (ranges == null || ranges.Length == 0)
			{
				return PaintMode.a;
			}
			if (ranges.Length == 1 && ranges[0].Start != int.MinValue && ranges[0].End != int.MaxValue)
			{
				return PaintMode.c;
			}
			return PaintMode.b;
		}
	}

	public bool Reversed => reversed;

	public int Start
	{
		get
		{
			if (Kind != PaintMode.c)
			{
				throw new ArgumentException();
			}
			return ranges[0].Start;
		}
	}

	public int End
	{
		get
		{
			if (Kind != PaintMode.c)
			{
				throw new ArgumentException();
			}
			return ranges[0].End;
		}
	}

	/// <summary>
	/// Reports failure instead of throwing like the string constructor does, and the parsed set is
	/// never reversed.
	/// </summary>
	public static bool TryParse(string s, out IntRangeSet result)
	{
		result = null;
		if (!TryParseEntries(s, out var aEntries))
		{
			return false;
		}
		return (result = new IntRangeSet
		{
			ranges = aEntries
		}) != null;
	}

	IEnumerator<int> IEnumerable<int>.GetEnumerator()
	{
		return Enumerate();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return Enumerate();
	}
}
