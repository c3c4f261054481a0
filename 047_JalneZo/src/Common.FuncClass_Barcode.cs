using System;

namespace JalneZo
{
    public partial class Common
    {
        public partial class FuncClass_Barcode
        {
            private System.Text.RegularExpressions.Regex _BarcodeRegex;
            private DateTime _CheckedInput;
            private DateTime _OnUntil;

            /// <summary>
            /// 照合の形を作り直す: "*" は任意の文字列、"?" は任意の1文字
            /// </summary>
            public void RegetMake(string content)
            {
                string pattern = "^" + System.Text.RegularExpressions.Regex.Escape(content ?? "").Replace("\\*", ".*").Replace("\\?", ".") + "$";
                _BarcodeRegex = new System.Text.RegularExpressions.Regex(pattern);
            }

            /// <summary>
            /// 新しく読んだバーコードを照合し(Match 0: 一致した時, 1: 一致しない時)、成立したらOnTime秒の間
            /// イーサ出力をONにする
            /// </summary>
            public void CheckOnTime()
            {
                BarcodeKeyHookClass hook = MotoData.m_CommonData.KeyHookData;
                if (hook.dtLastInput > _CheckedInput)
                {
                    _CheckedInput = hook.dtLastInput;
                    if (_BarcodeRegex == null)
                    {
                        RegetMake(BarcodeContent);
                    }
                    bool matched = _BarcodeRegex.IsMatch(hook.strCompBarcode);
                    if (matched == (Match == 0))
                    {
                        _OnUntil = DateTime.Now.AddSeconds(OnTime);
                    }
                }
                EtherOutputData.ONOFF = DateTime.Now < _OnUntil;
            }
        }
    }
}
