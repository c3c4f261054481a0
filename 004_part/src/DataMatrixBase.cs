/*
 * Serves as an abstract base for Data Matrix symbols: the bgk override runs the base step, then
 * InitializeCodeElements, then the bhn hook, converting other exceptions from initialization into
 * BarCodeException. Public fields hold symbol options, defaulting to ECC200 with automatic sizing.
 */
using C1.BarCode;

internal abstract class DataMatrixBase : BarCodeBase
{
    #region methods

    /// <summary>
    /// Subclasses may override this to change how many bytes InitializeCodeElements allocates.
    /// </summary>
    public virtual int DataCapacity { get { return 4096; } }
    protected override void bgk()
    {
        base.bgk();
        // initialize code elements
        try
        {
            InitializeCodeElements();
        }
        catch (BarCodeException ex)
        {
            throw ex;
        }
        catch
        {
            // Non-barcode exceptions are replaced here, so initialization failures reach callers
            // as BarCodeException.
            throw new BarCodeException();
        }
        // Runs only after InitializeCodeElements has completed without throwing.
        bhn();
    }

    protected virtual void InitializeCodeElements()
    {
        // Buffer length follows DataCapacity, so an override of that property takes effect here;
        // the default is 4096 bytes.
        bja = new byte[DataCapacity];
    }

    protected virtual void bhn()
    {
    }

    protected override void bgi()
    {
        // Every side gets the same margin, four times ol; for example, an ol of 2.5 gives 10 on
        // each side.
        double margin = ol * 4;
        pq.Left = margin;
        pq.Top = margin;
        pq.Right = margin;
        pq.Bottom = margin;
    }

    public bool AddQuietZone;
    public int ModuleSize = 0;
    public DataMatrixEcc200SymbolSize SymbolSize = DataMatrixEcc200SymbolSize.SquareAuto;
    public DataMatrixEcc000_140SymbolSize Ecc000SymbolSize = DataMatrixEcc000_140SymbolSize.Auto;
    public DataMatrixEcc200EncodingMode EncodingMode = DataMatrixEcc200EncodingMode.Auto;
    public DataMatrixEccMode EccMode = DataMatrixEccMode.ECC200;
    public byte Version = 0;
    public bool ShowText = false;
    public const int DefaultMode = 0;

    #endregion methods
}
