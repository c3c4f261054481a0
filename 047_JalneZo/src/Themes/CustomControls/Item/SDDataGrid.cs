/*
 * Windows Forms DataGrid subclass that adds nothing beyond an empty constructor.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    public  class SDDataGrid: System.Windows.Forms.DataGrid
    {
        public SDDataGrid()
        {
        }
    }
}
