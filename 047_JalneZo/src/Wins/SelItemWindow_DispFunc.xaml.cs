/*
 * Picks the display-function selection control for one controller, whose type is read from the
 * shared list at index nCtNo. MiOX gets its own control and a window widened to 1260, every other
 * type gets the general control, and both receive nCtNo and the condition type.
 */
using MimeKit;
using JalneZo.Themes.UserControls;
using System.Windows;
using static JalneZo.Common.ControllerDataClass;

namespace JalneZo.Wins
{
    /// <summary>
    /// SelItemWindow_DispFunc.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemWindow_DispFunc : Window
    {
        private Common.ControllerDataClass.CtrlTypeNo m_ctrlTypeNo;
        public SelItemWindow_DispFunc(int nCtNo, Common.FuncClass_Display.ConditionType type)
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
            m_ctrlTypeNo = MotoData.m_CommonData.lstCtrlData[nCtNo].CtrlType;

            if(m_ctrlTypeNo == Common.ControllerDataClass.CtrlTypeNo.MiOX)
            {
                grid.Children.Add(new SelItemControl_DispFunc_MiOX(nCtNo, type));
                this.Width = 1260;
            }
            else
            {
                grid.Children.Add(new SelItemControl_DispFunc(nCtNo, type));
            }
            
        }
    }
}
