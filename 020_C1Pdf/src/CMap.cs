/*
 * Reads CMap programs, either from a PDF stream object or from resources embedded in the assembly,
 * and answers lookups of character codes against them. CMapParser tokenizes the content and pushes
 * plain tokens on an operand stack. Operator keywords are dispatched through a static table to
 * readers that fill the codespace, Unicode, CID and notdef tables of the CMap being built. After
 * parsing, most range lists are sorted, because the lookups that use them stop as soon as a range
 * starts above the code. TryDecode drives TryReadCode and TryGetCharacters to turn a byte string
 * into text. Predefined CMaps are indexed by name once and each is loaded on first request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using C1.WPF.Pdf;

internal class CMap
{
	/// <summary>
	/// Links a manifest resource name to the CMap parsed from it; Cached stays null until
	/// GetPredefined first asks for that name.
	/// </summary>
	private class ResourceEntry
	{
		public string ResourceName;

		public CMap Cached;
	}

	/// <summary>
	/// Maps codes Start..End onto consecutive CIDs beginning at FirstCid; notdef ranges reuse this
	/// type but map every code to FirstCid.
	/// </summary>
	private class CidRange : IComparable<CMap.CidRange>
	{
		public uint Start;

		public uint End;

		public uint FirstCid;

		int System.IComparable<CMap.CidRange>.CompareTo(CMap.CidRange other)
		{
			// Subtracting as long keeps the sign correct: Start 1 against 5 gives -4 and so -1,
			// where uint subtraction would wrap to a large positive value.
			return Math.Sign((long)this.Start - (long)other.Start);
		}
	}

	/// <summary>
	/// Chars is the text for code Start; each later code in the range adds its offset from Start to
	/// the last char only.
	/// </summary>
	protected class UnicodeRange : IComparable<CMap.UnicodeRange>
	{
		public uint Start;

		public uint End;

		public char[] Chars;

		int System.IComparable<CMap.UnicodeRange>.CompareTo(CMap.UnicodeRange other)
		{
			return Math.Sign((long)this.Start - (long)other.Start);
		}
	}

	protected class CodespaceRange : IComparable<CMap.CodespaceRange>
	{
		public uint Start;

		public uint End;

		public CodespaceRange(uint start, uint end)
		{
			this.Start = start;
			this.End = end;
		}

		/// <summary>
		/// Bounds arrive as the raw byte strings from the CMap and are turned into numbers so
		/// lookups can compare them to codes read from data.
		/// </summary>
		public CodespaceRange(byte[] start, byte[] end)
		{
			this.Start = NumericConverter.ToUInt32(start);
			this.End = NumericConverter.ToUInt32(end);
		}

		int System.IComparable<CMap.CodespaceRange>.CompareTo(CMap.CodespaceRange other)
		{
			return Math.Sign((long)this.Start - (long)other.Start);
		}
	}

	protected class CMapParser
	{
		/// <summary>
		/// Each begin keyword's handler reads tokens itself up to and including the matching end
		/// keyword; any token not in this table is pushed as an operand.
		/// </summary>
		private static readonly Dictionary<string, CMap.CMapParser.OperatorHandler> OperatorHandlers = new System.Collections.Generic.Dictionary<string, CMap.CMapParser.OperatorHandler>
		{
			{
				"def",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnDef)
			},
			{
				"begincodespacerange",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnCodespaceRange)
			},
			{
				"beginbfchar",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnBfChar)
			},
			{
				"beginbfrange",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnBfRange)
			},
			{
				"begincidchar",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnCidChar)
			},
			{
				"begincidrange",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnCidRange)
			},
			{
				"beginnotdefchar",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnNotDefChar)
			},
			{
				"beginnotdefrange",
				new CMap.CMapParser.OperatorHandler(CMap.CMapParser.OperatorActions.Instance.OnNotDefRange)
			}
		};

		/// <summary>
		/// Created anew by ParseContent; the Read methods pull tokens straight from it, so they
		/// move the same position as the main loop.
		/// </summary>
		protected CMapTokenizer Tokenizer;

		protected CMap Result;

		/// <summary>
		/// Holds tokens seen since the last operator; each handler clears it, so leftovers cannot
		/// become the key or value of a later def.
		/// </summary>
		protected Stack<object> Operands = new System.Collections.Generic.Stack<object>();

		/// <summary>
		/// Reads tokens until the tokenizer returns null or "endcmap" appears, so anything after
		/// endcmap is ignored.
		/// </summary>
		private void ParseContent(Stream stream)
		{
			this.Tokenizer = new CMapTokenizer(stream);
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj == null)
				{
					break;
				}
				string text = obj as string;
				if (text != null)
				{
					if (text == "endcmap")
					{
						break;
					}
					if (CMap.CMapParser.OperatorHandlers.TryGetValue(text, out CMap.CMapParser.OperatorHandler action))
					{
						action(this);
						continue;
					}
				}
				this.Operands.Push(obj);
			}
			// The sorts are required because IsInCodespace, TryGetCharacters and TryMapNotDef
			// break at the first range whose Start exceeds the code.
			for (int i = 0; i < this.Result.CodespaceRanges.Length; i++)
			{
				this.Result.CodespaceRanges[i].Sort();
			}
			this.Result.UnicodeRanges.Sort();
			this.Result.notDefRanges.Sort();
		}

		/// <summary>
		/// Runs before the content is parsed, so its values win: ApplyEntry later sets a field only
		/// while it is still null.
		/// </summary>
		private void ReadDictionary(PdfObject pdfObject)
		{
			Dictionary<string, object> dictionary = pdfObject.Dictionary;
			if (dictionary == null)
			{
				return;
			}
			if (dictionary.TryGetValue("/CMapName", out object value))
			{
				this.Result.CMapName = (string)value;
			}
			if (dictionary.TryGetValue("/CIDSystemInfo", out value))
			{
				Dictionary<string, object> systemInfo = value as Dictionary<string, object>;
				if (systemInfo == null && value is PdfObject infoObject)
				{
					systemInfo = infoObject.Dictionary;
				}
				if (systemInfo != null)
				{
					this.Result.SystemInfo = new CidSystemInfo();
					this.Result.SystemInfo.Load(systemInfo);
				}
			}
			if (dictionary.TryGetValue("/WMode", out value))
			{
				this.Result.WritingMode = NumericConverter.ToInt32(value);
			}
			if (dictionary.TryGetValue("/UseCMap", out value))
			{
				if (value is string str)
				{
					this.Result.BaseCMap = CMap.GetPredefined(str);
					return;
				}
				// This exception reaches the catch in Parse(PdfObject), so the whole CMap comes
				// back as null.
				throw new Exception("Base CMap specified not as string.");
			}
		}

		/// <summary>
		/// Applies a key/value pair defined inside the content; unknown keys are ignored, and a
		/// value of an unexpected type throws on the cast and aborts the parse.
		/// </summary>
		protected virtual void ApplyEntry(string key, object value)
		{
			if (key != null)
			{
				if (key == "/CMapName")
				{
					string cmapName = (string)value;
					if (this.Result.CMapName == null)
					{
						this.Result.CMapName = cmapName;
					}
					return;
				}
				if (key == "/CIDSystemInfo")
				{
					CidSystemInfo systemInfo = new CidSystemInfo();
					systemInfo.Load((Dictionary<string, object>)value);
					if (this.Result.SystemInfo == null)
					{
						this.Result.SystemInfo = systemInfo;
					}
					return;
				}
				if (key == "/WMode")
				{
					int mode = NumericConverter.ToInt32(value);
					if (!this.Result.WritingMode.HasValue)
					{
						this.Result.WritingMode = mode;
					}
					return;
				}
				if (key == "/UseCMap")
				{
					if (this.Result.BaseCMap == null)
					{
						string baseName = (string)value;
						this.Result.BaseCMap = CMap.GetPredefined(baseName);
					}
					return;
				}
			}
		}

		/// <summary>
		/// The start's byte length picks the bucket, so 1- to 4-byte codes fit; a longer start
		/// indexes past the array, and Parse turns that exception into null.
		/// </summary>
		protected virtual void ReadCodespaceRanges()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endcodespacerange")
				{
					break;
				}
				byte[] start = (byte[])obj;
				byte[] end = (byte[])this.Tokenizer.NextObject();
				this.Result.CodespaceRanges[start.Length - 1].Add(new CMap.CodespaceRange(start, end));
			}
		}

		/// <summary>
		/// Reads source/destination pairs; assigning through the indexer lets a repeated code
		/// overwrite the earlier text.
		/// </summary>
		protected virtual void ReadBfChars()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endbfchar")
				{
					break;
				}
				uint key = NumericConverter.ToUInt32((byte[])obj);
				string value = new string(NumericConverter.ToChars((byte[])this.Tokenizer.NextObject()));
				this.Result.UnicodeMap[key] = value;
			}
		}

		/// <summary>
		/// An array destination expands into one UnicodeMap entry per code, with code start+k
		/// taking element k; Add throws if a code is already mapped. A single destination is stored
		/// as a UnicodeRange and worked out at lookup time.
		/// </summary>
		protected virtual void ReadBfRanges()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endbfrange")
				{
					break;
				}
				uint start = NumericConverter.ToUInt32((byte[])obj);
				uint end = NumericConverter.ToUInt32((byte[])this.Tokenizer.NextObject());
				obj = this.Tokenizer.NextObject();
				if (obj is List<object>)
				{
					List<object> destinations = (List<object>)obj;
					for (uint code = start; code <= end; code += 1u)
					{
						this.Result.UnicodeMap.Add(code, new string(NumericConverter.ToChars((byte[])destinations[(int)(code - start)])));
					}
				}
				else
				{
					this.Result.UnicodeRanges.Add(new CMap.UnicodeRange
					{
						Start = start,
						End = end,
						Chars = NumericConverter.ToChars((byte[])obj)
					});
				}
			}
		}

		/// <summary>
		/// Array form stores each code's CID explicitly; otherwise a range is kept, e.g.
		/// &lt;0100&gt; &lt;01FF&gt; 500 later maps code 0x105 to CID 505.
		/// </summary>
		protected virtual void ReadCidRanges()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endcidrange")
				{
					break;
				}
				uint start = NumericConverter.ToUInt32((byte[])obj);
				uint end = NumericConverter.ToUInt32((byte[])this.Tokenizer.NextObject());
				obj = this.Tokenizer.NextObject();
				if (obj is List<object>)
				{
					List<object> cids = (List<object>)obj;
					for (uint code = start; code <= end; code += 1u)
					{
						this.Result.cidMap.Add(code, (uint)NumericConverter.ToInt32(cids[(int)(code - start)]));
					}
				}
				else
				{
					this.Result.cidRanges.Add(new CMap.CidRange
					{
						Start = start,
						End = end,
						FirstCid = (uint)NumericConverter.ToInt32(obj)
					});
				}
			}
		}

		/// <summary>
		/// Add throws on a repeated code, which fails the whole parse.
		/// </summary>
		protected virtual void ReadCidChars()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endcidchar")
				{
					break;
				}
				uint key = NumericConverter.ToUInt32((byte[])obj);
				uint value = (uint)NumericConverter.ToInt32(this.Tokenizer.NextObject());
				this.Result.cidMap.Add(key, value);
			}
		}

		protected virtual void ReadNotDefChars()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endnotdefchar")
				{
					break;
				}
				uint key = NumericConverter.ToUInt32((byte[])obj);
				uint value = (uint)NumericConverter.ToInt32(this.Tokenizer.NextObject());
				this.Result.notDefMap.Add(key, value);
			}
		}

		/// <summary>
		/// A single value sends the whole range to that one CID; TryMapNotDef adds no offset,
		/// unlike TryMapCid.
		/// </summary>
		protected virtual void ReadNotDefRanges()
		{
			while (true)
			{
				object obj = this.Tokenizer.NextObject();
				if (obj is string && (string)obj == "endnotdefrange")
				{
					break;
				}
				uint start = NumericConverter.ToUInt32((byte[])obj);
				uint end = NumericConverter.ToUInt32((byte[])this.Tokenizer.NextObject());
				obj = this.Tokenizer.NextObject();
				if (obj is List<object>)
				{
					List<object> cids = (List<object>)obj;
					for (uint code = start; code <= end; code += 1u)
					{
						this.Result.notDefMap.Add(code, (uint)NumericConverter.ToInt32(cids[(int)(code - start)]));
					}
				}
				else
				{
					this.Result.notDefRanges.Add(new CMap.CidRange
					{
						Start = start,
						End = end,
						FirstCid = (uint)NumericConverter.ToInt32(obj)
					});
				}
			}
		}

		/// <summary>
		/// Returns null when the object has no stream data or when any step throws, so callers must
		/// handle a null CMap.
		/// </summary>
		public virtual CMap Parse(PdfObject pdfObject)
		{
			this.Result = new CMap();
			try
			{
				this.ReadDictionary(pdfObject);
				byte[] streamData = pdfObject.GetStreamData();
				if (streamData == null || streamData.Length == 0)
				{
					return null;
				}
				using (MemoryStream memoryStream = new MemoryStream(streamData))
				{
					this.ParseContent(memoryStream);
				}
				return this.Result;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// The caller keeps ownership of the stream; it is read but not disposed here.
		/// </summary>
		public virtual CMap Parse(Stream stream)
		{
			this.Result = new CMap();
			try
			{
				this.ParseContent(stream);
				return this.Result;
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Stateless singleton whose methods serve as the table's handlers; each one receives the
		/// parser it acts on.
		/// </summary>
		[Serializable]
		internal sealed class OperatorActions
		{
			public static readonly CMap.CMapParser.OperatorActions Instance = new CMap.CMapParser.OperatorActions();

			/// <summary>
			/// The value sits on top of the stack with the key below it: "/WMode 1 def" pushes
			/// "/WMode" and then 1.
			/// </summary>
			internal void OnDef(CMap.CMapParser parser)
			{
				if (parser.Operands.Count >= 2)
				{
					object item = parser.Operands.Pop();
					string name = parser.Operands.Pop() as string;
					if (!string.IsNullOrEmpty(name))
					{
						parser.ApplyEntry(name, item);
					}
				}
				parser.Operands.Clear();
			}

			internal void OnCodespaceRange(CMap.CMapParser parser)
			{
				parser.ReadCodespaceRanges();
				parser.Operands.Clear();
			}

			internal void OnBfChar(CMap.CMapParser parser)
			{
				parser.ReadBfChars();
				parser.Operands.Clear();
			}

			internal void OnBfRange(CMap.CMapParser parser)
			{
				parser.ReadBfRanges();
				parser.Operands.Clear();
			}

			internal void OnCidChar(CMap.CMapParser parser)
			{
				parser.ReadCidChars();
				parser.Operands.Clear();
			}

			internal void OnCidRange(CMap.CMapParser parser)
			{
				parser.ReadCidRanges();
				parser.Operands.Clear();
			}

			internal void OnNotDefChar(CMap.CMapParser parser)
			{
				parser.ReadNotDefChars();
				parser.Operands.Clear();
			}

			internal void OnNotDefRange(CMap.CMapParser parser)
			{
				parser.ReadNotDefRanges();
				parser.Operands.Clear();
			}
		}

		protected delegate void OperatorHandler(CMapParser parser);
	}

	/// <summary>
	/// Marks manifest resources that hold predefined CMaps; the text after it forms the lookup
	/// name.
	/// </summary>
	private const string ResourcePrefix = ".Font.CMap.Standard.";

	private static readonly Dictionary<string, CMap.ResourceEntry> predefinedCMaps;

	/// <summary>
	/// Index i holds the ranges for codes i+1 bytes long, which lets TryReadCode test each length
	/// separately.
	/// </summary>
	protected List<CodespaceRange>[] CodespaceRanges = new List<CodespaceRange>[]
	{
		new List<CodespaceRange>(),
		new List<CodespaceRange>(),
		new List<CodespaceRange>(),
		new List<CodespaceRange>()
	};

	protected Dictionary<uint, string> UnicodeMap = new Dictionary<uint, string>();

	protected List<UnicodeRange> UnicodeRanges = new List<CMap.UnicodeRange>();

	/// <summary>
	/// Set only by GetPredefined on CMaps loaded from embedded resources.
	/// </summary>
	private bool isPredefined;

	public CidSystemInfo SystemInfo;

	public string CMapName;

	public int? WritingMode;

	public CMap BaseCMap;

	private Dictionary<uint, uint> cidMap = new Dictionary<uint, uint>();

	private List<CidRange> cidRanges = new List<CMap.CidRange>();

	private Dictionary<uint, uint> notDefMap = new Dictionary<uint, uint>();

	private List<CidRange> notDefRanges = new List<CMap.CidRange>();

	static CMap()
	{
		CMap.predefinedCMaps = new Dictionary<string, CMap.ResourceEntry>();
		string[] manifestResourceNames = typeof(CMapResources).Assembly.GetManifestResourceNames();
		for (int i = 0; i < manifestResourceNames.Length; i++)
		{
			string resourceName = manifestResourceNames[i];
			int index = resourceName.IndexOf(ResourcePrefix);
			if (index >= 0)
			{
				// Keeps the text after the prefix, drops its last four characters and prepends
				// "/", so keys match the slash-prefixed names that /UseCMap supplies.
				string key = "/" + resourceName.Substring(index + ResourcePrefix.Length, resourceName.Length - index - ResourcePrefix.Length - 4);
				CMap.predefinedCMaps.Add(key, new CMap.ResourceEntry
				{
					ResourceName = resourceName
				});
			}
		}
	}

	/// <summary>
	/// Needs ranges sorted by Start; the early break is what makes unsorted input miss matches.
	/// </summary>
	private bool IsInCodespace(List<CodespaceRange> ranges, uint code)
	{
		foreach (CMap.CodespaceRange item in ranges)
		{
			if (code < item.Start)
			{
				break;
			}
			if (code <= item.End)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tries the shortest code length first, and the first length whose value falls in that bucket
	/// wins, advancing offset by that length. If a 1-byte value matches no range, the next 2 bytes
	/// are tried, and so on. With no codespace ranges at all it fails at once.
	/// </summary>
	public bool TryReadCode(byte[] data, ref int offset, out uint code)
	{
		code = 0u;
		for (int i = 0; i < this.CodespaceRanges.Length; i++)
		{
			if (this.CodespaceRanges[i].Count > 0)
			{
				// Longer buckets would need even more bytes, so stopping here is correct.
				if (data.Length - offset < i + 1)
				{
					return false;
				}
				code = NumericConverter.ToUInt32(data, offset, i + 1);
				if (this.IsInCodespace(this.CodespaceRanges[i], code))
				{
					offset += i + 1;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Lookup order is explicit entries, then bf ranges, then the CID as a single char. For a range
	/// starting at 0x20 with Chars "A", code 0x22 yields "C".
	/// </summary>
	public bool TryGetCharacters(uint code, out string text)
	{
		if (this.UnicodeMap.TryGetValue(code, out text))
		{
			return true;
		}
		foreach (CMap.UnicodeRange item in this.UnicodeRanges)
		{
			if (code < item.Start)
			{
				break;
			}
			if (code <= item.End)
			{
				// The clone keeps the stored range text from being altered by this lookup.
				char[] chars = (char[])item.Chars.Clone();
				chars[chars.Length - 1] = (char)(chars[chars.Length - 1] + (ushort)(code - item.Start));
				text = new string(chars);
				return true;
			}
		}
		if (this.TryMapCid(code, out uint cid))
		{
			text = new string(new char[]
			{
				(char)cid
			});
			return true;
		}
		text = null;
		return false;
	}

	/// <summary>
	/// Unmapped codes become "?"; it fails only when the remaining bytes match no codespace before
	/// the end of the data.
	/// </summary>
	public bool TryDecode(byte[] data, out string text)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int offset = 0;
		while (this.TryReadCode(data, ref offset, out uint code))
		{
			if (this.TryGetCharacters(code, out string value))
			{
				stringBuilder.Append(value);
			}
			else
			{
				stringBuilder.Append("?");
			}
		}
		if (offset >= data.Length)
		{
			text = stringBuilder.ToString();
			return true;
		}
		text = null;
		return false;
	}

	/// <summary>
	/// Scans every range without an early exit, because cidRanges is not sorted after parsing.
	/// </summary>
	public bool TryMapCid(uint code, out uint cid)
	{
		if (this.cidMap.TryGetValue(code, out cid))
		{
			return true;
		}
		foreach (CMap.CidRange item in this.cidRanges)
		{
			if (code >= item.Start && code <= item.End)
			{
				// Example: a range starting at 0x100 with FirstCid 500 gives 500 + 0x105 - 0x100 =
				// 505 for code 0x105.
				cid = item.FirstCid + code - item.Start;
				return true;
			}
		}
		cid = 0u;
		return false;
	}

	/// <summary>
	/// Returns the fallback CID for a code: an explicit entry first, otherwise the FirstCid of the
	/// sorted range that contains the code.
	/// </summary>
	public bool TryMapNotDef(uint code, out uint cid)
	{
		if (this.notDefMap.TryGetValue(code, out cid))
		{
			return true;
		}
		foreach (CMap.CidRange item in this.notDefRanges)
		{
			if (code < item.Start)
			{
				break;
			}
			if (code <= item.End)
			{
				cid = item.FirstCid;
				return true;
			}
		}
		cid = 0u;
		return false;
	}

	public bool IsPredefined
	{
		get
		{
			return this.isPredefined;
		}
	}

	/// <summary>
	/// Uses a new parser for each call; returns null if the object cannot be parsed.
	/// </summary>
	public static CMap FromPdfObject(PdfObject pdfObject)
	{
		return new CMap.CMapParser().Parse(pdfObject);
	}

	public static CMap LoadResource(string resourceName)
	{
		CMap.CMapParser parser = new CMap.CMapParser();
		using (Stream stream = typeof(CMapResources).Assembly.GetManifestResourceStream(resourceName))
		{
			return parser.Parse(stream);
		}
	}

	/// <summary>
	/// Names include the leading slash; unknown names return null. The first request parses the
	/// resource and caches it in the entry, and later requests return that same instance.
	/// </summary>
	public static CMap GetPredefined(string name)
	{
		if (!CMap.predefinedCMaps.TryGetValue(name, out CMap.ResourceEntry entry))
		{
			return null;
		}
		if (entry.Cached == null)
		{
			entry.Cached = CMap.LoadResource(entry.ResourceName);
			entry.Cached.isPredefined = true;
		}
		return entry.Cached;
	}
}
