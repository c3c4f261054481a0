using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// OutputItemWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputItemWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ctrl">コントローラーのタイプ</param>
        public OutputItemWindow(ControllerDataClass.CtrlTypeNo ctrl)
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;

            // EldaRa_UNIT and EldaRa share one control; every type other than these and MiOX falls
            // through to the MiO control. All three branches use the same 550 by 350 size.
            if (ctrl == ControllerDataClass.CtrlTypeNo.EldaRa_UNIT || ctrl == ControllerDataClass.CtrlTypeNo.EldaRa)
            {//SiOXのとき
                //GridにSiOXのユーザーコントロールを追加
                this.grd.Children.Add(new JalneZo.Themes.UserControls.OutputItemControl());

                //画面の縦幅
                this.Height = 550;
                //画面の横幅
                this.Width = 350;
            }
            else if (ctrl == ControllerDataClass.CtrlTypeNo.MiOX)
            {//MiOXのとき
                //GridにMiOXのユーザーコントロールを追加
                this.grd.Children.Add(new JalneZo.Themes.UserControls.MiOXOutputItemControl());

                //画面の縦幅
                this.Height = 550;
                //画面の横幅
                this.Width = 350;
            }
            else
            {//MiOのとき
                //GridにMiOのユーザーコントロールを追加
                this.grd.Children.Add(new JalneZo.Themes.UserControls.MiOOutputItemControl());

                //画面の縦幅
                this.Height = 550;
                //画面の横幅
                this.Width = 350;
            }

        }
    }
}
