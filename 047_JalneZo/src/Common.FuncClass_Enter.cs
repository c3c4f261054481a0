using System.Linq;
using System.Text;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// Enter: 条件が成立した時、値(コントローラの項目または文字列データ)と送信コマンドをキー入力として送る
        /// </summary>
        public partial class FuncClass_Enter
        {
            #region 文字表
            /// <summary>
            /// 制御文字(0x00～0x1F, 0x7F)の表示名と文字コード
            /// </summary>
            public static readonly string[] D_ASCII_CONTROL_CHARACTOR =
            {
                "NUL", "SOH", "STX", "ETX", "EOT", "ENQ", "ACK", "BEL", "BS", "HT", "LF", "VT", "FF", "CR", "SO", "SI",
                "DLE", "DC1", "DC2", "DC3", "DC4", "NAK", "SYN", "ETB", "CAN", "EM", "SUB", "ESC", "FS", "GS", "RS", "US", "DEL",
            };
            public static readonly byte[] D_ASCII_CONTROL_CHARACTOR_byte =
                Enumerable.Range(0, 0x20).Select(i => (byte)i).Concat(new byte[] { 0x7F }).ToArray();
            /// <summary>
            /// 制御文字をファイルに書く時の形("&lt;CR&gt;"など)と送信する形(文字そのもの)
            /// </summary>
            public static readonly string[] D_ASCII_CONTROL_CHARACTOR_CONV = D_ASCII_CONTROL_CHARACTOR.Select(s => "<" + s + ">").ToArray();
            public static readonly string[] D_ASCII_CONTROL_CHARACTOR_SEND_Com = D_ASCII_CONTROL_CHARACTOR_byte.Select(b => ((char)b).ToString()).ToArray();
            /// <summary>
            /// 0x80以上の固定コード(どのボタンも作らないので空)
            /// </summary>
            public static readonly string[] D_ASCII_CONTROL_FIX = { };
            public static readonly byte[] D_ASCII_CONTROL_FIX_byte = { };
            public static readonly string[] D_ASCII_SYMBOL_CHARACTOR = " !\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~".Select(c => c.ToString()).ToArray();
            public static readonly byte[] D_ASCII_SYMBOL_CHARACTOR_byte = D_ASCII_SYMBOL_CHARACTOR.Select(s => (byte)s[0]).ToArray();
            public static readonly string[] D_ASCII_NUMBER_CHARACTOR = "0123456789".Select(c => c.ToString()).ToArray();
            public static readonly byte[] D_ASCII_NUMBER_CHARACTOR_byte = D_ASCII_NUMBER_CHARACTOR.Select(s => (byte)s[0]).ToArray();
            public static readonly string[] D_ASCII_U_ALPHA_CHARACTOR = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Select(c => c.ToString()).ToArray();
            public static readonly byte[] D_ASCII_U_ALPHA_CHARACTOR_byte = D_ASCII_U_ALPHA_CHARACTOR.Select(s => (byte)s[0]).ToArray();
            public static readonly string[] D_ASCII_L_ALPHA_CHARACTOR = "abcdefghijklmnopqrstuvwxyz".Select(c => c.ToString()).ToArray();
            public static readonly byte[] D_ASCII_L_ALPHA_CHARACTOR_byte = D_ASCII_L_ALPHA_CHARACTOR.Select(s => (byte)s[0]).ToArray();
            #endregion

            /// <summary>
            /// 左から順に、left[i]の出現をright[i]に置き換える(一度置き換えた部分は再び置き換えない)
            /// </summary>
            public static string ReplaceAllLeftToRight_string(string text, string[] left, string[] right)
            {
                StringBuilder sb = new StringBuilder();
                int pos = 0;
                while (pos < text.Length)
                {
                    int hit = -1;
                    for (int i = 0; i < left.Length; i++)
                    {
                        if (left[i].Length > 0 && string.CompareOrdinal(text, pos, left[i], 0, left[i].Length) == 0)
                        {
                            hit = i;
                            break;
                        }
                    }
                    if (hit >= 0)
                    {
                        sb.Append(right[hit]);
                        pos += left[hit].Length;
                    }
                    else
                    {
                        sb.Append(text[pos]);
                        pos++;
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// SendKeysの書式にする: 記号は{}で囲み、Enter・Tab・BS・Esc・Delはキー名にする。他の制御文字は送れないので除く
            /// </summary>
            public static string ToSendKeys(string text)
            {
                StringBuilder sb = new StringBuilder();
                foreach (char c in text)
                {
                    switch (c)
                    {
                        case '\r': sb.Append("{ENTER}"); break;
                        case '\t': sb.Append("{TAB}"); break;
                        case '\b': sb.Append("{BACKSPACE}"); break;
                        case (char)0x1B: sb.Append("{ESC}"); break;
                        case (char)0x7F: sb.Append("{DEL}"); break;
                        case '+': case '^': case '%': case '~': case '(': case ')': case '{': case '}': case '[': case ']':
                            sb.Append("{" + c + "}");
                            break;
                        default:
                            if (c >= 0x20)
                            {
                                sb.Append(c);
                            }
                            break;
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// 値と送信コマンドを、今前面にあるウィンドウへキー入力として送る
            /// </summary>
            public void KeySend()
            {
                string value;
                if (TxtStatus == (int)Form.TxtSelect.Txt)
                {
                    value = (FixTxtData.No1 >= 0 && FixTxtData.No1 < MotoData.m_CommonData.FixTextDataList.Count)
                        ? MotoData.m_CommonData.FixTextDataList[FixTxtData.No1].GetData(FixTxtData.No2) : "";
                }
                else
                {
                    DropDownItemParam param = ControllerData.ItemData.DropDownItemParamData;
                    value = ConnectionStatusClass.GetItemValue(param.Category, ControllerData.CtNo, param.SignalId, 0);
                }
                System.Windows.Forms.SendKeys.SendWait(ToSendKeys(value + SendCommand));
            }
        }
    }
}
