/*
 * Connects to a report server's SOAP service to list catalog items and look up item types, and
 * parses a binary RPL stream into typed records. ServerConnection keeps one channel factory,
 * rebuilt whenever options are set. Each call creates a fresh channel, starts the asynchronous
 * request and blocks until either the reply or the cancellation token signals. RplReader checks
 * the signature, version and header bytes in Init, then hands out one page per ReadPage call until
 * a report-state record appears. Records are read through per-container tables that map a type
 * byte to a factory and a default value. Shared properties and images are read at absolute
 * offsets, cached by offset, and the stream position is put back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using C1.WPF.ImportServices.ReportingServiceWPF;

namespace C1.WPF.Ssrs
{
  public class ServerConnection : ConnectionBase
  {
    /// <summary>
    /// Null until SetConnectionOptions runs, and replaced on each later call. Every read or write
    /// of this field happens under lock(this), so Dispose, reconfiguration and channel creation
    /// never overlap.
    /// </summary>
    ChannelFactory<ReportingService2005SoapChannel> m_ReportingServiceFactory;
    #region IDisposable Members

    /// <summary>
    /// Takes the same lock as channel creation, so a channel is never created from a factory while
    /// it is being closed.
    /// </summary>
    public override void Dispose()
    {
      lock(this)
      {
        CloseChannelFactory(ref m_ReportingServiceFactory);
      }
    }

    #endregion

    /// <summary>
    /// Callers dispose the returned wrapper with using. When the factory field is null, the wrapper
    /// holds a null proxy, and both query methods treat that as a cancellation.
    /// </summary>
    ConnectionBase.WCFApply<ReportingService2005SoapChannel> GetReportingServiceChannel()
    {
      lock(this)
      {
        if (m_ReportingServiceFactory == null)
          return new ConnectionBase.WCFApply<ReportingService2005SoapChannel>(null);
        return new ConnectionBase.WCFApply<ReportingService2005SoapChannel>(m_ReportingServiceFactory.CreateChannel());
      }
    }

    /// <summary>
    /// Base options are applied before the lock. The old factory is closed before the new one is
    /// stored, and credentials are applied to the new factory before any channel is created from
    /// it.
    /// </summary>
    public override void SetConnectionOptions(string reportServer, ConnectionOptions connectionOptions)
    {
      base.SetConnectionOptions(reportServer, connectionOptions);

      lock(this)
      {
        CloseChannelFactory(ref m_ReportingServiceFactory);

        Binding binding = CreateBinding(reportServer);
        m_ReportingServiceFactory = new ChannelFactory<ReportingService2005SoapChannel>(
          binding,
          new EndpointAddress(Combine(reportServer, RS)));
        OnProcessClientCredentials(m_ReportingServiceFactory.Credentials);
      }
    }

    /// <summary>
    /// The task is created cold and then started on the current scheduler. The token is not given
    /// to the Task constructor, so a cancellation ends the task as faulted with an
    /// OperationCanceledException rather than in the Canceled state.
    /// </summary>
    public Task<CatalogItem[]> ListChildrenAsync(string path, bool recursive, CancellationToken cancellationToken)
    {
      var t = new Task<CatalogItem[]>(() => ListChildren(path, recursive, cancellationToken));
      t.Start();
      return t;
    }
    /// <summary>
    /// Blocks the calling thread until the server answers or the token is cancelled. Security
    /// failures are rewrapped with the item's full address, and every other exception is rethrown
    /// unchanged.
    /// </summary>
    public CatalogItem[] ListChildren(string path, bool recursive, CancellationToken cancellationToken)
    {
      using (ConnectionBase.WCFApply<ReportingService2005SoapChannel> channel = GetReportingServiceChannel())
      {
        // A missing factory is reported as a cancellation, not as a configuration error.
        if (channel.proxy == null)
          throw new OperationCanceledException();
        try
        {
          // The request runs inside the scope returned by OnOperationContextChanged, which is
          // disposed before the channel wrapper.
          using (OnOperationContextChanged(channel.proxy))
          {
            ListChildrenRequest request = new ListChildrenRequest();
            request.Item = path;
            request.Recursive = recursive;
            // No callback is passed, so completion is observed only through the AsyncWaitHandle
            // below.
            IAsyncResult ar = channel.proxy.BeginListChildren(request, null, null);
            // WaitAny returns the index of the first signalled handle, and the lowest index when
            // both are set. So a reply that arrives together with a cancel still wins, and index 1
            // means only the token fired.
            if (!ar.CompletedSynchronously)
              if (WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
              {
                // Aborting drops the pending request on this channel before the cancellation is
                // reported.
                channel.Abort();
                throw new OperationCanceledException();
              }
            // EndListChildren rethrows any fault from the call, which then reaches the catch
            // below.
            return channel.proxy.EndListChildren(ar).CatalogItems;
          }
        }
        catch (Exception exp)
        {
          // The OperationCanceledException thrown above also passes through here. It is rethrown
          // as is unless IsSecurityException classifies it otherwise.
          if (IsSecurityException(exp))
            throw new SecurityException(Combine(this.ReportServer, path), exp);
          throw;
        }
      }
    }

    /// <summary>
    /// Same begin, wait and abort sequence as ListChildren, but it returns only the item's type for
    /// the given path.
    /// </summary>
    public ItemTypeEnum GetItemType(string path, CancellationToken cancellationToken)
    {
      using (ConnectionBase.WCFApply<ReportingService2005SoapChannel> channel = GetReportingServiceChannel())
      {
        if (channel.proxy == null)
          throw new OperationCanceledException();
        try
        {
          using (OnOperationContextChanged(channel.proxy))
          {
            GetItemTypeRequest request = new GetItemTypeRequest();
            request.Item = path;
            IAsyncResult ar = channel.proxy.BeginGetItemType(request, null, null);
            if (!ar.CompletedSynchronously)
              if (WaitHandle.WaitAny(new WaitHandle[] { ar.AsyncWaitHandle, cancellationToken.WaitHandle }) == 1)
              {
                channel.Abort();
                throw new OperationCanceledException();
              }
            // The response's Type field is returned directly. Any fault raised by EndGetItemType
            // falls through to the catch below.
            return channel.proxy.EndGetItemType(ar).Type;
          }
        }
        catch (Exception exp)
        {
          // Security failures carry the server-combined path of the item; other exceptions keep
          // their original stack through the bare throw.
          if (IsSecurityException(exp))
            throw new SecurityException(Combine(this.ReportServer, path), exp);
          throw;
        }
      }
    }

  }
}

/// <summary>
/// Each property reads its resource string on every access. The values are composite format
/// strings, later filled by RplParsingException's params constructor.
/// </summary>
internal static class ImportStrings
{
  public static string KeyNotSupportedVersion { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotSupportedVersion;} }
  public static string KeyNotExistChild { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotExistChild;} }
  public static string KeyWrongSize { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_WrongSize;} }
  public static string KeyUnknownRec { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_UnknownRec;} }
  public static string KeyUnknownRecord { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_UnknownRecord;} }
  public static string KeyNotValidRpl { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRpl;} }
  public static string KeyNotValidRplFile { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRplFile;} }
  public static string KeyNotValidRplVersion { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRplVersion;} }
  public static string KeyNotValue { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValue;} }
}

/// <summary>
/// Holds the same keys as ImportStrings plus KeyUnexpectedRec. The RPL reader passes these as
/// format strings, with arguments such as a type byte or the size text.
/// </summary>
internal static class RplStrings
{
  public static string KeyNotSupportedVersion { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotSupportedVersion;} }
  public static string KeyNotExistChild { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotExistChild;} }
  public static string KeyWrongSize { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_WrongSize;} }
  public static string KeyUnknownRec { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_UnknownRec;} }
  public static string KeyUnknownRecord { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_UnknownRecord;} }
  public static string KeyNotValidRpl { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRpl;} }
  public static string KeyNotValidRplFile { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRplFile;} }
  public static string KeyNotValidRplVersion { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValidRplVersion;} }
  public static string KeyNotValue { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_NotValue;} }
  public static string KeyUnexpectedRec { get {return C1.Silverlight.ImportServices.Resources.C1_ImportServices_DevStrings.Import_Rpl_UnexpectedRec;} }
}


namespace C1.WPF.Ssrs.RplReader
{
  /// <summary>
  /// Exception for parsing of the <see cref="RplReader"/>.
  /// </summary>
  public class RplParsingException : ReaderException
  {
    /// <summary>
    /// Used where a byte count or length check fails and no detail is passed.
    /// </summary>
    public RplParsingException() : base("Invalid RPL stream")
    {
    }

    public RplParsingException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// The message is a composite format, so its placeholders must match args. For example,
    /// KeyUnknownRec gets the offending type byte as {0}. A mismatch makes string.Format throw
    /// FormatException instead of building this exception.
    /// </summary>
    public RplParsingException(string message, params object[] args)
      : base(string.Format(message, args))
    {
    }
  }

  /// <summary>
  /// Reader of the RPL stream.
  /// </summary>
  public class RplReader : ReaderBase
  {
    /// <summary>
    /// Signature of the RPL stream.
    /// </summary>
    private const string Signature = "RPLIF";
    /// <summary>
    /// The header version is built from major, minor and build only, so it equals this value only
    /// on an exact match. 10.3.0 is accepted and 10.3.1 is rejected by ReadPage.
    /// </summary>
    private static readonly Version VersionV10_3 = new Version("10.3.0");
    private static readonly Version VersionV10_6 = new Version("10.6.0");

    /// <summary>
    /// Keyed by absolute stream offset. GetImageData fills it on the first request for an offset,
    /// and later requests reuse the same instance.
    /// </summary>
    private Dictionary<long, Recs.ImageDataProperties> m_SharedImages = new Dictionary<long, Recs.ImageDataProperties>();
    /// <summary>
    /// Keyed by absolute stream offset. The first entry stored for an offset wins;
    /// SetSharedProperties ignores later ones.
    /// </summary>
    private Dictionary<long, Recs.ElementProperties> m_SharedProperties = new Dictionary<long, Recs.ElementProperties>();

    // Version of the structure of the file
    private Version m_RplVersion;
    // Strings from the report properties
    private string m_Description = null;
    private string m_Location = null;
    private string m_Language = null;
    /// <summary>
    /// Stays DateTime.MinValue when the header has no execution time, or stores a non-positive tick
    /// count.
    /// </summary>
    private System.DateTime m_ExecutionTime = DateTime.MinValue;
    private string m_Author = null;
    private int m_AutoRefresh = 0;
    private string m_ReportName = null;
    /// <summary>
    /// Nonzero in the header byte means true; an absent record gives the table default (byte)0,
    /// which means false.
    /// </summary>
    private bool m_ConsumeContainerWhiteSpace;

    /// <summary>
    /// Created in Init. ReadPage appends each page's offset only after that page has been read in
    /// full, so the entries follow reading order.
    /// </summary>
    private List<long> m_PageContentOffsets;
    /// <summary>
    /// Once set, ReadPage returns null without touching the stream again.
    /// </summary>
    private bool m_IsReportStateEnd;
    /// <summary>
    /// After each page, ReadPage scans this collection to mark rich text boxes that other items
    /// toggle.
    /// </summary>
    private Recs.ReportItemCollection m_ReportItems = new Recs.ReportItemCollection();

    /// <summary>
    /// Init requires these two bytes right after the version record: first the file marker, then
    /// the version marker.
    /// </summary>
    private const byte c_RplFile = 0;
    private const byte c_RplVersion = 2;
    /// <summary>
    /// The only two record types ReadPage accepts at the top level.
    /// </summary>
    private const byte c_PageContent = 19;
    private const byte c_ReportState = 18;
    private const byte c_Finish = 0xfe;

    /// <summary>
    /// Creates RPL reader.
    /// </summary>
    public RplReader(System.IO.Stream stream, IReaderLog log)
      : base(stream, log)
    {
    }

    /// <summary>
    /// <see cref="ReaderBase.Init"/>
    /// </summary>
    protected override void Init()
    {
      // Recreated here so offsets from a previous Init do not carry over.
      m_PageContentOffsets = new List<long>();
      // The stream must start with the signature string; the exception message gets the signature
      // as its argument.
      if (ReadString() != Signature)
      {
        throw new RplParsingException(RplStrings.KeyNotValidRpl, new object[] { Signature });
      }
      // Read directly rather than through a table, so its RecType stays 0. The resulting version
      // decides which page class ReadPage creates.
      Recs.Version sver = new Recs.Version();
      sver.ReadRec(this);
      m_RplVersion = sver.ToVersion();

      if (ReadByte() != c_RplFile)
      {
        throw new RplParsingException(RplStrings.KeyNotValidRplFile);
      }
      if (ReadByte() != c_RplVersion)
      {
        throw new RplParsingException(RplStrings.KeyNotValidRplVersion);
      }
      // Reading report properties
      Recs.ReportProperties repProps = new Recs.ReportProperties();
      // Children are read until the 0xFF terminator. Properties missing from the stream fall back
      // to the table defaults: null strings, 0 for AutoRefresh and MinValue for the time.
      repProps.ReadRec(this);
      m_Description = repProps.GetValue<string>(Recs.ReportProperties.c_Description);
      m_Location = repProps.GetValue<string>(Recs.ReportProperties.c_Location);
      m_Language = repProps.GetValue<string>(Recs.ReportProperties.c_Language);
      m_ExecutionTime = repProps.GetValue<DateTime>(Recs.ReportProperties.c_ExecutionTime);
      m_Author = repProps.GetValue<string>(Recs.ReportProperties.c_Author);
      m_AutoRefresh = repProps.GetValue<int>(Recs.ReportProperties.c_AutoRefresh);
      m_ReportName = repProps.GetValue<string>(Recs.ReportProperties.c_ReportName);
      // The type must be byte, because GetValue unboxes the table default and that default is
      // stored as (byte)0.
      m_ConsumeContainerWhiteSpace = repProps.GetValue<byte>(Recs.ReportProperties.c_ConsumeContainerWhiteSpace) != 0;
    }
   
    /// <summary>
    /// Creates the exception for the unknown tag of the record.
    /// </summary>
    /// <returns>The exception for bad recs parsing.</returns>
    internal static RplParsingException UnknownRecType(byte tag, params byte[] expectedTags)
    {
      // At least one expected tag is required, because expectedTags[0] is read first. Tags 19 and
      // 18 give the text "0x13, 0x12".
      System.Text.StringBuilder sb = new System.Text.StringBuilder(string.Format("0x{0:X2}", expectedTags[0]));
      for (int i = 1; i < expectedTags.Length; i++)
      {
        sb.Append(", ");
        sb.Append(string.Format("0x{0:X2}", expectedTags[i]));
      }

      return new RplParsingException(RplStrings.KeyUnknownRecord, new object[] { tag, sb.ToString() });
    }

    /// <summary>
    /// <see name="Dictionary&lt;long,Recs.ElementProperties&gt;"/>
    /// </summary>
    public Dictionary<long, Recs.ElementProperties> SharedProperties
    {
      get { return m_SharedProperties; }
    }

    /// <summary>
    /// <see name="Dictionary&lt;long,Recs.ImageDataProperties&gt;"/>
    /// </summary>
    public Dictionary<long, Recs.ImageDataProperties> SharedImages
    {
      get { return m_SharedImages; }
    }

    /// <summary>
    /// <see name="Recs.ElementProperties"/>
    /// </summary>
    internal void SetSharedProperties(long offset, Recs.ElementProperties ep)
    {
      // The first registration for an offset is kept, and duplicates are ignored without error.
      if (SharedProperties.ContainsKey(offset))
      return;
      SharedProperties.Add(offset, ep);
    }
    /// <summary>
    /// <see cref="Recs.ElementProperties"/>
    /// </summary>
    internal Recs.ElementProperties GetSharedProperties(long offset, Recs.ElementProperties newValue)
    {
      // On a cache hit, newValue is discarded. Otherwise the reader seeks to the offset, fills
      // newValue, caches it and restores the position in finally. The caller's sequential read
      // resumes where it left off, even if the read throws, and nothing is cached on failure.
      Recs.ElementProperties elemProps;
      if (SharedProperties.TryGetValue(offset, out elemProps))
        return elemProps;
      long curOffset = Stream.Position;
      try
      {
        Stream.Position = offset;
        newValue.ReadRec(this);
        SharedProperties.Add(offset, newValue);
        return newValue;
      }
      finally
      {
        Stream.Position = curOffset;
      }
    }

    /// <summary>
    /// <see cref="Recs.ImageDataProperties"/>
    /// </summary>
    internal Recs.ImageDataProperties GetImageData(long offset)
    {
      // Same seek, read, cache and restore pattern as GetSharedProperties, but a new
      // ImageDataProperties is created here rather than supplied by the caller.
      Recs.ImageDataProperties imageData;
      if (SharedImages.TryGetValue(offset, out imageData))
        return imageData;
      long curOffset = Stream.Position;
      try
      {
        Stream.Position = offset;
        imageData = new Recs.ImageDataProperties();
        imageData.ReadRec(this);
        SharedImages.Add(offset, imageData);
        return imageData;
      }
      finally
      {
        Stream.Position = curOffset;
      }
    }

    /// <summary>
    /// Needs a stream with a known Length. With Length 100 and Position 96, a request for 6 bytes
    /// throws, because only 4 remain.
    /// </summary>
    internal void CheckBytesEnough(int length)
    {
      if (Stream.Length - Stream.Position < length)
        throw new RplParsingException();
      
    }
    /// <summary>
    /// Reads eight bytes as ticks. Zero or negative gives DateTime.MinValue; a value above
    /// DateTime.MaxValue.Ticks makes the DateTime constructor throw ArgumentOutOfRangeException.
    /// </summary>
    internal DateTime ReadDateTime()
    {
      long dt = m_Br.ReadInt64();
      if (dt <= 0)
        return DateTime.MinValue;
      return new DateTime(dt);
    }

    /// <summary>
    /// Reads the next page content from the stream.
    /// </summary>
    /// <returns>Read page content.</returns>
    public Recs.PageContentBase ReadPage()
    {
      // Call repeatedly. It returns one page per call and null once the report-state record has
      // been met.
      if (m_IsReportStateEnd)
        return null;
      byte rt = ReadByte();
      if (rt == c_PageContent)
      {
        // Offset is taken after the type byte has already been consumed.
        long offset = Offset;
        Recs.PageContentBase page;
        // The page layout depends on the header version; any version other than the two known ones
        // stops reading here.
        if (m_RplVersion == VersionV10_3)
        {
          page = new Recs.PageContent_10_3();
        }
        else if (m_RplVersion == VersionV10_6)
        {
          page = new Recs.PageContent_10_6();
        }
        else
        {
          throw new RplParsingException(RplStrings.KeyNotSupportedVersion, new object[] { m_RplVersion });
        }
        page.ReadRec(this);
        m_PageContentOffsets.Add(offset);
        // Runs over the whole collection after every page, so items from earlier pages are visited
        // again. Only targets found by name and of type RichTextBox get IsToggle set.
        foreach (var item in m_ReportItems)
        {
          Recs.ReportItem toggleTarget;
          if (item.Properties != null && !string.IsNullOrEmpty(item.Properties.ToggleItem))
            if (m_ReportItems.TryGetValue(item.Properties.ToggleItem, out toggleTarget))
            {
              var richTextBox = toggleTarget as Recs.RichTextBox;
              if (richTextBox != null)
                richTextBox.IsToggle = true;
            }
        }
        return page;
      }
      // The report-state record marks the end of pages; its contents are not read.
      if (rt == c_ReportState)
      {
        m_IsReportStateEnd = true;
        return null;
      }
      // Any other byte throws, with the message listing 0x13, 0x12 as expected.
      throw UnknownRecType(rt, c_PageContent, c_ReportState);
    }

    /// <summary>
    /// Report items collection.
    /// </summary>
    public Recs.ReportItemCollection ReportItems
    {
      get 
      {
        return m_ReportItems;
      }
    }

  }
}

namespace C1.WPF.Ssrs.RplReader.Recs
{
  /// <summary>
  /// Creates an empty record for a record type of a <see cref="RecTable"/>.
  /// </summary>
  public delegate RplRec CreateRplRec();

  /// <summary>
  /// Table item of the RPL recs.
  /// </summary>
  public class RecTableItem
  {
    /// <summary>
    /// Create delegate for the RPL rec.
    /// </summary>
    public CreateRplRec CreateMethod;
    /// <summary>
    /// Default value of the rec.
    /// </summary>
    public object DefaultValue;
  }
  /// <summary>
  /// Table of the RPL recs.
  /// </summary>
  public class RecTable : Dictionary<byte, RecTableItem>
  {
    /// <summary>
    /// Adds other table for this table.
    /// </summary>
    /// <param name="table">Add rec table.</param>
    public void Add(RecTable table)
    {
      // Uses the dictionary's Add, so a type byte already present throws ArgumentException. Items
      // are shared by reference, not copied.
      foreach (KeyValuePair<byte, RecTableItem> vp in table)
      {
        base.Add(vp.Key, vp.Value);
      }
    }

    /// <summary>
    /// Add element to the table.
    /// </summary>
    /// <param name="recType">Rec type of the adding rec to the table.</param>
    /// <param name="createMethod">Creating element of the rec.</param>
    /// <param name="defaultValue">Default value of the rec.</param>
    public RecTableItem Add(byte recType, CreateRplRec createMethod)
    {
      return Add(recType, createMethod, null);
    }

    /// <summary>
    /// Returns the new item so the caller can keep or change it. A duplicate type byte throws
    /// ArgumentException.
    /// </summary>
    public RecTableItem Add(byte recType, CreateRplRec createMethod, object defaultValue)
    {
      RecTableItem item = new RecTableItem() { CreateMethod = createMethod, DefaultValue = defaultValue };
      base.Add(recType, item);
      return item;
    }
  }

  /// <summary>
  /// List of RPL recs
  /// </summary>
  public class RplRecs : List<RplRec>
  {
    /// <summary>
    /// Find element with specified rec type.
    /// </summary>
    /// <param name="recType">Rect type</param>
    /// <returns>Found element.</returns>
    public RplRec FindByRecType(byte recType)
    {
      // Linear scan in reading order: if a type appears twice, the first one is returned and later
      // ones are never seen by the value getters.
      foreach (RplRec rec in this)
      {
        if (rec.RecType == recType)
          return rec;
      }
      return null;
    }
  }

  /// <summary>
  /// Base class for all the RPL recs.
  /// </summary>
  public abstract class RplRec
  {
    /// <summary>
    /// Type bytes of report item records.
    /// </summary>
    public const byte c_Line = 8;
    public const byte c_Image = 9;
    public const byte c_Chart = 11;
    public const byte c_Map = 21;
    public const byte c_GaugePanel = 14;
    public const byte c_Rectangle = 10;
    public const byte c_SubReport = 12;
    public const byte c_RichTextBox = 7;
    public const byte c_Tablix = 13;
    public const byte c_Measurements = 16;
    /// <summary>
    /// Closes a run of child records, and stands before a record whose type byte follows it.
    /// </summary>
    public const byte c_RecType_Terminator = 0xFF;
    /// <summary>
    /// Same byte value as the terminator.
    /// </summary>
    public const byte c_RetypeFlag = 0xFF;

    public static readonly byte[] c_ReportItems = new byte[] { c_Line, c_Image, c_Chart, c_Map, c_GaugePanel, c_Rectangle,
      c_SubReport, c_SubReport, c_RichTextBox, c_Tablix };

   /// <summary>
   /// Set by ReadChildren from the byte read before the record. Records read directly, such as the
   /// version and report properties in Init, keep 0 and log as 0x00.
   /// </summary>
   public byte RecType;

    /// <summary>
    /// Creates a record of the given type; a table entry's <see cref="CreateRplRec"/>.
    /// </summary>
    public static RplRec Create<T>() where T : RplRec, new()
    {
      return new T();
    }

    /// <summary>
    /// <see cref="ReadRec"/>
    /// </summary>
    protected abstract void Read(RplReader rr);
   /// <summary>
   /// Each loop reads one type byte, creates the record from the table entry, tags it with that
   /// byte, reads it and appends it in stream order. An unknown byte throws. Reaching end of stream
   /// before finishCode ends the loop without error.
   /// </summary>
   protected static void ReadChildren(RplReader rr, RplRecs children, RecTable table, byte finishCode)
    {
      while (!rr.Eof)
      {
        byte rtype = rr.ReadByte();
        if (rtype == finishCode)
          break;
        RecTableItem item;
        if (!table.TryGetValue(rtype, out item))
        {
          throw new RplParsingException(RplStrings.KeyUnknownRec, new object[] { rtype });
        }
        RplRec rec = item.CreateMethod.Invoke();
        rec.RecType = rtype;
        rec.ReadRec(rr);
        children.Add(rec);
      }
    }

    /// <summary>
    /// Logging wraps Read: the indent grows by 2 while nested records are read, so children appear
    /// one level deeper than their container.
    /// </summary>
    public void ReadRec(RplReader rr)
    {
      if (rr.Log != null)
      {
        rr.Log.Log("READING: 0x{0:X2} {1}", RecType, GetType().Name);
        rr.Log.Indent += 2;
      }
      Read(rr);
      if (rr.Log != null)
      {
        rr.Log.Indent -= 2;
        rr.Log.Log("READED : 0x{0:X2} {1} Value = {2}", RecType, GetType().Name, ToString());
      }
    }
  }

  public abstract class RplValueRec<T> : RplRec
  {
    public T Value;
    
    public override string ToString()
    {
      return Value.ToString();
    }
  }

  /// <summary>
  /// Base class for all the RPL containers recs.
  /// </summary>
  public abstract class RplContainerRec : RplRec
  {
    // Children recs.
    public RplRecs Children = new RplRecs();

    /// <summary>
    /// Reads children with the subclass's own table and finish code.
    /// </summary>
    protected override void Read(RplReader rr)
    {
      ReadChildren(rr, Children, Table, FinishCode);
    }
    /// <summary>
    /// Returns false when no child of this type exists. If the child exists but holds another value
    /// type, such as asking int of a StringRec, it throws rather than returning false.
    /// </summary>
    public bool TryGetValue<T>(byte childRecType, out T value)
    {
      value = default(T);
      RplRec rec = Children.FindByRecType(childRecType);      
      if (rec == null)
        return false;
      RplValueRec<T> valRec = rec as RplValueRec<T>;
      if (valRec == null)
        throw new RplParsingException(RplStrings.KeyNotValue, new object[] { GetType().Name, childRecType });
      value = valRec.Value;
      return true;
    }

    /// <summary>
    /// A missing child falls back to the table default, cast to T. The cast unboxes, so the boxed
    /// type must match exactly: asking byte for AutoRefresh, whose default is boxed int 0, throws
    /// InvalidCastException. A null default with a value type T fails too.
    /// </summary>
    public T GetValue<T>(byte childRecType)
    {
      RplRec rec = Children.FindByRecType(childRecType);
      if (rec == null)
      {
        RecTableItem item;
        if (!Table.TryGetValue(childRecType, out item))
        {
          throw new RplParsingException(RplStrings.KeyNotValue, new object[] { GetType().Name, childRecType });
        }        
        return (T)item.DefaultValue;
      }
      RplValueRec<T> valRec = rec as RplValueRec<T>;
      if (valRec == null)
        throw new RplParsingException(RplStrings.KeyNotValue, new object[] { GetType().Name, childRecType });
      return valRec.Value;
    }

    /// <summary>
    /// The table is not consulted here; a missing child yields the caller's defValue.
    /// </summary>
    public T GetValue<T>(byte childRecType, T defValue)
    {
      RplRec rec = Children.FindByRecType(childRecType);
      if (rec == null)
      {
        return defValue;
      }
      RplValueRec<T> valRec = rec as RplValueRec<T>;
      if (valRec == null)
        throw new RplParsingException(RplStrings.KeyNotValue, new object[] { GetType().Name, childRecType });
      return valRec.Value;
    }

    /// <typeparam name="T">Type of the value.</typeparam>
    /// <param name="defaults">Default values.</param>
    /// <returns>Value of the given record type.</returns>
    /// <param name="container">Container rec where values are stoted.</param>
    /// <param name="childRecType">Rec type of searching record.</param>
    /// <param name="defValue">Value if no one record found.</param>
    public static T GetValue<T>(RplContainerRec container, RplContainerRec defaults, byte childRecType, T defValue)
    {
      // Looks up the container first, then defaults, then defValue. Either container may be null,
      // and a child present with the wrong value type still throws.
      T ret;
      if (container != null && container.TryGetValue(childRecType, out ret))
        return ret;
      if (defaults != null && defaults.TryGetValue(childRecType, out ret))
        return ret;
      return defValue;
    }

    /// <summary>
    /// The default terminator is 0xFF; subclasses override this to end their child run on another
    /// byte.
    /// </summary>
    protected virtual byte FinishCode
    {
      get { return c_RecType_Terminator; }
    }
    protected abstract RecTable Table { get; }
  }

  // ============================= RPL Recs ==================
  /// <summary>
  /// Version of the RPL stream.
  /// </summary>
  public class Version : RplRec
  {
    // Major version.
    public byte MajorVersion;
    // Minor version.
    public byte MinorVersion;
    // Build version.
    public int Build;

    protected override void Read(RplReader rr)
    {
      // 6 bytes: one for major, one for minor and four for the Int32 build.
      rr.CheckBytesEnough(6);

      MajorVersion = rr.ReadByte();
      MinorVersion = rr.ReadByte();
      Build = rr.ReadInt32();
    }

    public System.Version ToVersion()
    {
      return new System.Version(MajorVersion, MinorVersion, Build);
    }
  }

  // ============================= RPL Values ==================

  /// <summary>
  /// RPL rec as string.
  /// </summary>
  public class StringRec : RplValueRec<string>
  {
    protected override void Read(RplReader rr)
    {
      Value = rr.ReadString();
    }
  }

  /// <summary>
  /// RPL rec as datetime.
  /// </summary>
  public class DateTimeRec : RplValueRec<DateTime>
  {
    protected override void Read(RplReader rr)
    {
      // Non-positive tick counts in the stream become DateTime.MinValue.
      Value = rr.ReadDateTime();
    }
  }

  /// <summary>
  /// RPL rec as 64-bit integer.
  /// </summary>
  public class Int64Rec : RplValueRec<long>
  {
    protected override void Read(RplReader rr)
    {
      Value = rr.ReadInt64();
    }
  }

  /// <summary>
  /// RPL rec as 32-bit integer.
  /// </summary>
  public class Int32Rec : RplValueRec<int>
  {
    protected override void Read(RplReader rr)
    {
      Value = rr.ReadInt32();
    }
  }
  /// <summary>
  /// RPL rec as one byte.
  /// </summary>
  public class ByteRec : RplValueRec<byte>
  {
    /// <summary>
    /// <see cref="RplRec.Read"/>
    /// </summary>
    protected override void Read(RplReader rr)
    {
      Value = rr.ReadByte();
    }
  }

  /// <summary>
  /// RPL rec as single-precision type floating-pointn number.
  /// </summary>
  public class FloatRec : RplValueRec<float>
  {
    /// <summary>
    /// <see cref="RplRec.Read"/>
    /// </summary>
    protected override void Read(RplReader rr)
    {
      Value = rr.ReadFloat();
    }
  }

  /// <summary>
  /// RPL rec as color.
  /// </summary>
  public class ColorRec : RplValueRec<System.Windows.Media.Color>
  {
    /// <summary>
    /// Bad colour text never throws; it becomes transparent. "#FF8000" (7 chars) gives r=255,
    /// g=128, b=0 at full alpha. A 9-char value reads alpha first, so "#80FF0000" is
    /// half-transparent red. Other lengths, bad hex digits or unknown names all give transparent.
    /// </summary>
    protected override void Read(RplReader rr)
    {
      string strColor = rr.ReadString();
      if (string.IsNullOrEmpty(strColor))
      {
        Value = C1Colors.Transparent;
        return;
      }
      if (strColor.StartsWith("#"))
      {
        if (strColor.Length == 7)
        {
          byte r, g, b;
          if (byte.TryParse(strColor.Substring(1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out r)
            && byte.TryParse(strColor.Substring(3, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out g)
            && byte.TryParse(strColor.Substring(5, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out b))
          {
            Value = C1Colors.FromRgb(r, g, b);
          }
          else
          {
            Value = C1Colors.Transparent;
          }
          return;
        }
        else if (strColor.Length == 9)
        {
          byte a, r, g, b;
          if (byte.TryParse(strColor.Substring(1, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out a)
            && byte.TryParse(strColor.Substring(3, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out r)
            && byte.TryParse(strColor.Substring(5, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out g)
            && byte.TryParse(strColor.Substring(7, 2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out b))
          {
            Value = C1Colors.FromArgb(a, r, g, b);
          }
          else
          {
            Value = C1Colors.Transparent;
          }
          return;
        }
        Value = C1Colors.Transparent;
        return;
      }
      // Text without '#' is treated as a colour name.
      System.Windows.Media.Color col;
      if (!C1Colors.TryGetColorByName(strColor, out col))
      {
        Value = C1Colors.Transparent;
        return;
      }
      Value = col;
    }
  }
  /// <summary>
  /// RPL rec as enum.
  /// </summary>
  public class EnumRec<T> : RplValueRec<T> where T : struct
  {
    protected override void Read(RplReader rr)
    {
      // The underlying type of the enum decides how many bytes are read: 1 for byte, 4 for int.
      // Enums based on any other type throw NotSupportedException.
      Type type = Enum.GetUnderlyingType(typeof(T));
      if (type == typeof(byte))
      {
        // Boxing then unboxing to T works, because an enum unboxes from its underlying type.
        Value = (T)(object)rr.ReadByte();
      }
      else if (type == typeof(int))
      {
        Value = (T)(object)rr.ReadInt32();
      }
      else
      {
        throw new NotSupportedException();
      }
    }
  }

  /// <summary>
  /// RPL rec as array of bytes.
  /// </summary>
  public class BytesRec : RplValueRec<byte[]>
  {
    /// <summary>
    /// <see cref="RplRec.Read"/>
    /// </summary>
    protected override void Read(RplReader rr)
    {
      // The Int32 length prefix is checked for sign and against the remaining bytes before
      // reading. A corrupt length therefore fails with RplParsingException.
      int len = rr.ReadInt32();
      if (len < 0)
        throw new RplParsingException();
      rr.CheckBytesEnough(len);
      Value = rr.ReadBytes(len);
    }
  }

  // ============================= Container Recs ==================

  /// <summary>
  /// Report properties rec.
  /// </summary>
  public class ReportProperties : RplContainerRec
  {
    // Report description.
    public const int c_Description = 9;
    /// <summary>
    /// Property type bytes inside the report properties record; 50 is used for the whitespace flag.
    /// </summary>
    public const int c_Location = 10;
    public const int c_Language = 11;
    public const int c_ExecutionTime = 12;
    public const int c_Author = 13;
    public const int c_AutoRefresh = 14;
    public const int c_ReportName = 15;
    public const int c_ConsumeContainerWhiteSpace = 50;

    private static readonly RecTable s_Table;
    /// <summary>
    /// Each default is boxed as the exact type that Init later requests from GetValue.
    /// </summary>
    static ReportProperties()
    {
      RecTable t = new RecTable();
      t.Add(c_Description, () => new StringRec(), null);
      t.Add(c_Location, () => new StringRec(), null);
      t.Add(c_Language, () => new StringRec(), null);
      // DateTime.MinValue matches what ReadDateTime returns for a non-positive stored value.
      t.Add(c_ExecutionTime, () => new DateTimeRec(), DateTime.MinValue);
      t.Add(c_Author, () => new StringRec(), null);
      t.Add(c_AutoRefresh, () => new Int32Rec(), 0);
      t.Add(c_ReportName, () => new StringRec(), null);
      // Boxed as byte, because Init calls GetValue<byte> for this key.
      t.Add(c_ConsumeContainerWhiteSpace, () => new ByteRec(), (byte)0);
      s_Table = t;
    }
    protected override RecTable Table
    {
      get { return s_Table; }
    }
  }
  
  public class OffsetsArrayElement : RplRec
  {
    public long ReportState;
    public int Count;
    public long[] OffsetsPageContent;

    /// <summary>
    /// Reads an Int64 report-state offset, an Int32 count, and then Count Int64 page offsets.
    /// </summary>
    protected override void Read(RplReader rr)
    {
      ReportState = rr.ReadInt64();
      Count = rr.ReadInt32();
      // The upper bound is int.MaxValue / 8 = 268435455, so Count * sizeof(long) below cannot
      // overflow int.
      if (Count < 0 || Count > int.MaxValue / sizeof(long))
        throw new RplParsingException();
      rr.CheckBytesEnough(Count * sizeof(long));
      OffsetsPageContent = new long[Count];
      for (int i = 0; i < Count; i++)
      {
        OffsetsPageContent[i] = rr.ReadInt64();
      }
    }
  }
  /// <summary>
  /// Describes type and value od the positional size.
  /// </summary>
  public struct RplSize
  {
    private float m_Value;
    private RplSizeType m_Type;

    /// <summary>
    /// Zero points; TryParse also leaves this value in place whenever it fails.
    /// </summary>
    public static readonly RplSize Empty = new RplSize(0, RplSizeType.pt);
    public static readonly RplSize Def_1pt = new RplSize(1, RplSizeType.pt);
    public static readonly RplSize Def_FontSize = new RplSize(12, RplSizeType.pt);

    /// <summary>
    /// The array index is the numeric value of RplSizeType: TryParse casts the index to the enum
    /// and ToString indexes back, so the order must match the enum's.
    /// </summary>
    private static string[] m_Units = new string[5] { "pt", "pc", "in", "mm", "cm" };

    public RplSize(float value, RplSizeType type)
    {
      m_Value = value;
      m_Type = type;
    }

    public float Value
    {
      get { return m_Value; }
    }

    public RplSizeType Type
    {
      get { return m_Type; }
    }

    public bool IsZero()
    {
      return m_Value == 0;
    }

    /// <summary>
    /// Parses a string to the positional size
    /// </summary>
    /// <param name="s">String of the positional size.</param>
    /// <param name="value">Created positional size if the method returns <see langword="true"/>.</param>
    /// <returns><see langword="false"/> if error is ocurred while parsing; otherwise <see langword="true"/>.</returns>
    public static bool TryParse(string s, out RplSize value)
    {
      // Leading digits, '.' and ',' form the number, and the rest, trimmed, is the unit. "10.5pt"
      // splits into 10.5 and "pt" and returns true with type 0. A missing unit ("12"), a leading
      // sign or space, or an unknown unit returns false.
      value = RplSize.Empty;
      if (string.IsNullOrEmpty(s))
        return false;
      int i = 0;
      while (i < s.Length && (char.IsDigit(s, i) || s[i]=='.' || s[i]==','))
        i++;
      if (i >= s.Length)
        return false;
      if (!float.TryParse(s.Substring(0, i), System.Globalization.NumberStyles.Any,
        System.Globalization.CultureInfo.InvariantCulture, out value.m_Value))
        return false;
      string sSize = s.Substring(i).Trim();
      i = 0;
      while (i < m_Units.Length)
      {
        // Units match ignoring case, so "10PT" is accepted.
        if (string.Compare(m_Units[i], sSize, StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          value.m_Type = (RplSizeType)i;
          return true;
        }
        i++;
      }
      return false;
    }

    /// <summary>
    /// Returns the string for the positional size.
    /// </summary>
    /// <returns>The string for the positional size</returns>
    public override string ToString()
    {
      // Writes an invariant number with the unit directly after it, so 10.5 inches gives "10.5in",
      // which TryParse reads back.
      return m_Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + m_Units[(int)m_Type];
    }
  }
  /// <summary>
  /// RPL rec as positional size.
  /// </summary>
  public class RplSizeRec : RplValueRec<RplSize>
  {
    protected override void Read(RplReader rr)
    {
      string strSize = rr.ReadString();
      // Parsing writes straight into the Value field. Text that is not a valid size throws, with
      // the text in the message.
      if (!RplSize.TryParse(strSize, out Value))
      {
        throw new RplParsingException(RplStrings.KeyWrongSize, new object[] { strSize });
      }
    }
  }

  /// <summary>
  /// RPL rec as bounds.
  /// </summary>
  public class ImageConsolidationOffsetsRec : RplValueRec<Rect>
  {
    /// <summary>
    /// Reads four Int32 values, 16 bytes in all, in the order x, y, width, height. WPF's Rect
    /// throws ArgumentException for a negative width or height.
    /// </summary>
    protected override void Read(RplReader rr)
    {
      int x, y, width, height;
      x = rr.ReadInt32();
      y = rr.ReadInt32();
      width = rr.ReadInt32();
      height = rr.ReadInt32();
      Value = new Rect(x, y, width, height);
    }
  }
  /// <summary>
  /// RPL rec of the image data.
  /// </summary>
  public class InlineSharedImageDataProperties : RplContainerRec
  {
    public const byte c_ImageMimeType = 0;
    public const byte c_ImageName = 1;
    public const byte c_ImageData = 2;
    public const byte c_Width = 3;
    public const byte c_Height = 4;
    public const byte c_HorizontalResolution = 5;
    public const byte c_VerticalResolution = 6;
    public const byte c_RawFormat = 7;

    /// <summary>
    /// Protected so derived records can reuse or extend these entries.
    /// </summary>
    protected static readonly RecTable ChildTable;

    static InlineSharedImageDataProperties()
    {
      RecTable t = new RecTable();
      t.Add(c_ImageMimeType, () => new StringRec(), string.Empty);
      t.Add(c_ImageName, () => new StringRec(), string.Empty);
      t.Add(c_ImageData, () => new BytesRec(), null);
      t.Add(c_Width, () => new Int32Rec(), 0);
      t.Add(c_Height, () => new Int32Rec(), 0);
      t.Add(c_HorizontalResolution, () => new FloatRec(), 0f);
      t.Add(c_VerticalResolution, () => new FloatRec(), 0f);
      // An image whose record has no raw format child reports BMP through GetValue.
      t.Add(c_RawFormat, () => new EnumRec<ImageRawFormat>(), ImageRawFormat.BMP);
      ChildTable = t;
    }

    protected override RecTable Table
    {
      get { return ChildTable; }
    }

    protected override void Read(RplReader rr)
    {
      base.Read(rr);
    }
  }
}
