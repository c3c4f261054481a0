/*
 * Wraps a Shape2 data object in an RTF document node and converts between that object and the RTF
 * shape property bag. ShapeType picks the concrete Shape2 class and carries the common settings
 * across when the kind changes. Geometry, line, fill and text properties either delegate to the
 * current Shape2 or keep values in local fields. ReadRtf collects "sp" properties, paragraphs and
 * shape text into the node and applies the collected bag through the ShapeProperties setter only
 * when the shape's closing group is reached. WriteRtf asks the ShapeProperties getter for a fresh
 * bag built from the current state and writes it with the shape id and any child text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

#nullable disable
/// <summary>
/// 形状を定義するクラスを表します。
/// </summary>
internal class Shape : RtfNode2, Canvas2
{
  /// <summary>
  /// The current data object behind most properties. The ShapeType setter replaces it with a new
  /// instance, so a reference taken before a kind change points to the old data. It is null only
  /// between Initialize and the ShapeType assignment in the kind-based constructor.
  /// </summary>
  private Shape2 shapeData;
  /// <summary>
  /// Cached wrapper for an image shape's picture, created on first read of Picture unless a value
  /// was assigned first.
  /// </summary>
  private ShapeBlip picture;
  /// <summary>
  /// Id written as "shplid". It comes from the shared counter in Initialize, and ReadRtf replaces
  /// it with the id read from input.
  /// </summary>
  private int shapeLid;
  private bool flipH;
  private bool flipV;
  private int shapePath;
  private bool fillOk;
  private bool filled;
  private bool arrowheadsOk;
  private bool layoutInCell;
  private bool lineEndArrowhead;
  private bool recolorFillAsPicture;
  private bool useShapeAnchor;
  private bool line;
  private bool lineOk = false;
  private bool lockText;
  private bool shadowOk;
  private bool threeDOk;
  private bool noFillHitTest;
  private bool preferRelativeResize;
  /// <summary>
  /// Starts at 65535 in Initialize. ShapeProperties writes "lTxid" only for values above 65535, so
  /// the default is never written.
  /// </summary>
  private int textId;
  private bool fitShapeToText;
  private float geoRight;
  private float geoBottom;
  private float adjustValue;
  /// <summary>
  /// Point data used only when the data object is not a TableShape or its Cells array is null.
  /// </summary>
  private int[,] vertices;
  /// <summary>
  /// Segment data used only when the data object is not a TableShape or its ColumnWidths array is
  /// null.
  /// </summary>
  private int[] segmentInfo;
  /// <summary>
  /// Explicit link target. When it is null or empty, HyperlinkTarget falls back to the data
  /// object's Text.
  /// </summary>
  private string hyperlinkTarget;

  /// <summary>
  /// Creates a node whose data is a new TableShape, the same kind Reset returns to.
  /// </summary>
  internal Shape(RtfNode2 parent)
    : this(parent, ShapeKind.Table)
  {
  }

  internal Shape(RtfNode2 parent, Shape2 shape)
    : base(parent)
  {
    // The check runs before Initialize, so a null argument throws before the shared id counter is
    // advanced.
    if (shape == null)
      throw new ArgumentNullException(nameof (shape));
    this.shapeData = shape;
    // Initialize runs while shapeData already holds the given object. Its AutoFit = false
    // therefore sets IsResizable to false on a GroupShape2 that is passed in.
    this.Initialize();
    // The passed object is attached to this node after initialization; the ShapeType setter does
    // the same for objects it creates.
    this.shapeData.Owner = this;
  }

  internal Shape(RtfNode2 parent, ShapeKind kind)
    : base(parent)
  {
    // shapeData is still null here, so the AutoFit assignment inside Initialize returns without
    // effect. The created data keeps whatever IsResizable its own class starts with.
    this.Initialize();
    // Because no old data exists, the setter skips the property copy and only creates and attaches
    // the new instance.
    this.ShapeType = kind;
  }

  private void Initialize()
  {
    // Pre-increments the static counter shared with ShapeGroup. If the counter holds 41, this
    // shape gets 42 and the next shape gets 43. Reset calls this again, so a reset shape receives
    // a new id.
    this.shapeLid = ++ShapeGroup.NextShapeId;
    this.layoutInCell = true;
    this.arrowheadsOk = true;
    this.line = true;
    this.preferRelativeResize = true;
    // 65535 is the largest value that ShapeProperties still treats as no text id.
    this.textId = ushort.MaxValue;
    // Has an effect only when shapeData is already a GroupShape2, as with the constructor that
    // takes a Shape2.
    this.AutoFit = false;
  }

  /// <summary>
  /// 図形の種類を指定します。
  /// </summary>
  internal ShapeKind ShapeType
  {
    get => this.shapeData.Kind;
    set
    {
      // Setting the kind the data already has keeps the same instance and all of its state. The
      // null test lets the first assignment from the kind-based constructor get through.
      if (this.shapeData != null && this.shapeData.Kind == value)
        return;
      Shape2 shape = null;
      // Each kind creates a fresh, default instance of its class; the shared settings are copied
      // over below. A kind without a case leaves shape null.
      switch (value)
      {
        case ShapeKind.Table:
          shape = (Shape2) new TableShape();
          break;
        case ShapeKind.Pair12:
          shape = (Shape2) new PairShape12();
          break;
        case ShapeKind.DelayedPair:
          shape = (Shape2) new DelayedPairShape();
          break;
        case ShapeKind.Pair13:
          shape = (Shape2) new PairShape13();
          break;
        case ShapeKind.Pair14:
          shape = (Shape2) new PairShape14();
          break;
        case ShapeKind.Pair15:
          shape = (Shape2) new PairShape15();
          break;
        case ShapeKind.Pair16:
          shape = (Shape2) new PairShape16();
          break;
        case ShapeKind.Pair17:
          shape = (Shape2) new PairShape17();
          break;
        case ShapeKind.Pair18:
          shape = (Shape2) new PairShape18();
          break;
        case ShapeKind.Pair19:
          shape = (Shape2) new PairShape19();
          break;
        case ShapeKind.Pair20:
          shape = (Shape2) new PairShape20();
          break;
        case ShapeKind.OpacityPair:
          shape = (Shape2) new OpacityPairShape();
          break;
        case ShapeKind.Pair21:
          shape = (Shape2) new PairShape21();
          break;
        case ShapeKind.Pair22:
          shape = (Shape2) new PairShape22();
          break;
        case ShapeKind.Pair23:
          shape = (Shape2) new PairShape23();
          break;
        case ShapeKind.Pair24:
          shape = (Shape2) new PairShape24();
          break;
        case ShapeKind.Pair25:
          shape = (Shape2) new PairShape25();
          break;
        case ShapeKind.Pair26:
          shape = (Shape2) new PairShape26();
          break;
        case ShapeKind.Pair27:
          shape = (Shape2) new PairShape27();
          break;
        case ShapeKind.GridOpacityPair:
          shape = (Shape2) new GridOpacityPairShape();
          break;
        case ShapeKind.StyledPair01:
          shape = (Shape2) new StyledPairShape01();
          break;
        case ShapeKind.Pair28:
          shape = (Shape2) new PairShape28();
          break;
        case ShapeKind.Pair29:
          shape = (Shape2) new PairShape29();
          break;
        case ShapeKind.Pair30:
          shape = (Shape2) new PairShape30();
          break;
        case ShapeKind.Text1:
          shape = (Shape2) new TextShape1();
          break;
        case ShapeKind.Text22:
          shape = (Shape2) new TextShape22();
          break;
        case ShapeKind.Text3:
          shape = (Shape2) new TextShape3();
          break;
        case ShapeKind.Text4:
          shape = (Shape2) new TextShape4();
          break;
        case ShapeKind.Text5:
          shape = (Shape2) new TextShape5();
          break;
        case ShapeKind.Text6:
          shape = (Shape2) new TextShape6();
          break;
        case ShapeKind.Text7:
          shape = (Shape2) new TextShape7();
          break;
        case ShapeKind.Text8:
          shape = (Shape2) new TextShape8();
          break;
        case ShapeKind.PointPair23:
          shape = (Shape2) new PointPairShape23();
          break;
        case ShapeKind.PointPair24:
          shape = (Shape2) new PointPairShape24();
          break;
        case ShapeKind.PointPair25:
          shape = (Shape2) new PointPairShape25();
          break;
        case ShapeKind.PointPair26:
          shape = (Shape2) new PointPairShape26();
          break;
        case ShapeKind.PointPair27:
          shape = (Shape2) new PointPairShape27();
          break;
        case ShapeKind.PointPair28:
          shape = (Shape2) new PointPairShape28();
          break;
        case ShapeKind.PointPair29:
          shape = (Shape2) new PointPairShape29();
          break;
        case ShapeKind.PointPair30:
          shape = (Shape2) new PointPairShape30();
          break;
        case ShapeKind.PointPair31:
          shape = (Shape2) new PointPairShape31();
          break;
        case ShapeKind.Cloud:
          shape = (Shape2) new CloudShape();
          break;
        case ShapeKind.Chevron:
          shape = (Shape2) new ChevronShape();
          break;
        case ShapeKind.Diamond:
          shape = (Shape2) new DiamondShape();
          break;
        case ShapeKind.Parallelogram:
          shape = (Shape2) new ParallelogramShape();
          break;
        case ShapeKind.Trapezoid:
          shape = (Shape2) new TrapezoidShape();
          break;
        case ShapeKind.PointPair01:
          shape = (Shape2) new PointPairShape01();
          break;
        case ShapeKind.PointPair02:
          shape = (Shape2) new PointPairShape02();
          break;
        case ShapeKind.PointPair03:
          shape = (Shape2) new PointPairShape03();
          break;
        case ShapeKind.PointPair04:
          shape = (Shape2) new PointPairShape04();
          break;
        case ShapeKind.PointPair05:
          shape = (Shape2) new PointPairShape05();
          break;
        case ShapeKind.PointPair06:
          shape = (Shape2) new PointPairShape06();
          break;
        case ShapeKind.PointPair07:
          shape = (Shape2) new PointPairShape07();
          break;
        case ShapeKind.PointPair162:
          shape = (Shape2) new PointPairShape162();
          break;
        case ShapeKind.PointPair172:
          shape = (Shape2) new PointPairShape172();
          break;
        case ShapeKind.Pair31:
          shape = (Shape2) new PairShape31();
          break;
        case ShapeKind.Pair32:
          shape = (Shape2) new PairShape32();
          break;
        case ShapeKind.Pair33:
          shape = (Shape2) new PairShape33();
          break;
        case ShapeKind.Pair34:
          shape = (Shape2) new PairShape34();
          break;
        case ShapeKind.Pair35:
          shape = (Shape2) new PairShape35();
          break;
        case ShapeKind.Pair36:
          shape = (Shape2) new PairShape36();
          break;
        case ShapeKind.PointPair08:
          shape = (Shape2) new PointPairShape08();
          break;
        case ShapeKind.PointPair09:
          shape = (Shape2) new PointPairShape09();
          break;
        case ShapeKind.PointPair10:
          shape = (Shape2) new PointPairShape10();
          break;
        case ShapeKind.Pair37:
          shape = (Shape2) new PairShape37();
          break;
        case ShapeKind.Pair38:
          shape = (Shape2) new PairShape38();
          break;
        case ShapeKind.Diagonal:
          shape = (Shape2) new DiagonalShape();
          break;
        case ShapeKind.Elbow:
          shape = (Shape2) new ElbowShape();
          break;
        case ShapeKind.Freehand:
          shape = (Shape2) new FreehandShape();
          break;
        case ShapeKind.Grid:
          shape = (Shape2) new GridShape();
          break;
        case ShapeKind.Hook:
          shape = (Shape2) new HookShape();
          break;
        case ShapeKind.Pair39:
          shape = (Shape2) new PairShape39();
          break;
        case ShapeKind.Pair40:
          shape = (Shape2) new PairShape40();
          break;
        case ShapeKind.Pair41:
          shape = (Shape2) new PairShape41();
          break;
        case ShapeKind.Pair42:
          shape = (Shape2) new PairShape42();
          break;
        case ShapeKind.Image2:
          shape = (Shape2) new ImageShape2();
          break;
        case ShapeKind.Image:
          shape = (Shape2) new ImageShape();
          break;
        case ShapeKind.PointPair11:
          shape = (Shape2) new PointPairShape11();
          break;
        case ShapeKind.PointPair12:
          shape = (Shape2) new PointPairShape12();
          break;
        case ShapeKind.PointPair13:
          shape = (Shape2) new PointPairShape13();
          break;
        case ShapeKind.PointPair14:
          shape = (Shape2) new PointPairShape14();
          break;
        case ShapeKind.PointPair15:
          shape = (Shape2) new PointPairShape15();
          break;
        case ShapeKind.PointPair16:
          shape = (Shape2) new PointPairShape16();
          break;
        case ShapeKind.PointPair17:
          shape = (Shape2) new PointPairShape17();
          break;
        case ShapeKind.Pair43:
          shape = (Shape2) new PairShape43();
          break;
        case ShapeKind.Pair44:
          shape = (Shape2) new PairShape44();
          break;
        case ShapeKind.PointPair1:
          shape = (Shape2) new PointPairShape1();
          break;
        case ShapeKind.PointPair2:
          shape = (Shape2) new PointPairShape2();
          break;
        case ShapeKind.PointPair3:
          shape = (Shape2) new PointPairShape3();
          break;
        case ShapeKind.Label:
          shape = (Shape2) new LabelShape();
          break;
        case ShapeKind.Line2:
          shape = (Shape2) new LineShape2();
          break;
        case ShapeKind.Note:
          shape = (Shape2) new NoteShape();
          break;
        case ShapeKind.PointPair4:
          shape = (Shape2) new PointPairShape4();
          break;
        case ShapeKind.Oval2:
          shape = (Shape2) new OvalShape2();
          break;
        case ShapeKind.Path:
          shape = (Shape2) new PathShape();
          break;
        case ShapeKind.PointPair5:
          shape = (Shape2) new PointPairShape5();
          break;
        case ShapeKind.PointPair6:
          shape = (Shape2) new PointPairShape6();
          break;
        case ShapeKind.PointPair7:
          shape = (Shape2) new PointPairShape7();
          break;
        case ShapeKind.PointPair8:
          shape = (Shape2) new PointPairShape8();
          break;
        case ShapeKind.Pie:
          shape = (Shape2) new PieShape();
          break;
        case ShapeKind.RoundRect:
          shape = (Shape2) new RoundRectShape();
          break;
        case ShapeKind.Square:
          shape = (Shape2) new SquareShape();
          break;
        case ShapeKind.Star:
          shape = (Shape2) new StarShape();
          break;
        case ShapeKind.TextBox2:
          shape = (Shape2) new TextBoxShape2();
          break;
        case ShapeKind.Triangle:
          shape = (Shape2) new TriangleShape();
          break;
        case ShapeKind.Wedge:
          shape = (Shape2) new WedgeShape();
          break;
        case ShapeKind.PointPair18:
          shape = (Shape2) new PointPairShape18();
          break;
        case ShapeKind.PointPair182:
          shape = (Shape2) new PointPairShape182();
          break;
        case ShapeKind.PointPair192:
          shape = (Shape2) new PointPairShape192();
          break;
        case ShapeKind.PointPair34:
          shape = (Shape2) new PointPairShape34();
          break;
        case ShapeKind.PointPair35:
          shape = (Shape2) new PointPairShape35();
          break;
        case ShapeKind.PointPair36:
          shape = (Shape2) new PointPairShape36();
          break;
        case ShapeKind.PointPair37:
          shape = (Shape2) new PointPairShape37();
          break;
        case ShapeKind.PointPair38:
          shape = (Shape2) new PointPairShape38();
          break;
        case ShapeKind.PointPair39:
          shape = (Shape2) new PointPairShape39();
          break;
        case ShapeKind.PointPair40:
          shape = (Shape2) new PointPairShape40();
          break;
        case ShapeKind.PointPair41:
          shape = (Shape2) new PointPairShape41();
          break;
        case ShapeKind.PointPair42:
          shape = (Shape2) new PointPairShape42();
          break;
        case ShapeKind.PointPair43:
          shape = (Shape2) new PointPairShape43();
          break;
        case ShapeKind.PointPair32:
          shape = (Shape2) new PointPairShape32();
          break;
        case ShapeKind.PointPair45:
          shape = (Shape2) new PointPairShape45();
          break;
        case ShapeKind.PointPair46:
          shape = (Shape2) new PointPairShape46();
          break;
        case ShapeKind.PointPair47:
          shape = (Shape2) new PointPairShape47();
          break;
        case ShapeKind.PointPair48:
          shape = (Shape2) new PointPairShape48();
          break;
        case ShapeKind.PointPair49:
          shape = (Shape2) new PointPairShape49();
          break;
        case ShapeKind.Pair01:
          shape = (Shape2) new PairShape01();
          break;
        case ShapeKind.Pair02:
          shape = (Shape2) new PairShape02();
          break;
        case ShapeKind.Pair03:
          shape = (Shape2) new PairShape03();
          break;
        case ShapeKind.Pair04:
          shape = (Shape2) new PairShape04();
          break;
        case ShapeKind.Pair05:
          shape = (Shape2) new PairShape05();
          break;
        case ShapeKind.Pair06:
          shape = (Shape2) new PairShape06();
          break;
        case ShapeKind.Pair07:
          shape = (Shape2) new PairShape07();
          break;
        case ShapeKind.Pair08:
          shape = (Shape2) new PairShape08();
          break;
        case ShapeKind.Pair09:
          shape = (Shape2) new PairShape09();
          break;
        case ShapeKind.Pair10:
          shape = (Shape2) new PairShape10();
          break;
        case ShapeKind.Text9:
          shape = (Shape2) new TextShape9();
          break;
        case ShapeKind.Text10:
          shape = (Shape2) new TextShape10();
          break;
        case ShapeKind.Text11:
          shape = (Shape2) new TextShape11();
          break;
        case ShapeKind.Text12:
          shape = (Shape2) new TextShape12();
          break;
        case ShapeKind.Text13:
          shape = (Shape2) new TextShape13();
          break;
        case ShapeKind.Text14:
          shape = (Shape2) new TextShape14();
          break;
        case ShapeKind.Text15:
          shape = (Shape2) new TextShape15();
          break;
        case ShapeKind.Text16:
          shape = (Shape2) new TextShape16();
          break;
        case ShapeKind.Text17:
          shape = (Shape2) new TextShape17();
          break;
        case ShapeKind.Text18:
          shape = (Shape2) new TextShape18();
          break;
        case ShapeKind.PointPairVariant1:
          shape = (Shape2) new PointPairVariant1();
          break;
        case ShapeKind.PointPairVariant2:
          shape = (Shape2) new PointPairVariant2();
          break;
        case ShapeKind.PointPairVariant3:
          shape = (Shape2) new PointPairVariant3();
          break;
        case ShapeKind.PointPairVariant4:
          shape = (Shape2) new PointPairVariant4();
          break;
        case ShapeKind.PointPairVariant5:
          shape = (Shape2) new PointPairVariant5();
          break;
        case ShapeKind.PointPairVariant6:
          shape = (Shape2) new PointPairVariant6();
          break;
        case ShapeKind.PointPairVariant7:
          shape = (Shape2) new PointPairVariant7();
          break;
        case ShapeKind.PointPairVariant8:
          shape = (Shape2) new PointPairVariant8();
          break;
        case ShapeKind.PointPairVariant9:
          shape = (Shape2) new PointPairVariant9();
          break;
        case ShapeKind.PointPairVariant10:
          shape = (Shape2) new PointPairVariant10();
          break;
        case ShapeKind.PointPairVariant11:
          shape = (Shape2) new PointPairVariant11();
          break;
        case ShapeKind.PointPairVariant12:
          shape = (Shape2) new PointPairVariant12();
          break;
        case ShapeKind.PointPairVariant13:
          shape = (Shape2) new PointPairVariant13();
          break;
        case ShapeKind.PointPairVariant14:
          shape = (Shape2) new PointPairVariant14();
          break;
        case ShapeKind.PointPairVariant15:
          shape = (Shape2) new PointPairVariant15();
          break;
        case ShapeKind.PointPairVariant16:
          shape = (Shape2) new PointPairVariant16();
          break;
        case ShapeKind.PointPairVariant17:
          shape = (Shape2) new PointPairVariant17();
          break;
        case ShapeKind.PointPairVariant18:
          shape = (Shape2) new PointPairVariant18();
          break;
        case ShapeKind.PointPairVariant19:
          shape = (Shape2) new PointPairVariant19();
          break;
        case ShapeKind.PointPairVariant20:
          shape = (Shape2) new PointPairVariant20();
          break;
        case ShapeKind.PointPairVariant21:
          shape = (Shape2) new PointPairVariant21();
          break;
        case ShapeKind.PointPairVariant22:
          shape = (Shape2) new PointPairVariant22();
          break;
        case ShapeKind.PointPairVariant23:
          shape = (Shape2) new PointPairVariant23();
          break;
        case ShapeKind.PointPairVariant24:
          shape = (Shape2) new PointPairVariant24();
          break;
        case ShapeKind.PointPairVariant25:
          shape = (Shape2) new PointPairVariant25();
          break;
        case ShapeKind.PointPairVariant26:
          shape = (Shape2) new PointPairVariant26();
          break;
        case ShapeKind.PointPairVariant27:
          shape = (Shape2) new PointPairVariant27();
          break;
        case ShapeKind.PointPairVariant28:
          shape = (Shape2) new PointPairVariant28();
          break;
        case ShapeKind.PointPairVariant29:
          shape = (Shape2) new PointPairVariant29();
          break;
        case ShapeKind.PointPairVariant30:
          shape = (Shape2) new PointPairVariant30();
          break;
        case ShapeKind.Pair11:
          shape = (Shape2) new PairShape11();
          break;
        case ShapeKind.PointPair33:
          shape = (Shape2) new PointPairShape33();
          break;
        case ShapeKind.PointPair19:
          shape = (Shape2) new PointPairShape19();
          break;
        case ShapeKind.PointPair20:
          shape = (Shape2) new PointPairShape20();
          break;
        case ShapeKind.PointPair21:
          shape = (Shape2) new PointPairShape21();
          break;
        case ShapeKind.PointPair22:
          shape = (Shape2) new PointPairShape22();
          break;
        case ShapeKind.Zigzag:
          shape = (Shape2) new ZigzagShape();
          break;
        case ShapeKind.PointPair9:
          shape = (Shape2) new PointPairShape9();
          break;
        case ShapeKind.PointPair102:
          shape = (Shape2) new PointPairShape102();
          break;
        case ShapeKind.PointPair112:
          shape = (Shape2) new PointPairShape112();
          break;
        case ShapeKind.PointPair122:
          shape = (Shape2) new PointPairShape122();
          break;
        case ShapeKind.PointPair132:
          shape = (Shape2) new PointPairShape132();
          break;
        case ShapeKind.PointPair142:
          shape = (Shape2) new PointPairShape142();
          break;
        case ShapeKind.Line:
          shape = (Shape2) new LineShape();
          break;
        case ShapeKind.Arrow:
          shape = (Shape2) new ArrowShape();
          break;
        case ShapeKind.Curve:
          shape = (Shape2) new CurveShape();
          break;
        case ShapeKind.Polygon:
          shape = (Shape2) new PolygonShape();
          break;
        case ShapeKind.Rectangle:
          shape = (Shape2) new RectangleShape();
          break;
        case ShapeKind.Oval:
          shape = (Shape2) new OvalShape();
          break;
        case ShapeKind.Text:
          shape = (Shape2) new TextShape();
          break;
        case ShapeKind.Group:
          shape = (Shape2) new GroupShape();
          break;
        case ShapeKind.Arc:
          shape = (Shape2) new ArcShape();
          break;
        case ShapeKind.Bezier:
          shape = (Shape2) new BezierShape();
          break;
        case ShapeKind.Callout:
          shape = (Shape2) new CalloutShape();
          break;
        case ShapeKind.Curve2:
          shape = (Shape2) new CurveShape2();
          break;
        // Throws before shapeData is touched, so the node keeps its previous data.
        case ShapeKind.NotSupported:
          throw new NotSupportedException();
        case ShapeKind.Text2:
          shape = (Shape2) new TextShape2();
          break;
        case ShapeKind.Frame:
          shape = (Shape2) new PictureFrameShape();
          break;
        case ShapeKind.Picture:
          shape = (Shape2) new TextFrameShape();
          break;
      }
      // Carries the settings common to every Shape2 from the old instance to the new one.
      // Class-specific data is lost unless it is handled below.
      if (this.shapeData != null)
      {
        shape.Bounds = this.shapeData.Bounds;
        shape.ArrowType = this.shapeData.ArrowType;
        shape.Text = this.shapeData.Text;
        shape.LineColor = this.shapeData.LineColor;
        shape.FrameType = this.shapeData.FrameType;
        shape.LineWidth = this.shapeData.LineWidth;
        shape.Flags = this.shapeData.Flags;
        shape.Rotation = this.shapeData.Rotation;
        shape.Tag = this.shapeData.Tag;
        shape.IsLocked = this.shapeData.IsLocked;
        // Reflection and shadow are recreated through CloneFor with the new shape as target
        // instead of being assigned, so they are tied to the new instance.
        if (this.shapeData.HasReflection)
          shape.Reflection = this.shapeData.Reflection.CloneFor(shape);
        if (this.shapeData.HasShadow)
          shape.Shadow = this.shapeData.Shadow.CloneFor(shape);
        // Fill, interaction flags and children move only when both the old and the new class are
        // group shapes. Switching to a non-group kind drops them.
        if (shape is GroupShape2 && this.shapeData is GroupShape2)
        {
          // Fill is cloned only when the old data reports a fill. Otherwise the new group keeps
          // its own default fill.
          if (((GroupShape2) this.shapeData).HasFill)
            ((GroupShape2) shape).Fill = ((GroupShape2) this.shapeData).Fill.CloneFor(shape);
          ((GroupShape2) shape).IsSelectable = ((GroupShape2) this.shapeData).IsSelectable;
          ((GroupShape2) shape).IsMovable = ((GroupShape2) this.shapeData).IsMovable;
          ((GroupShape2) shape).IsResizable = ((GroupShape2) this.shapeData).IsResizable;
          ((GroupShape2) shape).Children = ((GroupShape2) this.shapeData).Children;
        }
        // Column widths and cells move only between two table shapes; they back SegmentInfo and
        // Vertices.
        if (shape is TableShape && this.shapeData is TableShape)
        {
          ((TableShape) shape).ColumnWidths = ((TableShape) this.shapeData).ColumnWidths;
          ((TableShape) shape).Cells = ((TableShape) this.shapeData).Cells;
        }
      }
      // The new instance is attached first and then becomes current, so later property reads and
      // writes on this node go to it.
      shape.Owner = this;
      this.shapeData = shape;
    }
  }

  /// <summary>
  /// 図形の情報を保持する <see cref="T:Shape2" /> を取得します。
  /// </summary>
  public Shape2 ShapeData => this.shapeData;

  /// <summary>
  /// この図形を含むグループを取得します。
  /// </summary>
  public ShapeGroup ParentGroup
  {
    get
    {
      // Only a direct parent ShapeCollection2 whose own Parent is a ShapeGroup counts; any other
      // parent chain yields null. ShapeProperties instead searches ancestors at any depth with
      // FindAncestor.
      return !(this.Parent is ShapeCollection2) || !(((ShapeCollection2) this.Parent).Parent is ShapeGroup group) ? null : group;
    }
  }

  /// <summary>
  /// 図形のIDを取得または設定します。
  /// </summary>
  internal int ZOrder
  {
    // The order value is stored as the data object's ShapeId and is not the RTF "shplid" value
    // kept in shapeLid.
    get => this.shapeData.ShapeId;
    set => this.shapeData.ShapeId = value;
  }

  internal IElementWriter TextBody
  {
    get
    {
      // Only group shapes have a text body. For all others, callers such as ReadRtf and WriteRtf
      // get null and skip text handling.
      if (!(this.shapeData is GroupShape2))
        return null;
      ChildList children = ((GroupShape2) this.shapeData).Children;
      // The child list's Parent is set to this node on every read, so paragraphs added through it
      // see this shape as their parent.
      children.Parent = this;
      return children;
    }
  }

  /// <summary>
  /// 図形矩形の左上隅の x 座標を取得または設定します。
  /// </summary>
  internal float Left
  {
    // Public coordinates are the stored integer values divided by 20. A stored Left of 250 reads
    // as 12.5.
    get => (float) this.shapeData.Left / 20f;
    set
    {
      // Multiplies by 20 and rounds with Math.Round's default half-to-even rule. Top, width and
      // height stay as they are, so the right edge moves with the left edge.
      this.shapeData.Bounds = new Rectangle((int) Math.Round((double) value * 20.0), this.shapeData.Top, this.shapeData.Width, this.shapeData.Height);
    }
  }

  /// <summary>
  /// 図形矩形の左上隅の y 座標を取得または設定します。
  /// </summary>
  internal float Top
  {
    get => (float) this.shapeData.Top / 20f;
    set
    {
      this.shapeData.Bounds = new Rectangle(this.shapeData.Left, (int) Math.Round((double) value * 20.0), this.shapeData.Width, this.shapeData.Height);
    }
  }

  /// <summary>
  /// 図形矩形の右下隅の x 座標を取得または設定します。
  /// </summary>
  internal float Right
  {
    get => (float) this.shapeData.Right / 20f;
    set
    {
      // Keeps the left edge and derives the width. With a stored Left of 2000, setting Right to
      // 150 gives a width of 3000 - 2000 = 1000. A value left of Left gives a negative width.
      this.shapeData.Bounds = new Rectangle(this.shapeData.Left, this.shapeData.Top, (int) Math.Round((double) value * 20.0) - this.shapeData.Left, this.shapeData.Height);
    }
  }

  /// <summary>
  /// 図形矩形の右下隅の y 座標を取得または設定します。
  /// </summary>
  internal float Bottom
  {
    get => (float) this.shapeData.Bottom / 20f;
    set
    {
      // Keeps the top edge and derives the height. With a stored Top of 400, setting Bottom to 50
      // gives a height of 1000 - 400 = 600.
      this.shapeData.Bounds = new Rectangle(this.shapeData.Left, this.shapeData.Top, this.shapeData.Width, (int) Math.Round((double) value * 20.0) - this.shapeData.Top);
    }
  }

  /// <summary>
  /// 図形矩形の幅を取得または設定します。
  /// </summary>
  internal float Width
  {
    get => (float) this.shapeData.Width / 20f;
    set
    {
      // Changes only the stored width, so Right moves and Left stays.
      this.shapeData.Bounds = new Rectangle(this.shapeData.Left, this.shapeData.Top, (int) Math.Round((double) value * 20.0), this.shapeData.Height);
    }
  }

  /// <summary>
  /// 図形矩形の高さを取得または設定します。
  /// </summary>
  internal float Height
  {
    get => (float) this.shapeData.Height / 20f;
    set
    {
      this.shapeData.Bounds = new Rectangle(this.shapeData.Left, this.shapeData.Top, this.shapeData.Width, (int) Math.Round((double) value * 20.0));
    }
  }

  /// <summary>
  /// 図形矩形を取得または設定します。
  /// </summary>
  internal RectangleF Bounds
  {
    get
    {
      // Each component is divided by 20 independently. Stored bounds of (200, 100, 60, 40) read as
      // (10, 5, 3, 2).
      return new RectangleF((float) this.shapeData.Left / 20f, (float) this.shapeData.Top / 20f, (float) this.shapeData.Width / 20f, (float) this.shapeData.Height / 20f);
    }
    set
    {
      // Each component is rounded separately. Value (10.03, 0, 1, 1) is stored as (201, 0, 20,
      // 20).
      this.shapeData.Bounds = new Rectangle((int) Math.Round((double) value.Left * 20.0), (int) Math.Round((double) value.Top * 20.0), (int) Math.Round((double) value.Width * 20.0), (int) Math.Round((double) value.Height * 20.0));
    }
  }

  /// <summary>
  /// 水平方向に反転しているかどうかを示す値を取得または設定します。
  /// </summary>
  public bool FlipH
  {
    get => this.flipH;
    set => this.flipH = value;
  }

  /// <summary>
  /// 鉛直方向に反転しているかどうかを示す値を取得または設定します。
  /// </summary>
  public bool FlipV
  {
    get => this.flipV;
    set => this.flipV = value;
  }

  /// <summary>
  /// 図形のパスを表す数値を取得または設定します。
  /// </summary>
  internal int ShapePath
  {
    get => this.shapePath;
    set => this.shapePath = value;
  }

  /// <summary>
  /// 図形の画像の情報を保有するクラスを取得または設定します。
  /// </summary>
  internal ShapeBlip Picture
  {
    get
    {
      // Wraps the image data only once. If nothing was assigned and the data is an ImageShape2
      // with a picture, the first read creates the ShapeBlip and later reads return that same
      // object.
      if (this.picture == null && this.shapeData is ImageShape2 && ((ImageShape2) this.shapeData).Picture != null)
        this.picture = new ShapeBlip(this, ((ImageShape2) this.shapeData).Picture);
      return this.picture;
    }
    set => this.picture = value;
  }

  /// <summary>
  /// 図形の回転角を、度単位で表す値を取得または設定します。
  /// </summary>
  internal float Rotation
  {
    get => this.shapeData.Rotation;
    set => this.shapeData.Rotation = value;
  }

  /// <summary>
  /// 塗りつぶしの編集が許可されているかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool FillOk
  {
    get => this.fillOk;
    set => this.fillOk = value;
  }

  /// <summary>
  /// 図形を塗りつぶすかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool Filled
  {
    // Reads true when the local flag is set or when a group shape has a fill. Setting false
    // therefore does not hide an existing group fill.
    get => this.filled || this.shapeData is GroupShape2 group && group.HasFill;
    set => this.filled = value;
  }

  /// <summary>
  /// 矢印の編集が許可されているかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool ArrowheadsOk
  {
    get => this.arrowheadsOk;
    set => this.arrowheadsOk = value;
  }

  /// <summary>
  /// 図形をセル内にレイアウトするかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool LayoutInCell
  {
    get => this.layoutInCell;
    set => this.layoutInCell = value;
  }

  /// <summary>
  /// 線の色を取得または設定します。
  /// </summary>
  internal Color LineColor
  {
    get => this.shapeData.LineColor;
    set => this.shapeData.LineColor = value;
  }

  /// <summary>
  /// 線の太さを取得または設定します。
  /// </summary>
  internal int LineWidth
  {
    // Converts the stored width with integer arithmetic. A stored 27 gives 12700 * 27 / 18 =
    // 19050. Results are truncated.
    get => 12700 * this.shapeData.LineWidth / 18;
    // Reverse integer conversion: 19050 gives 18 * 19050 / 12700 = 27, and values below 706 give
    // 0.
    set => this.shapeData.LineWidth = 18 * value / 12700;
  }

  /// <summary>
  /// 線の点線種類を取得または設定します。
  /// </summary>
  internal int LineDashing
  {
    // The dashing number is kept in the data object's ArrowType field through a plain cast in both
    // directions.
    get => (int) this.shapeData.ArrowType;
    set => this.shapeData.ArrowType = (ArrowKind) value;
  }

  /// <summary>
  /// 線の終端に矢印を表示するかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool LineEndArrowhead
  {
    get => this.lineEndArrowhead;
    set => this.lineEndArrowhead = value;
  }

  /// <summary>
  /// 図形の色を取得または設定します。
  /// </summary>
  internal Color FillColor
  {
    get
    {
      // Without a group fill, the result is white with alpha 0, which never equals a real fill
      // color read from a group.
      return this.shapeData is GroupShape2 && ((GroupShape2) this.shapeData).HasFill ? ((GroupShape2) this.shapeData).Fill.Color : Color.FromArgb(0, byte.MaxValue, byte.MaxValue, byte.MaxValue);
    }
    set
    {
      // Only group shapes take the color; for other kinds the value is dropped.
      if (!(this.shapeData is GroupShape2))
        return;
      ((GroupShape2) this.shapeData).Fill.Color = value;
    }
  }

  /// <summary>
  /// 塗りつぶしの不透明度を取得または設定します。
  /// </summary>
  internal int FillOpacity
  {
    // 65536 is returned when there is no group fill. ShapeProperties treats that value as the one
    // that needs no "fillOpacity" entry.
    get => this.shapeData is GroupShape2 group && group.HasFill ? ((GroupShape2) this.shapeData).Fill.Opacity : 65536;
    set
    {
      if (!(this.shapeData is GroupShape2))
        return;
      ((GroupShape2) this.shapeData).Fill.Opacity = value;
    }
  }

  /// <summary>
  /// 塗りつぶしの色に図から作った色を反映するかどうかを取得または設定します。
  /// </summary>
  internal bool RecolorFillAsPicture
  {
    get => this.recolorFillAsPicture;
    set => this.recolorFillAsPicture = value;
  }

  /// <summary>
  /// 図形のアンカーを使用するかどうかを取得または設定します。
  /// </summary>
  internal bool UseShapeAnchor
  {
    get => this.useShapeAnchor;
    set => this.useShapeAnchor = value;
  }

  /// <summary>
  /// 図形に境界線を表示するかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool Line
  {
    // Reads true when the flag is set or when the data has a positive line width. Setting false
    // keeps reading true while LineWidth is above 0.
    get => this.line || this.shapeData != null && this.shapeData.LineWidth > 0;
    set => this.line = value;
  }

  /// <summary>
  /// 図形に境界線を表示することが許可されているかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool LineOk
  {
    get => this.lineOk;
    set => this.lineOk = value;
  }

  /// <summary>
  /// 図形のテキストをロックするかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool LockText
  {
    get => this.lockText;
    set => this.lockText = value;
  }

  /// <summary>
  /// 図形に影を表示することが許可されているかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool ShadowOk
  {
    get => this.shadowOk;
    set => this.shadowOk = value;
  }

  /// <summary>
  /// 図形に 3D 効果を適用することが許可されているかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool ThreeDOk
  {
    get => this.threeDOk;
    set => this.threeDOk = value;
  }

  /// <summary>
  /// 塗りつぶされていない部分をヒットテストの対象にするかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool NoFillHitTest
  {
    get => this.noFillHitTest;
    set => this.noFillHitTest = value;
  }

  /// <summary>
  /// 図形の幅や高さの比を固定したサイズ変更が規定動作かどうかを示す値を取得または設定します。
  /// </summary>
  internal bool PreferRelativeResize
  {
    get => this.preferRelativeResize;
    set => this.preferRelativeResize = value;
  }

  /// <summary>
  /// 図形のテキストの ID を取得または設定します。
  /// </summary>
  internal int TextId
  {
    get => this.textId;
    set => this.textId = value;
  }

  /// <summary>
  /// テキストの方向を取得または設定します。
  /// </summary>
  internal TextDirection TextFlow
  {
    // Only TextShape2 data holds a direction; other kinds always read Horizontal and ignore
    // writes.
    get => !(this.shapeData is TextShape2) ? TextDirection.Horizontal : ((TextShape2) this.shapeData).Alignment;
    set
    {
      // Skips the write when the value is unchanged. Because the comparison uses the getter, a
      // non-text shape also returns here.
      if (!(this.shapeData is TextShape2) || this.TextFlow == value)
        return;
      ((TextShape2) this.shapeData).Alignment = value;
    }
  }

  /// <summary>
  /// テキストの左余白を取得または設定します。
  /// </summary>
  internal int TextLeftInset
  {
    // Non-text shapes report 4500, the same value ShapeProperties treats as the default left
    // inset.
    get => !(this.shapeData is TextShape2) ? 4500 : ((TextShape2) this.shapeData).LeftInset;
    set
    {
      if (!(this.shapeData is TextShape2) || this.TextLeftInset == value)
        return;
      ((TextShape2) this.shapeData).LeftInset = value;
    }
  }

  /// <summary>
  /// テキストの上余白を取得または設定します。
  /// </summary>
  internal int TextTopInset
  {
    // Non-text shapes report 2340, the value ShapeProperties treats as the default top inset.
    get => !(this.shapeData is TextShape2) ? 2340 : ((TextShape2) this.shapeData).TopInset;
    set
    {
      if (!(this.shapeData is TextShape2) || this.TextTopInset == value)
        return;
      ((TextShape2) this.shapeData).TopInset = value;
    }
  }

  /// <summary>
  /// テキストの右余白を取得または設定します。
  /// </summary>
  internal int TextRightInset
  {
    // Non-text shapes report 4500, matching the default tested for "dxTextRight".
    get => !(this.shapeData is TextShape2) ? 4500 : ((TextShape2) this.shapeData).RightInset;
    set
    {
      if (!(this.shapeData is TextShape2) || this.TextRightInset == value)
        return;
      ((TextShape2) this.shapeData).RightInset = value;
    }
  }

  /// <summary>
  /// テキストの下余白を取得または設定します。
  /// </summary>
  internal int TextBottomInset
  {
    // Non-text shapes report 2340, matching the default tested for "dyTextBottom".
    get => !(this.shapeData is TextShape2) ? 2340 : ((TextShape2) this.shapeData).BottomInset;
    set
    {
      if (!(this.shapeData is TextShape2) || this.TextBottomInset == value)
        return;
      ((TextShape2) this.shapeData).BottomInset = value;
    }
  }

  /// <summary>
  /// 図形のサイズを自動調整するかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool AutoFit
  {
    // Auto-fit is stored in a group shape's IsResizable flag. Every other kind reads false and
    // ignores writes.
    get => !(this.shapeData is GroupShape2) ? false : ((GroupShape2) this.shapeData).IsResizable;
    set
    {
      if (!(this.shapeData is GroupShape2) || this.AutoFit == value)
        return;
      ((GroupShape2) this.shapeData).IsResizable = value;
    }
  }

  /// <summary>
  /// 図形が隠しオブジェクトかどうかを示す値を取得または設定します。
  /// </summary>
  internal bool Hidden
  {
    // The hidden state is kept in the data object's IsLocked flag. Setting it also changes what
    // the ShapeType setter copies as IsLocked.
    get => this.shapeData.IsLocked;
    set => this.shapeData.IsLocked = value;
  }

  /// <summary>
  /// 図形の形がテキストに適合しているかどうかを取得または設定します。
  /// </summary>
  internal bool FitShapeToText
  {
    get => this.fitShapeToText;
    set => this.fitShapeToText = value;
  }

  /// <summary>
  /// 図形の幾何学的な右端を取得または設定します。
  /// </summary>
  internal float GeoRight
  {
    get => this.geoRight;
    set => this.geoRight = value;
  }

  /// <summary>
  /// 図形の幾何学的な下端を取得または設定します。
  /// </summary>
  internal float GeoBottom
  {
    get => this.geoBottom;
    set => this.geoBottom = value;
  }

  /// <summary>
  /// 図形の調整値を取得または設定します。
  /// </summary>
  internal float AdjustValue
  {
    get => this.adjustValue;
    set => this.adjustValue = value;
  }

  /// <summary>
  /// 不規則図形の形状を描画するための点座標を取得または設定します。
  /// </summary>
  internal int[,] Vertices
  {
    get
    {
      // A table's non-null Cells array takes precedence over the local field, so after a kind
      // change to a table the table data is reported.
      return this.shapeData is TableShape && ((TableShape) this.shapeData).Cells != null ? ((TableShape) this.shapeData).Cells : this.vertices;
    }
    set
    {
      // Writes go to the table's Cells when the data is a TableShape, and always to the local
      // field.
      if (this.shapeData is TableShape)
        ((TableShape) this.shapeData).Cells = value;
      this.vertices = value;
    }
  }

  /// <summary>
  /// 不規則図形の形状の各アンカー間の形状を取得または設定します。
  /// </summary>
  internal int[] SegmentInfo
  {
    get
    {
      // A table's non-null ColumnWidths array takes precedence over the local field.
      return this.shapeData is TableShape && ((TableShape) this.shapeData).ColumnWidths != null ? ((TableShape) this.shapeData).ColumnWidths : this.segmentInfo;
    }
    set
    {
      // A new value replaces the table's ColumnWidths only when that array already exists. The
      // local field is updated in every case.
      if (this.shapeData is TableShape && ((TableShape) this.shapeData).ColumnWidths != null)
        ((TableShape) this.shapeData).ColumnWidths = value;
      this.segmentInfo = value;
    }
  }

  /// <summary>
  /// 図形のハイパーリンク先を取得または設定します。
  /// </summary>
  internal string HyperlinkTarget
  {
    get
    {
      string target = string.Empty;
      // An explicit target wins. Otherwise the data object's Text is used, and with neither the
      // result is empty.
      if (!string.IsNullOrEmpty(this.hyperlinkTarget))
        target = this.hyperlinkTarget;
      else if (this.shapeData != null && !string.IsNullOrEmpty(this.shapeData.Text))
        target = this.shapeData.Text;
      // One leading '#' is removed, so "#section2" reads as "section2". An empty target stays
      // empty, and ShapeProperties writes no link for it.
      return target.StartsWith("#") ? target.Substring(1) : target;
    }
    set => this.hyperlinkTarget = value;
  }

  /// <summary>
  /// グラフィック形状と本文の回り込みの状態を表す値を取得または設定します。
  /// </summary>
  internal AnchorMode WrapStyle
  {
    // Without data, the wrap mode reads None and writes are ignored.
    get => this.shapeData == null ? AnchorMode.None : this.shapeData.Anchor;
    set
    {
      if (this.shapeData == null)
        return;
      this.shapeData.Anchor = value;
    }
  }

  internal LayoutRule RowHeightRule
  {
    // The rule is stored in the data object's Stroke field. None means no "dhgt" entry is written.
    get => this.shapeData == null ? LayoutRule.None : this.shapeData.Stroke;
    set
    {
      if (this.shapeData == null)
        return;
      this.shapeData.Stroke = value;
    }
  }

  /// <summary>
  /// 図形の背景に敷くイメージを取得または設定します。
  /// </summary>
  internal Image FillImage
  {
    get
    {
      // Only a group shape with a fill can report an image; otherwise the result is null.
      return !(this.shapeData is GroupShape2) || !((GroupShape2) this.shapeData).HasFill ? null : ((GroupShape2) this.shapeData).Fill.Picture;
    }
    set
    {
      // The fill pattern follows the value: an image selects Picture and null selects Solid, so
      // clearing the image also resets the pattern.
      if (!(this.shapeData is GroupShape2))
        return;
      ((GroupShape2) this.shapeData).Fill.Pattern = value != null ? C1.WPF.Word.Canvas.FillType.Picture : C1.WPF.Word.Canvas.FillType.Solid;
      ((GroupShape2) this.shapeData).Fill.Picture = value;
    }
  }

  /// <summary>
  /// Compares edges rather than width and height, so the rectangle's Right and Bottom are tested
  /// directly.
  /// </summary>
  internal bool HasBounds(RectangleF bounds) => this.HasBounds(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);

  internal bool HasBounds(float left, float top, float right, float bottom)
  {
    RectangleF bounds = this.Bounds;
    // Each of the four edges must differ by less than 1 unit. Bounds (10, 10, 20, 20) match (10.5,
    // 9.2, 20.9, 20) but not (11, 10, 20, 20).
    return (double) Math.Abs(bounds.Left - left) < 1.0 && (double) Math.Abs(bounds.Top - top) < 1.0 && (double) Math.Abs(bounds.Right - right) < 1.0 && (double) Math.Abs(bounds.Bottom - bottom) < 1.0;
  }

  internal override void ReadRtf(RtfReader reader)
  {
    // The starting token index is kept so that only a group end that comes before it ends the
    // loop.
    int index = reader.Index;
    // Properties from every "sp" group are collected into this one bag and applied together at the
    // end.
    PropertyBag properties = new PropertyBag(this);
    while (reader.Read(false, false))
    {
      switch (reader.Kind)
      {
        // Group starts carry no data here; their contents are read as the loop goes on.
        case TokenKind.GroupStart:
          continue;
        case TokenKind.Element:
          string name = reader.Name;
          // The instance group is entered rather than skipped, so its "sp", "shptxt" and paragraph
          // elements are read by this same loop.
          if (name == "shpinst")
            continue;
          if (name == "sp")
          {
            properties.ReadRtf(reader);
            continue;
          }
          if (name == "shptxt")
          {
            // Requires a token after the text marker. The text body is cleared before parsing, so
            // only the last text group read is kept.
            DocumentSettings.Assert(reader.Read(false, false));
            if (!(this.TextBody is ChildList textBody))
              continue;
            textBody.Clear();
            // When the parser does not handle the group, the rest of it is skipped so the loop
            // continues after it.
            if (ShapeTextParser.Parse(reader, textBody))
              continue;
            DocumentRoot.SkipGroup(reader);
            continue;
          }
          if (name == "pard")
          {
            // Paragraphs are kept only for group shapes, and only when the parsed paragraph is not
            // empty.
            if (!(this.TextBody is ChildList paragraphBody))
              continue;
            Paragraph paragraph = new Paragraph(this);
            paragraph.ReadRtf(reader);
            if (paragraph.IsEmpty)
              continue;
            paragraphBody.Add(paragraph);
            continue;
          }
          // Any other element's group is skipped as a whole.
          DocumentRoot.SkipGroup(reader);
          continue;
        case TokenKind.Property:
          // The token is cast to a parameter node for every property, not only for "shplid".
          ControlWordWithParameterNode parameterNode = (ControlWordWithParameterNode) reader.Node;
          if (reader.Name == "shplid")
          {
            // Replaces the id assigned from the shared counter in Initialize.
            this.shapeLid = parameterNode.Parameter;
            continue;
          }
          // All other properties at this level are skipped.
          DocumentRoot.SkipGroup(reader);
          continue;
        case TokenKind.GroupEnd:
          GroupStartNode groupNode = (GroupStartNode) reader.Node;
          // Ends only at a closed group whose reader index is below the start index. Other group
          // ends are passed over.
          if (index <= reader.Index || !groupNode.IsClosed)
            continue;
          break;
        case TokenKind.Text:
          continue;
        case TokenKind.None:
          continue;
        default:
          // Unrecognized token kinds are skipped as groups.
          DocumentRoot.SkipGroup(reader);
          continue;
      }
      // Reached only through the break at a qualifying group end. If the input runs out first, the
      // collected properties are never applied.
      this.ShapeProperties = properties;
      break;
    }
  }

  internal override void WriteRtf(RtfWriter writer)
  {
    // Opens the outer "shp" group; the two CloseGroup calls at the end match this group and the
    // destination group.
    writer.OpenGroup();
    writer.WriteControlWord("shp");
    writer.OpenDestinationGroup();
    // Writes the id read from input or assigned in Initialize.
    writer.WriteControlWord("shplid", this.shapeLid);
    // The getter builds a new bag from the current state on every call, including color
    // registration for pictures.
    this.ShapeProperties.WriteRtf(writer);
    if (this.shapeData is GroupShape2)
    {
      ChildList textBody = this.TextBody as ChildList;
      // Child text is written only for group shapes with at least one child, inside its own group
      // after the properties.
      if (textBody != null && textBody.Length > 0)
      {
        writer.OpenGroup();
        writer.WriteControlWord("");
        writer.WriteDelimiter();
        textBody.WriteRtf(writer);
        writer.CloseGroup();
      }
    }
    writer.CloseGroup();
    writer.CloseGroup();
  }

  internal override void ReadXml(XmlReader reader)
  {
  }

  internal override void WriteXml(XmlWriter writer)
  {
  }

  internal override void ReadText(TextReader reader)
  {
  }

  internal override void WriteText(TextWriter writer)
  {
  }

  internal override void Reset()
  {
    // The base reset runs first. The kind then returns to Table, keeping the shared settings
    // through the ShapeType copy unless the data was already a table.
    base.Reset();
    this.ShapeType = ShapeKind.Table;
    // Gives the shape a new id and resets the local flags. AutoFit = false now applies to the new
    // data when it is a group shape.
    this.Initialize();
  }

  internal override void RegisterColors(DocumentSettings settings)
  {
    // Only group shapes pass color registration down to their children. Colors of pictures and
    // fill images are registered when ShapeProperties is built.
    if (!(this.shapeData is GroupShape2))
      return;
    ((GroupShape2) this.shapeData).Children.RegisterColors(settings);
  }

  /// <summary>
  /// The kinds the RTF format numbers and, at the same place in <see cref="RtfShapeTypes" />, their
  /// numbers: freeform 0, rectangle 1, ellipse 3, line 20, picture frame 75, text box 202, ... Other
  /// kinds are written as 0 (a freeform), and other numbers leave the kind as it is.
  /// </summary>
  private static readonly ShapeKind[] RtfShapeKinds = { ShapeKind.Freehand, ShapeKind.Rectangle, ShapeKind.RoundRect, ShapeKind.Oval, ShapeKind.Diamond, ShapeKind.Triangle, ShapeKind.Parallelogram, ShapeKind.Trapezoid, ShapeKind.Star, ShapeKind.Arc, ShapeKind.Line, ShapeKind.Chevron, ShapeKind.Frame, ShapeKind.Picture };
  /// <summary>
  /// Must stay parallel to RtfShapeKinds, with the same length and order. A kind's number is found
  /// by index: Parallelogram at index 6 maps to 7, Star at index 8 to 12, and Chevron at index 11
  /// to 55.
  /// </summary>
  private static readonly int[] RtfShapeTypes = { 0, 1, 2, 3, 4, 5, 7, 8, 12, 19, 20, 55, 75, 202 };

  /// <summary>
  /// Reading builds a new bag from the current state and writing applies a bag to it. Both are used
  /// by the RTF read and write paths.
  /// </summary>
  internal virtual PropertyBag ShapeProperties
  {
    get
    {
      // Starts empty each time, so only entries added below are written.
      PropertyBag properties = new PropertyBag(this);
      // Group-relative edges are written only when a ShapeGroup exists anywhere above this node.
      ShapeGroup group = this.FindAncestor(typeof (ShapeGroup)) as ShapeGroup;
      if (group != null)
      {
        float groupLeft = group.Left;
        float groupTop = group.Top;
        // This kind uses its start and end points, divided by 20, instead of its bounds. With
        // group Left 10 and StartPoint.X 200, relLeft is 10 + 10 = 20.
        if (this.ShapeType == ShapeKind.StyledPair01)
        {
          Point start = this.ShapeData.StartPoint;
          Point end = this.ShapeData.EndPoint;
          properties["relLeft"] = (double) groupLeft + (double) start.X / 20.0;
          properties["relTop"] = (double) groupTop + (double) start.Y / 20.0;
          properties["relRight"] = (double) groupLeft + (double) end.X / 20.0;
          properties["relBottom"] = (double) groupTop + (double) end.Y / 20.0;
        }
        else
        {
          // Other kinds add the group's offset to each edge. With group Top 5 and Top 12, relTop
          // is 17.
          properties["relLeft"] = (double) groupLeft + (double) this.Left;
          properties["relTop"] = (double) groupTop + (double) this.Top;
          properties["relRight"] = (double) groupLeft + (double) this.Right;
          properties["relBottom"] = (double) groupTop + (double) this.Bottom;
        }
      }
      // Flip flags are written in every case, even when false.
      properties["fRelFlipH"] = this.FlipH;
      properties["fRelFlipV"] = this.FlipV;
      // A kind missing from RtfShapeKinds is written as shape type 0.
      int kindIndex = Array.IndexOf(RtfShapeKinds, this.ShapeType);
      properties["shapeType"] = kindIndex < 0 ? 0 : RtfShapeTypes[kindIndex];
      // Zero or negative geometry, path and rotation values are left out.
      if ((double) this.GeoRight > 0.0)
        properties["geoRight"] = this.GeoRight;
      if ((double) this.GeoBottom > 0.0)
        properties["geoBottom"] = this.GeoBottom;
      if (this.ShapePath > 0)
        properties["shapePath"] = this.ShapePath;
      if ((double) this.Rotation > 0.0)
        properties["rotation"] = this.Rotation;
      // Text settings are written for text ids above 65535 or for the Text2 kind; otherwise they
      // are all omitted.
      if (this.TextId > ushort.MaxValue || this.ShapeType == ShapeKind.Text2)
      {
        if (this.TextId > ushort.MaxValue)
          properties["lTxid"] = this.TextId;
        if (this.TextFlow != TextDirection.Horizontal)
          properties["txflTextFlow"] = (int) this.TextFlow;
        if (this.LockText)
          properties["fLockText"] = this.LockText;
        // Each inset is written only when it differs from its default, and it is multiplied by 20.
        // A left inset of 300 becomes "dxTextLeft" 6000.
        if ((double) this.TextLeftInset != 4500.0)
          properties["dxTextLeft"] = 20 * this.TextLeftInset;
        if ((double) this.TextTopInset != 2340.0)
          properties["dyTextTop"] = 20 * this.TextTopInset;
        if ((double) this.TextRightInset != 4500.0)
          properties["dxTextRight"] = 20 * this.TextRightInset;
        if ((double) this.TextBottomInset != 2340.0)
          properties["dyTextBottom"] = 20 * this.TextBottomInset;
        // Without auto-fit, FitShapeToText forces the FitShape mode; otherwise WrapStyle is
        // written, narrowed to a byte.
        if (!this.AutoFit)
          properties["WrapText"] = (int) (byte) (this.FitShapeToText ? AnchorMode.FitShape : this.WrapStyle);
        // The fit flag is written only when auto-fit or fit-to-text is set.
        if (this.AutoFit || this.FitShapeToText)
          properties["fFitShapeToText"] = this.FitShapeToText;
      }
      // 200 is treated as the default adjust value for this kind and is not written.
      if (this.ShapeType == ShapeKind.DelayedPair && (double) this.AdjustValue != 200.0)
        properties["adjustValue"] = this.AdjustValue;
      if (this.ShapeType == ShapeKind.Image2)
        properties["cxk"] = 0;
      // Reading Picture can create the cached wrapper here. Its colors are registered in the table
      // before the blip is added.
      if (this.Picture != null)
      {
        this.Picture.RegisterColors(this.ColorTable);
        properties["pib"] = this.Picture;
        properties["pibFlags"] = 2;
      }
      if (this.FillImage != null)
      {
        // A new blip wraps the fill image on every call and registers its colors before it is
        // added.
        ShapeBlip fillBlip = new ShapeBlip(this.FillImage);
        fillBlip.RegisterColors(this.ColorTable);
        properties["fillBlip"] = fillBlip;
      }
      if (this.Vertices != null)
        properties["pVerticies"] = this.Vertices;
      if (this.SegmentInfo != null)
        properties["pSegmentInfo"] = this.SegmentInfo;
      if (this.ShadowOk)
        properties["fShadowOK"] = this.ShadowOk;
      if (this.ThreeDOk)
        properties["f3DOK"] = this.ThreeDOk;
      if (this.LineOk)
        properties["fLineOK"] = this.LineOk;
      // The fill color is written only when the shape reads as filled, which includes a group with
      // a fill.
      if (this.Filled)
        properties["fillColor"] = this.FillColor;
      if (this.FillOpacity != 65536)
        properties["fillOpacity"] = this.FillOpacity;
      // The recolor flag is written when opacity differs from 65536 or for Text2 shapes, even if
      // the flag is false.
      if (this.FillOpacity != 65536 || this.ShapeType == ShapeKind.Text2)
        properties["fRecolorFillAsPicture"] = this.RecolorFillAsPicture;
      if (this.UseShapeAnchor || this.ShapeType == ShapeKind.Text2 && this.AutoFit)
        properties["fUseShapeAnchor"] = this.UseShapeAnchor;
      if (this.FillOk)
        properties["fFillOK"] = this.FillOk;
      // "fFilled" is written in every case. The pattern follows as the string form of its byte
      // value only for filled group shapes with a fill object.
      properties["fFilled"] = this.Filled;
      if (this.Filled && this.shapeData is GroupShape2 && ((GroupShape2) this.shapeData).Fill != null)
        properties["fillType"] = ((int) (byte) ((GroupShape2) this.shapeData).Fill.Pattern).ToString();
      // A line counts only when Line reads true and the color is not transparent. The detail
      // entries below depend on this, and "fLine" records the same result.
      bool hasLine = this.Line && !ColorHelper.IsTransparent(this.LineColor);
      if (hasLine)
      {
        // Black lines, a width of 9525 and dashing 0 are not written.
        if (!ColorHelper.IsBlack(this.LineColor))
          properties["lineColor"] = this.LineColor;
        if (this.LineEndArrowhead)
          properties["lineEndArrowhead"] = this.LineEndArrowhead;
        if (!this.ArrowheadsOk)
          properties["fArrowheadsOK"] = this.ArrowheadsOk;
        if (this.LineWidth != 9525)
          properties["lineWidth"] = this.LineWidth;
        if (this.LineDashing != 0)
          properties["lineDashing"] = this.LineDashing;
      }
      if (this.NoFillHitTest)
        properties["fNoFillHitTest"] = this.NoFillHitTest;
      properties["fLine"] = hasLine;
      if (!this.PreferRelativeResize)
        properties["fPreferRelativeResize"] = this.PreferRelativeResize;
      if (this.HyperlinkTarget.Length > 0)
      {
        // The link is encoded as a small RTF fragment in memory, and its bytes become the
        // "pihlShape" value.
        using (MemoryStream memoryStream = new MemoryStream())
        {
          using (RtfWriter writer = new RtfWriter(this.ColorTable, memoryStream))
          {
            string path = this.HyperlinkTarget;
            bool isAbsolute = UriUtil.IsAbsoluteUri(path);
            // An absolute target without a trailing slash gets one, so the same value is written
            // to "hlfr" and "hlsrc". A relative target goes to "hlloc" unchanged.
            if (isAbsolute && path[path.Length - 1] != '/')
              path += "/";
            writer.OpenDestinationGroup();
            writer.WriteControlWord("hl");
            writer.OpenGroup();
            writer.WriteControlWord("hlfr");
            writer.WriteText(path, true, false);
            writer.CloseGroup();
            writer.OpenGroup();
            writer.WriteControlWord(isAbsolute ? "hlsrc" : "hlloc");
            writer.WriteText(path, true, false);
            writer.CloseGroup();
            writer.CloseGroup();
            properties["pihlShape"] = memoryStream.ToArray();
            properties["fIsButton"] = 1;
          }
        }
      }
      // The rule is written as a long.
      if (this.RowHeightRule != LayoutRule.None)
        properties["dhgt"] = (long) (int) this.RowHeightRule;
      if (this.Hidden)
        properties["fHidden"] = this.Hidden;
      // Written in every case, true unless it was changed.
      properties["fLayoutInCell"] = this.LayoutInCell;
      return properties;
    }
    set
    {
      // A null or empty bag leaves the shape unchanged.
      if (value == null || value.IsEmpty)
        return;
      // Group-relative values are used only inside a ShapeGroup ancestor. Edges missing from the
      // bag keep their current values.
      if (this.FindAncestor(typeof (ShapeGroup)) is ShapeGroup group)
      {
        float groupLeft = group.Left;
        float groupTop = group.Top;
        float left = this.Left;
        float top = this.Top;
        float right = this.Right;
        float bottom = this.Bottom;
        // Each value is converted to an integer, divided by 20 and reduced by the group offset.
        // relLeft 400 with group Left 5 gives 20 - 5 = 15.
        if (value.Contains("relLeft"))
          left = Convert.ToInt32(value["relLeft"]) / 20f - groupLeft;
        if (value.Contains("relTop"))
          top = Convert.ToInt32(value["relTop"]) / 20f - groupTop;
        if (value.Contains("relRight"))
          right = Convert.ToInt32(value["relRight"]) / 20f - groupLeft;
        if (value.Contains("relBottom"))
          bottom = Convert.ToInt32(value["relBottom"]) / 20f - groupTop;
        // Width and height come from the edge pairs, so a bag holding only "relRight" keeps the
        // left edge.
        this.Bounds = new RectangleF(left, top, right - left, bottom - top);
      }
      if (value.Contains("fRelFlipH"))
        this.FlipH = (bool) value["fRelFlipH"];
      if (value.Contains("fRelFlipV"))
        this.FlipV = (bool) value["fRelFlipV"];
      // A number not listed in RtfShapeTypes leaves the kind as it is.
      int typeIndex = value.Contains("shapeType") ? Array.IndexOf(RtfShapeTypes, (int) value["shapeType"]) : -1;
      // The kind is changed before the remaining entries are applied, so they land on the new
      // Shape2 instance. Bounds set above are carried over by the ShapeType copy.
      if (typeIndex >= 0)
        this.ShapeType = RtfShapeKinds[typeIndex];
      // Geometry and rotation values are divided by 20 after integer conversion. "rotation" 900
      // gives 45.
      if (value.Contains("geoRight"))
        this.GeoRight = (float) Convert.ToInt32(value["geoRight"]) / 20f;
      if (value.Contains("geoBottom"))
        this.GeoBottom = (float) Convert.ToInt32(value["geoBottom"]) / 20f;
      if (value.Contains("shapePath"))
        this.ShapePath = Convert.ToInt32(value["shapePath"]);
      if (value.Contains("rotation"))
        this.Rotation = (float) Convert.ToInt32(value["rotation"]) / 20f;
      // Text settings are read only when a text id is present or the kind, possibly just changed
      // above, is Text2.
      if (value.Contains("lTxid") || this.ShapeType == ShapeKind.Text2)
      {
        if (value.Contains("lTxid"))
          this.TextId = (int) value["lTxid"];
        if (value.Contains("txflTextFlow"))
          this.TextFlow = (TextDirection) value["txflTextFlow"];
        if (value.Contains("fLockText"))
          this.LockText = (bool) value["fLockText"];
        // Inset values are divided by 20 with integer division, so 6010 gives 300.
        if (value.Contains("dxTextLeft"))
          this.TextLeftInset = Convert.ToInt32(value["dxTextLeft"]) / 20;
        if (value.Contains("dyTextTop"))
          this.TextTopInset = Convert.ToInt32(value["dyTextTop"]) / 20;
        if (value.Contains("dxTextRight"))
          this.TextRightInset = Convert.ToInt32(value["dxTextRight"]) / 20;
        if (value.Contains("dyTextBottom"))
          this.TextBottomInset = Convert.ToInt32(value["dyTextBottom"]) / 20;
        // Only a wrap value equal to None has an effect here, turning auto-fit off. Other wrap
        // values are not stored.
        if (value.Contains("WrapText") && (int) value["WrapText"] == (int) AnchorMode.None)
          this.AutoFit = false;
        if (value.Contains("fFitShapeToText"))
          this.FitShapeToText = (bool) value["fFitShapeToText"];
      }
      if (value.Contains("adjustValue"))
        this.AdjustValue = (float) value["adjustValue"] / 20f;
      // The picture is replaced only when the entry holds a ShapeBlip.
      if (value.Contains("pib") && value["pib"] is ShapeBlip blip)
        this.Picture = blip;
      if (value.Contains("pVerticies"))
        this.Vertices = (int[,]) value["pVerticies"];
      if (value.Contains("pSegmentInfo"))
        this.SegmentInfo = (int[]) value["pSegmentInfo"];
      if (value.Contains("fShadowOK"))
        this.ShadowOk = (bool) value["fShadowOK"];
      if (value.Contains("f3DOK"))
        this.ThreeDOk = (bool) value["f3DOK"];
      if (value.Contains("fLineOK"))
        this.LineOk = (bool) value["fLineOK"];
      // For non-group shapes the fill color and opacity setters drop the value.
      if (value.Contains("fillColor"))
        this.FillColor = (Color) value["fillColor"];
      if (value.Contains("fillOpacity"))
        this.FillOpacity = (int) value["fillOpacity"];
      if (value.Contains("fRecolorFillAsPicture"))
        this.RecolorFillAsPicture = (bool) value["fRecolorFillAsPicture"];
      if (value.Contains("fUseShapeAnchor"))
        this.UseShapeAnchor = (bool) value["fUseShapeAnchor"];
      if (value.Contains("fFillOK"))
        this.FillOk = (bool) value["fFillOK"];
      if (value.Contains("fFilled"))
        this.Filled = (bool) value["fFilled"];
      if (value.Contains("lineColor"))
        this.LineColor = (Color) value["lineColor"];
      if (value.Contains("lineEndArrowhead"))
        this.LineEndArrowhead = (int) value["lineEndArrowhead"] != 0;
      if (value.Contains("fArrowheadsOK"))
        this.ArrowheadsOk = (bool) value["fArrowheadsOK"];
      if (value.Contains("lineWidth"))
        this.LineWidth = (int) value["lineWidth"];
      if (value.Contains("fNoFillHitTest"))
        this.NoFillHitTest = (bool) value["fNoFillHitTest"];
      // Applied after "lineWidth". A positive width still makes Line read true even when "fLine"
      // is false.
      if (value.Contains("fLine"))
        this.Line = (bool) value["fLine"];
      if (value.Contains("fPreferRelativeResize"))
        this.PreferRelativeResize = (bool) value["fPreferRelativeResize"];
      if (value.Contains("pihlShape"))
      {
        // The link value is treated as a string, encoded as UTF-8 and parsed as RTF.
        using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes((string) value["pihlShape"])))
        {
          using (RtfReader reader = new RtfReader(this.ColorTable, memoryStream))
          {
            while (reader.Read(false, false))
            {
              switch (reader.Kind)
              {
                case TokenKind.GroupEnd:
                  continue;
                case TokenKind.Element:
                  string name = reader.Name;
                  // The link destination and its three sub-groups are entered, so their text is
                  // reached. Any other element group is skipped.
                  if (name == "hl" || name == "hlfr" || name == "hlsrc" || name == "hlloc")
                    continue;
                  DocumentRoot.SkipGroup(reader);
                  continue;
                case TokenKind.Property:
                  _ = (ControlWordWithParameterNode) reader.Node;
                  _ = reader.Name;
                  DocumentRoot.SkipGroup(reader);
                  continue;
                case TokenKind.GroupStart:
                  continue;
                case TokenKind.None:
                  continue;
                case TokenKind.Text:
                  // Each text token replaces the target, so the last text in the fragment wins.
                  this.HyperlinkTarget = reader.Value;
                  continue;
                default:
                  DocumentRoot.SkipGroup(reader);
                  continue;
              }
            }
          }
        }
      }
      if (value.Contains("dhgt"))
        this.RowHeightRule = (LayoutRule) Convert.ToInt32(value["dhgt"]);
      if (value.Contains("fHidden"))
        this.Hidden = (bool) value["fHidden"];
      // The cell layout flag changes only when the bag contains it.
      if (!value.Contains("fLayoutInCell"))
        return;
      this.LayoutInCell = (bool) value["fLayoutInCell"];
    }
  }
}
