/*
 * Tracks which controller tab is shown, by its index into lstCtrlData, and exposes that controller
 * for binding. The controller is looked up again on every read, so it follows changes to the list.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// タブ情報: 表示しているコントローラの番号(lstCtrlDataの添字)とそのデータ
        /// </summary>
        public class TabDisplayClass : NotifyClass
        {
            private int _DisplayNo = 0;
            public int DisplayNo
            {
                get { return _DisplayNo; }
                set
                {
                    _DisplayNo = value;
                    RaisePropertyChanged();
                    // Raising DisplayData as well makes bindings on the selected controller
                    // refresh when the index changes.
                    RaisePropertyChanged(nameof(DisplayData));
                }
            }

            /// <summary>
            /// The controller at DisplayNo, or null while the list has none there.
            /// </summary>
            public ControllerDataClass DisplayData
            {
                get
                {
                    var list = MotoData.m_CommonData?.lstCtrlData;
                    // Example: with three controllers, a DisplayNo of 3 or -1 gives null instead
                    // of throwing.
                    return list != null && DisplayNo >= 0 && DisplayNo < list.Count ? list[DisplayNo] : null;
                }
            }
        }
    }
}
