/*
 * Window that hosts the I/O selection panel for one controller. The constructor reads the
 * controller's type, builds the matching panel, keeps it in m_panel and adds it to grd. For MiOX
 * it also resizes the window. After the content renders, the stored type decides whether
 * ScrollMethod runs on grd's first child. The MiO and MiOX panels are the only ones that get this
 * call.
 */
using static JalneZo.MotoData;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// SelItemWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemWindow : Window
    {
        // 一時格納用バッファ
        private object m_panel;

        // コントローラタイプ格納
        private Common.ControllerDataClass.CtrlTypeNo m_type;

        /// <summary>
        /// Picks the panel by the type of controller nCtNo; any type other than SiO, EldaRa or MiOX
        /// falls through to the MiO panel.
        /// </summary>
        public SelItemWindow(int nCtNo)
        {
            InitializeComponent();
            // The main window from shared data becomes the owner, so this window stays above it.
            Owner = m_CommonData.MainW;
            // The type is kept because Window_ContentRendered chooses the panel cast again from
            // the same value.
            m_type = m_CommonData.lstCtrlData[nCtNo].CtrlType;

            // SiOの場合
            if (m_type == Common.ControllerDataClass.CtrlTypeNo.SiO)
            {
                // The SiO and EldaRa panels get no ScrollMethod call after rendering.
                SelItemControl_SiO sio = new SelItemControl_SiO(nCtNo);
                // MiO/SiOユーザーコントロールセット
                m_panel = sio;
                grd.Children.Add((SelItemControl_SiO)m_panel);
            }
            // SiOXの場合
            else if (m_type == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
            {
                SelItemControl_EldaRa eldara = new SelItemControl_EldaRa(nCtNo);
                m_panel = eldara;
                grd.Children.Add((SelItemControl_EldaRa)m_panel);
            }
            // MiOXの場合
            else if (m_type == Common.ControllerDataClass.CtrlTypeNo.MiOX)
            {
                SelItemControl_MiOX miox = new SelItemControl_MiOX(nCtNo);
                m_panel = miox;
                grd.Children.Add((SelItemControl_MiOX)m_panel);
                // Only MiOX changes the size, to 500 by 550. The other types keep the size set for
                // the window.
                Width = 500;
                Height = 550;
            }
            // MiOの場合
            else
            {
                // Any unlisted type also lands here. ContentRendered calls ScrollMethod only when
                // the type is exactly MiO, so other fall-through types get the MiO panel without
                // that call.
                SelItemControl_MiO mio = new SelItemControl_MiO(nCtNo);
                // MiO/SiOユーザーコントロールセット
                m_panel = mio;
                grd.Children.Add((SelItemControl_MiO)m_panel);
            }
        }

        /// <summary>
        /// コンテンツ描画時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // MiOの場合
            if (m_type == Common.ControllerDataClass.CtrlTypeNo.MiO)
            {
                (grd.Children[0] as SelItemControl_MiO).ScrollMethod();
            }
            // MiOXの場合
            else if (m_type == Common.ControllerDataClass.CtrlTypeNo.MiOX)
            {
                (grd.Children[0] as SelItemControl_MiOX).ScrollMethod();
            }
        }
    }
}
