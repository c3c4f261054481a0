namespace C1.WPF.Excel
{
    /// <summary>
    /// A named cell style of a book.
    /// </summary>
    public class XLStyle
    {
        internal string _name;

        internal XLStyle(string name)
        {
            _name = name;
        }
    }
}
