using static JalneZo.Common;

namespace JalneZo
{
    /// <summary>
    /// モーター共通情報
    /// </summary>
    public class MotoData
    {
        /// <summary>
        /// 共通データ
        /// </summary>
        public static CommonData m_CommonData = new CommonData();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MotoData()
        {
        }
    }
}
