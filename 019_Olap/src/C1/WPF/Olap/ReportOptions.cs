namespace C1.WPF.Olap
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using C1.WPF.FlexGrid;
  using System.Xml;

  /// <summary>
  /// Defines properties that determine how the pivot report should be printed.
  /// </summary>
  public class ReportOptions
  {
    #region ** fields
    /// <summary>
    /// In device-independent units (1/96 inch). WriteXml stores the margins as hundredths of an
    /// inch.
    /// </summary>
    Thickness _margins;
    Thickness _padding;
    string _footerLeft;
    string _footerCenter;
    string _footerRight;
    string _headerLeft;
    string _headerCenter;
    string _headerRight;
    bool _showHeaderSep;
    bool _showFooterSep;
    bool _includeGrid;
    bool _includeChart;
    bool _includeRawData;
    ScaleMode _gridScale;
    ScaleMode _chartScale;
    ScaleMode _rawDataScale;
    #endregion

    #region ** public members

    /// <summary>
    /// Gets or sets a <see cref="Thickness"/> value that determines the page margins.
    /// </summary>
    public Thickness Margin
    {
      get { return _margins; }
      set { _margins = value; }
    }

    /// <summary>
    /// Gets or sets a <see cref="Thickness"/> value that determines the padding between report items.
    /// </summary>
    public Thickness Padding
    {
      get{ return _padding;}
      set{ _padding = value;}
    }
    
    /// <summary>
    /// Gets or sets the text displayed down at the left corner of the page.
    /// </summary>
    public string FooterLeft
    {
      get { return _footerLeft; }
      set { _footerLeft = value; }
    }

    /// <summary>
    /// Gets or sets the text displayed down at the center of the page.
    /// </summary>
    public string FooterCenter
    {
      get { return _footerCenter; }
      set { _footerCenter = value; }
    }

    /// <summary>
    /// Gets or sets the text displayed down at the right corner of the page.
    /// </summary>
    public string FooterRight
    {
      get { return _footerRight; }
      set { _footerRight = value; }
    }

    /// <summary>
    /// Gets or sets the text displayed up at the left corner of the page.
    /// </summary>
    public string HeaderLeft
    {
      get { return _headerLeft; }
      set { _headerLeft = value; }
    }

    /// <summary>
    /// Gets or sets the text displayed up at the center of the page.
    /// </summary>
    public string HeaderCenter
    {
      get { return _headerCenter; }
      set { _headerCenter = value; }
    }

    /// <summary>
    /// Gets or sets the text displayed up at the right corner of the page.
    /// </summary>
    public string HeaderRight
    {
      get { return _headerRight; }
      set { _headerRight = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines whether to show a separator line at the top of the page.
    /// </summary>
    public bool ShowHeaderSeparator
    {
      get { return _showHeaderSep; }
      set { _showHeaderSep = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines whether to show a separator line at the bottom of the page.
    /// </summary>
    public bool ShowFooterSeparator
    {
      get { return _showFooterSep; }
      set { _showFooterSep = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines whether the print connector should include a grid in the output.
    /// </summary>
    public bool IncludeGrid
    {
      get { return _includeGrid; }
      set { _includeGrid = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines whether the print connector should include a chart in the output.
    /// </summary>
    public bool IncludeChart
    {
      get { return _includeChart; }
      set { _includeChart = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines whether the print connector should include the raw data in the output.
    /// </summary>
    public bool IncludeRawData
    {
      get { return _includeRawData; }
      set { _includeRawData = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines how the print connector should scale the grid to fit the page.
    /// </summary>
    public ScaleMode GridScale
    {
      get { return _gridScale; }
      set { _gridScale = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines how the print connector should scale the chart to fit the page.
    /// </summary>
    public ScaleMode ChartScale
    {
      get { return _chartScale; }
      set { _chartScale = value; }
    }

    /// <summary>
    /// Gets or sets a value that determines how the print connector should scale the raw data to fit the page.
    /// </summary>
    public ScaleMode RawDataScale
    {
      get { return _rawDataScale; }
      set { _rawDataScale = value; }
    }
    #endregion

    #region ** Save/restore

    /// <summary>
    /// Writes the settings to a XmlWriter object.
    /// </summary>
    /// <param name="xw">The <see cref="XmlWriter"/> to write to.</param>
    public void WriteXml(XmlWriter xw)
    {
      // These element and attribute names must match the cases in ReadXml for the settings to be
      // restored.
      xw.WriteStartElement("C1OlapPrintDocument");
      WriteHeader(xw, "Header", HeaderLeft, HeaderCenter, HeaderRight, ShowHeaderSeparator);
      WriteHeader(xw, "Footer", FooterLeft, FooterCenter, FooterRight, ShowFooterSeparator);
      xw.WriteStartElement("Grid");
      // Booleans are written by bool.ToString as "True" or "False".
      xw.WriteAttributeString("ShowGrid", IncludeGrid.ToString());
      // The ScaleMode is stored as its integer value, so renumbering the enum changes the meaning
      // of saved files.
      xw.WriteAttributeString("GridOptions", ((int)GridScale).ToString());
      xw.WriteEndElement();

      xw.WriteStartElement("Chart");
      xw.WriteAttributeString("ShowChart", IncludeChart.ToString());
      // For the chart only a fill-page flag is stored. On reading, any mode other than ActualSize
      // comes back as SinglePage.
      xw.WriteAttributeString("ChartFillsPage", (ChartScale != ScaleMode.ActualSize).ToString());
      xw.WriteEndElement();

      xw.WriteStartElement("RawData");
      xw.WriteAttributeString("ShowRawData", IncludeRawData.ToString());
      xw.WriteAttributeString("RawDataOptions", ((int)RawDataScale).ToString());
      xw.WriteEndElement();

      // WPF uses 96 DPI for everything (1 inch = 96).
      Thickness m = Margin;
      // Invariant culture keeps the number formatting independent of the current culture.
      var NI = CultureInfo.InvariantCulture;
      xw.WriteStartElement("PageSettings");
      // Dividing by 0.96 turns 1/96 inch into 1/100 inch, and the int cast truncates. Example: 50
      // gives 52 (52.08), which reads back as 49.92.
      xw.WriteAttributeString("Margins", string.Format(NI, "{0},{1},{2},{3}",
        (int)(m.Left / 0.96),
        (int)(m.Right / 0.96),
        (int)(m.Top / 0.96),
        (int)(m.Bottom / 0.96)));
      xw.WriteEndElement();

      xw.WriteEndElement();
    }
    /// <summary>
    /// The left, center and right texts are joined with tabs into one Text attribute, which ReadXml
    /// splits on tab.
    /// </summary>
    private void WriteHeader(XmlWriter xw, String name, String left, String center, String right, bool separator)
    {
      // Null parts format as empty. The tabs stay, so an empty left or centre part keeps the
      // others in their places; only when all three parts are empty is the text left out.
      String txt = string.Format("{0}\t{1}\t{2}", left, center, right);
      xw.WriteStartElement(name);
      // An absent Text attribute reads back as three empty strings.
      if (!string.IsNullOrEmpty(txt.Trim()))
      {
        xw.WriteAttributeString("Text", txt);
      }
      // Written even when there is no text.
      xw.WriteAttributeString("Separator", separator.ToString());
      xw.WriteEndElement();
    }

    /// <summary>
    /// Reads the settings from a XmlReader object.
    /// </summary>
    /// <param name="xr">The <see cref="XmlReader"/> to read from.</param>
    public void ReadXml(XmlReader xr)
    {
      // Scans forward from the current position until EOF or the closing C1OlapPrintDocument tag.
      // Elements with other names are ignored, and settings that are not found keep their current
      // values.
      while (!xr.EOF)
      {
        if (xr.NodeType == XmlNodeType.Element)
        {
          switch (xr.Name)
          {
            case "Header":
              // With no Text attribute, Split yields one empty element, so h[0] always exists.
              var h = XmlAttributeReader.GetStringAttribute(xr, "Text", string.Empty).Split('\t');
              HeaderLeft = h[0];
              HeaderCenter = h.Length > 1 ? h[1] : string.Empty;
              HeaderRight = h.Length > 2 ? h[2] : string.Empty;
              ShowHeaderSeparator = XmlAttributeReader.GetBoolAttribute(xr, "Separator", false);
              break;
            case "Footer":
              var f = XmlAttributeReader.GetStringAttribute(xr, "Text", string.Empty).Split('\t');
              FooterLeft = f[0];
              FooterCenter = f.Length > 1 ? f[1] : string.Empty;
              FooterRight = f.Length > 2 ? f[2] : string.Empty;
              ShowFooterSeparator = XmlAttributeReader.GetBoolAttribute(xr, "Separator", false);
              break;
            case "Grid":
              // When an attribute is missing the grid is shown, while raw data defaults to hidden.
              IncludeGrid = XmlAttributeReader.GetBoolAttribute(xr, "ShowGrid", true);
              // A failure while reading the attribute leaves GridScale as it was.
              try
              {
                GridScale = (ScaleMode)(XmlAttributeReader.GetIntAttribute(xr, "GridOptions", (int)ScaleMode.PageWidth));
              }
              catch { }
              break;
            case "Chart":
              IncludeChart = XmlAttributeReader.GetBoolAttribute(xr, "ShowChart", true);
              // A missing ChartFillsPage means SinglePage.
              ChartScale = XmlAttributeReader.GetBoolAttribute(xr, "ChartFillsPage", true) ? ScaleMode.SinglePage : ScaleMode.ActualSize;
              break;
            case "RawData":
              IncludeRawData = XmlAttributeReader.GetBoolAttribute(xr, "ShowRawData", false);
              try
              {
                RawDataScale = (ScaleMode)XmlAttributeReader.GetIntAttribute(xr, "RawDataOptions", (int)ScaleMode.PageWidth);
              }
              catch { }
              break;
            case "PageSettings":
              // With the null default, a missing Margins attribute makes Split throw. Fewer than
              // four parts, or a non-integer part, throws while parsing. In every case the catch
              // leaves Margin unchanged.
              try
              {
                var dims = XmlAttributeReader.GetStringAttribute(xr, "Margins", null).Split(',');
                // WPF uses 96 DPI for everything (1 inch = 96). Stored as left,right,top,bottom.
                Margin = new Thickness(int.Parse(dims[0]) * 0.96,
                  int.Parse(dims[2]) * 0.96,
                  int.Parse(dims[1]) * 0.96,
                  int.Parse(dims[3]) * 0.96);
              }
              catch { }
              break;
          }
        }
        // The loop stops before Read, so the caller's reader is left positioned on this end
        // element.
        if (xr.NodeType == XmlNodeType.EndElement && xr.Name == "C1OlapPrintDocument")
        {
          break;
        }
        xr.Read();
      }
    }
    #endregion
  }
}
