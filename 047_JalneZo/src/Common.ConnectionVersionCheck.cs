/*
 * Works out which controller model and firmware level is on the other end of an open network
 * stream by sending version query commands and reading the replies. RV first sends @R19 and takes
 * a model letter and a version number from fixed character positions in the reply. Only when that
 * reply has no version text does it send @R01, and it then tells two older models apart by the
 * reply's length. The resulting CtlVerLevel value is mapped to a controller type. Outside a
 * search, RV also writes the level, the version text, the read and write commands and a position
 * value into the shared controller list entry at nContNo, and checks the detected type against the
 * type already set there.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Net.Mail;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// ツール内で汎用的に使われる部分をまとめたクラス
    /// </summary>
    public partial class Common : INotifyPropertyChanged
    {
        /// <summary>
        /// ツール自身の接続に関する情報をまとめるクラス
        /// </summary>
        public partial class ConnectionStatusClass : INotifyPropertyChanged
        {
            /// <summary>
            /// 設定画面で制御装置をサーチするときに使用する[R19]コマンドの動作確認
            /// </summary>
            /// <param name="ns">接続したネットワーク</param>
            /// <param name="nContNo">コントローラ番号(0～)</param>
            /// <param name="nConnect">接続を継続するかどうか</param>
            /// <param name="NotSearch">サーチ以外での呼び出しかどうか</param>
            /// <param name="nErrorNo">推定したコントローラ型式</param>
            /// <param name="CtVer">コントローラのバージョン</param>
            /// <param name="CtLevel">コントローラのレベル(0～)</param>
            /// <returns>true:結果OK false:結果NG</returns>
            public static bool RV(System.Net.Sockets.NetworkStream ns, 
                int nContNo, bool nConnect, bool NotSearch,
                out Common.ControllerDataClass.CtrlTypeNo nErrorNo,
                out string CtVer, out int CtLevel)
            {
                // ret stays false unless one of the success branches at the end sets it. Level
                // stays -1 when no reply is recognized, and -1 has no case in either switch below.
                bool ret = false;
                int Level = -1;     //標準0～MiO

                // These defaults come back when nothing is parsed: version "-", type SiO and level
                // -1. A search call with no reply therefore still returns true with type SiO.
                CtVer = "-";
                nErrorNo = ControllerDataClass.CtrlTypeNo.SiO;
                CtLevel = -1;

                // There are two passes. Pass 0 always queries @R19. Pass 1 sends @R01 only if pass
                // 0 set Level to onX1_00, so a controller whose @R19 reply already carries a
                // version never gets the second command.
                for (int i = 0; i < 2; i++)
                {
                    string strCommand = "";
                    switch (i)
                    {
                        case 0:
                            strCommand = "@R19\r\n";        //コントローラバージョン
                            break;

                        case 1:
                            if (Level == (int)CtlVerLevel.onX1_00)              //コントローラレベルで古いバージョンの時
                            {
                                strCommand = "@R01\r\n";
                            }
                            break;
                    }

                    string strAnswer = "";
                    // When pass 1 has no command, strAnswer stays empty and parsing is skipped, so
                    // Level keeps whatever pass 0 found.
                    if (strCommand != "")
                    {
                        // Both commands go over the same stream with the same controller number
                        // and keep-connection flag. An empty answer counts as no reply.
                        strAnswer = CTSearchClass.SendData(ns, nContNo, strCommand, nConnect);
                    }

                    if (strAnswer != "")
                    {
                        switch (i)
                        {
                            //@R19(ﾊﾞｰｼﾞｮﾝ)
                            case 0:
                                // A reply that does not start with the @R19 echo is ignored, and
                                // Level stays unchanged.
                                if (strAnswer.StartsWith("@R19"))
                                {
                                    // A reply that is only the echo, alone or followed directly by
                                    // CR LF, has no version data. onX1_00 marks this case so that
                                    // pass 1 sends @R01.
                                    if (strAnswer.StartsWith("@R19\r\n") || strAnswer == "@R19")
                                    {
                                        Level = (int)CtlVerLevel.onX1_00;
                                    }
                                    else
                                    {
                                        // A reply longer than 23 characters uses the long layout,
                                        // where the model letter is at index 24. A shorter reply
                                        // uses the short layout, with the letter at index 4.
                                        if (strAnswer.Length > 23)                       //バージョンがディジタル
                                        {
                                            if (strAnswer.Length > 24 && strAnswer.Substring(24, 1) == "S")
                                            {
                                                // The nine characters from index 15 form a dotted
                                                // version, with NUL padding removed. System.Version
                                                // compares each part as a number. For example,
                                                // 1.25.00 is below 1.30.0 but at least 1.20.0, so it
                                                // gives onX1_02, while 1.05.00 gives onX1_01.
                                                string hVer = strAnswer.Substring(15, 9).Replace("\0", "");
                                                System.Version VerToCompare = System.Version.Parse(hVer);
                                                if (VerToCompare >= new System.Version("1.30.00"))
                                                {
                                                    Level = (int)CtlVerLevel.onX2_00;
                                                }
                                                else if (VerToCompare >= new System.Version("1.20.00"))
                                                {
                                                    Level = (int)CtlVerLevel.onX1_02;
                                                }
                                                else
                                                {
                                                    Level = (int)CtlVerLevel.onX1_01;
                                                }
                                                // The version kept for display is up to 40 characters from
                                                // index 14, with CR and LF removed and trailing
                                                // spaces trimmed.
                                                CtVer = strAnswer.Substring(14, Math.Min(40, strAnswer.Length - 14)).Replace("\r", "").Replace("\n", "").TrimEnd(' ');
                                            }
                                            else if (strAnswer.Length > 24 && strAnswer.Substring(24, 1) == "M")
                                            {
                                                // In the long layout, letter M always maps to
                                                // onX3_00 without reading any version number. The
                                                // display text is cut the same way as for S.
                                                Level = (int)CtlVerLevel.onX3_00;
                                                CtVer = strAnswer.Substring(14, Math.Min(40, strAnswer.Length - 14)).Replace("\r", "").Replace("\n", "").TrimEnd(' ');
                                            }
                                        }
                                        else
                                        {
                                            // Substring(4, 1) is safe here because the reply
                                            // starts with @R19 and is not exactly @R19, so it has
                                            // at least five characters. A letter other than S or M
                                            // leaves Level unchanged.
                                            if (strAnswer.Substring(4, 1) == "S")
                                            {
                                                // Five characters from index 16 form the SiO
                                                // version. For example, 3.10 or 3.20 gives SiO3_10,
                                                // and 3.05 gives SiO2_00 because Version reads the
                                                // minor part as 5.
                                                string hVer = strAnswer.Substring(16, 5).Replace("\0", "");
                                                System.Version VerToCompare = System.Version.Parse(hVer);
                                                if (VerToCompare >= new System.Version("3.10"))
                                                {
                                                    Level = (int)CtlVerLevel.SiO3_10;
                                                }
                                                else
                                                {
                                                    Level = (int)CtlVerLevel.SiO2_00;
                                                }
                                                // The display version drops the first eight
                                                // characters, which are the @R19 echo and the four
                                                // characters after it. It then removes CR and LF and
                                                // trims trailing spaces.
                                                CtVer = strAnswer.Remove(0, "@R19****".Length).Replace("\r", "").Replace("\n", "").TrimEnd(' ');
                                            }
                                            else if (strAnswer.Substring(4, 1) == "M")
                                            {
                                                // Four characters from index 17 are parsed as a
                                                // number. A value of 200 or more gives MiO2_00, 150
                                                // to below 200 gives MiO1_50, and anything lower
                                                // gives MiO1_00.
                                                string hVer = strAnswer.Substring(17, 4).Replace("\0", "");
                                                Double VerToCompare = Double.Parse(hVer);
                                                if (VerToCompare >= 200)
                                                {
                                                    Level = (int)CtlVerLevel.MiO2_00;
                                                }
                                                else if (VerToCompare >= 150)
                                                {
                                                    Level = (int)CtlVerLevel.MiO1_50;
                                                }
                                                else
                                                {
                                                    Level = (int)CtlVerLevel.MiO1_00;
                                                }
                                                CtVer = strAnswer.Remove(0, "@R19****".Length).Replace("\r", "").Replace("\n", "").TrimEnd(' ');
                                            }
                                        }
                                    }
                                }
                                break;

                            //@R01(ﾌﾚｰﾑﾊﾞｯﾌｧ数)
                            case 1:
                                // The @R01 reply is used only to tell two older models apart by
                                // length. More than 8 characters means SiOt, which gets the fixed
                                // version text SiOt. 8 or fewer means MiO.
                                if (strAnswer.StartsWith("@R01"))
                                {
                                    if (strAnswer.Length > 8)       //SiOtは固定でVer値を入れる(準X1.00)
                                    {
                                        Level = (int)CtlVerLevel.onT1_00;
                                        CtVer = "SiOt";
                                    }
                                    else
                                    {
                                        //StringAnswerが4byteしかないのはMiOのみ(MiOXは6byte)
                                        Level = (int)CtlVerLevel.MiO1_00;
                                        CtVer = "MiO";
                                    }
                                }
                                break;
                        }
                    }

                }

                //バージョンからコントローラ型式の推定
                ControllerDataClass.CtrlTypeNo CtrlVal = ControllerDataClass.CtrlTypeNo.SiO;
                // Maps the level to a controller type. SiO2_00 and onX1_00 have no case here, so
                // they leave CtrlVal at SiO, just like the initial -1. onX1_00 remains only when
                // @R01 also got no usable reply.
                switch (Level)
                {
                    case (int)CtlVerLevel.SiO3_10:      //3.10 or earlier [SiO]
                    case (int)CtlVerLevel.onT1_00:      //準X1.00 [SiOt]
                        CtrlVal = ControllerDataClass.CtrlTypeNo.SiO;
                        break;

                    case (int)CtlVerLevel.MiO2_00:      //2.00 or later 
                    case (int)CtlVerLevel.MiO1_50:      //1.50 or later
                    case (int)CtlVerLevel.MiO1_00:      //1.00 or later
                        CtrlVal = ControllerDataClass.CtrlTypeNo.MiO;
                        break;

                    case (int)CtlVerLevel.onX1_01:      //1.01～ [EldaRa]
                    case (int)CtlVerLevel.onX1_02:      //1.02～
                    case (int)CtlVerLevel.onX2_00:      //2.00～
                        CtrlVal = ControllerDataClass.CtrlTypeNo.EldaRa;
                        break;

                    case (int)CtlVerLevel.onX3_00:      //3.00～ [MiOX]
                        CtrlVal = ControllerDataClass.CtrlTypeNo.MiOX;
                        break;
                }

                // A search call (NotSearch false) skips everything below. It returns the estimated
                // type with true whatever Level is, and it changes no shared controller data.
                if (NotSearch)
                {
                    // The level is reported only on this path. On a search, CtLevel stays -1.
                    CtLevel = Level;

                    //サーチ時はConctrollerDataClassが作成されていない場合がある
                    if (nContNo >= 0 && nContNo < MotoData.m_CommonData.lstCtrlData.Count)
                    {
                        // The raw level is stored even when it has no case in the switch below,
                        // such as SiO2_00, onX1_00 or -1.
                        MotoData.m_CommonData.lstCtrlData[nContNo].CtrlLevel = Level;
                    }

                    // For each level, this sets CtVersion, the status read command, the
                    // operation-rights write command and RunPlace on the controller entry. A level
                    // with no case (SiO2_00, onX1_00 or -1) leaves all four fields as they were.
                    switch (Level)
                    {
                        //対象:SiOt
                        case (int)CtlVerLevel.onT1_00:
                            // SiOt and MiO 1.00 both use @R00 and @W02, but their RunPlace values
                            // differ (292 and 390). So the level, not only the type, decides these
                            // values.
                            CtrlVal = ControllerDataClass.CtrlTypeNo.SiO;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R00";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W02";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 292;          //@WO2の16進数の表
                            }
                            break;

                        //対象:SiO 3.10～
                        case (int)CtlVerLevel.SiO3_10:
                            // SiO 3.10 and later uses the same commands and the same RunPlace 1190
                            // as EldaRa 1.01.
                            CtrlVal = ControllerDataClass.CtrlTypeNo.SiO;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R20";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 1190;         //@WO4の16進数の表
                            }
                            break;

                        //対象:MiO
                        case (int)CtlVerLevel.MiO1_00:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.MiO;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R00";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W02";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 390;          //@WO2の16進数の表
                            }
                            break;

                        //対象:MiO 1.50～
                        case (int)CtlVerLevel.MiO1_50:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.MiO;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                // MiO 1.50 moves from @R00/@W02 to @R20/@W04, with RunPlace 404.
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R20";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 404;          //@WO4の16進数の表
                            }
                            break;

                        //対象:MiO 2.00～
                        case (int)CtlVerLevel.MiO2_00:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.MiO;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                // MiO 2.00 and later changes the status command to @R21, keeps
                                // @W04, and uses RunPlace 640.
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R21";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 640;          //@WO2の16進数の表
                            }
                            break;

                        //対象:EldaRa 1.01
                        case (int)CtlVerLevel.onX1_01:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.EldaRa;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R20";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 1190;         //@WO2の16進数の表
                            }
                            break;

                        //対象:EldaRa 1.02
                        case (int)CtlVerLevel.onX1_02:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.EldaRa;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                // From EldaRa 1.02 on, polling uses a longer read command with a
                                // suffix, and the offset drops to 96.
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R9900";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 96;         //@WO2の16進数の表
                            }
                            break;

                        //対象:EldaRa 2.00
                        case (int)CtlVerLevel.onX2_00:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.EldaRa;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                // EldaRa 2.00 keeps RunPlace 96 from 1.02 but reads status with
                                // @R9912 instead of @R9900.
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R9912";    //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 96;         //@WO2の16進数の表
                            }
                            break;

                        //対象:MiOX
                        case (int)CtlVerLevel.onX3_00:
                            CtrlVal = ControllerDataClass.CtrlTypeNo.MiOX;

                            if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = CtVer;
                                // MiOX has its own read command and its own offset, which are kept
                                // apart from EldaRa.
                                MotoData.m_CommonData.lstCtrlData[nContNo].SendCommand = "@R8800";  //コントローラ制御情報
                                MotoData.m_CommonData.lstCtrlData[nContNo].WriteCommand = "@W04";   //コントローラ操作権
                                MotoData.m_CommonData.lstCtrlData[nContNo].RunPlace = 1236;         //@WO2の16進数の表
                            }
                            break;
                    }

                    // When an entry exists, the detected type must match its configured CtrlType.
                    // On a mismatch, nErrorNo carries the detected type and the method returns
                    // false.
                    if (MotoData.m_CommonData.lstCtrlData.Count > nContNo && nContNo != -1)
                    {
                        if (CtrlVal != MotoData.m_CommonData.lstCtrlData[nContNo].CtrlType)
                        {
                            nErrorNo = CtrlVal;
                        }
                        else
                        {
                            // On a match, nErrorNo keeps its SiO default. Success also needs Level
                            // to be at or above SiO2_00 in CtlVerLevel's numeric order. Writing
                            // CtrlType back stores the same value the entry already had.
                            if (Level >= (int)CtlVerLevel.SiO2_00)
                            {
                                MotoData.m_CommonData.lstCtrlData[nContNo].CtrlType = CtrlVal;
                                ret = true;
                            }
                        }
                    }
                    else
                    {
                        // When there is no entry for nContNo, the detected type goes out through
                        // nErrorNo. The method returns true only under the same level test, and
                        // otherwise nErrorNo keeps its SiO default.
                        if (Level >= (int)CtlVerLevel.SiO2_00)
                        {
                            nErrorNo = CtrlVal;
                            ret = true;
                        }
                    }
                }
                else
                {
                    nErrorNo = CtrlVal;
                    ret = true;
                }

                return ret;
            }
        }
    }
}
