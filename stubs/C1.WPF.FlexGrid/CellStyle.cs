// Stand-in for the grid control's cell style (C1.WPF.FlexGrid.CellStyle): background, text colour and weight
// applied to a cell's border and its text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A style applied to cells.
    /// </summary>
    public class CellStyle
    {
        /// <summary>Gets or sets the cell background, or null to keep it.</summary>
        public Brush Background { get; set; }

        /// <summary>Gets or sets the text colour, or null to keep it.</summary>
        public Brush Foreground { get; set; }

        /// <summary>Gets or sets the text weight, or null to keep it.</summary>
        public FontWeight? FontWeight { get; set; }

        /// <summary>
        /// Applies the style to a cell's border and the text blocks inside it.
        /// </summary>
        public void Apply(Border bdr)
        {
            if (Background != null)
                bdr.Background = Background;
            Apply(bdr.Child);
        }

        void Apply(UIElement element)
        {
            var tb = element as TextBlock;
            if (tb != null)
            {
                if (Foreground != null)
                    tb.Foreground = Foreground;
                if (FontWeight != null)
                    tb.FontWeight = FontWeight.Value;
            }
            var panel = element as Panel;
            if (panel != null)
                foreach (UIElement child in panel.Children)
                    Apply(child);
        }
    }

    public partial class CellFactory
    {
        /// <summary>
        /// Applies styles to a cell after it is built; the base applies the row's and column's background and weight.
        /// </summary>
        public virtual void ApplyCellStyles(C1FlexGrid grid, CellType cellType, CellRange range, Border bdr)
        {
            if (cellType != CellType.Cell)
                return;
            var row = grid.Rows[range.Row];
            var col = grid.Columns[range.Column];
            var style = new CellStyle { Background = row.Background ?? col.Background, FontWeight = row.FontWeight ?? col.FontWeight };
            style.Apply(bdr);
        }
    }
}
