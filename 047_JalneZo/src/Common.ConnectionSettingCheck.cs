/*
 * Checks the settings of every function on every controller, marks each field that fails, and
 * returns false if any check failed. SettingCheck walks MotoData.m_CommonData.lstCtrlData and each
 * controller's FunctionData list. For each function it calls ColorClear, then switches on
 * FunctionType to a block of checks for that type. A failed check sets Err on one ColorData entry
 * of that function and sets ret to false, and checking carries on. OnCondCheck is the shared test
 * for ON/OFF condition objects. The class also holds property-change helpers, shared network
 * fields and two enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net;
using System.Net.Sockets;
using System.Windows.Threading;
using System.IO;
using System.IO.Ports;
using System.Security.Permissions;

namespace JalneZo
{
    public partial class Common : System.ComponentModel.INotifyPropertyChanged
    {
        #region コントローラ接続状態格納用クラス
        /// <summary>
        /// コントローラ接続状態格納用クラス
        /// </summary>
        public partial class ConnectionStatusClass : System.ComponentModel.INotifyPropertyChanged
        {
            //設定チェック処理
            private bool SettingCheck()
            {
                // ret starts true and is only ever set to false, never back to true, so one failed
                // check anywhere makes the result false. With no controllers, or no functions on
                // any controller, the loops do nothing and the method returns true.
                bool ret = true;

                //全コントローラ分
                for (int i = 0; (i <= (MotoData.m_CommonData.lstCtrlData.Count - 1)); i++)
                {
                    //ファンクション全件分
                    for (int j = 0; (j <= (MotoData.m_CommonData.lstCtrlData[i].FunctionData.Count - 1)); j++)
                    {
                        //色情報クリア
                        MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].ColorClear();

                        // FunctionType is an int compared with FunctionNo members cast to int. A
                        // FunctionType that matches no case gets only the ColorClear call and
                        // leaves ret unchanged. ColorClear runs before any check below, so
                        // whatever it does to the colour data cannot undo an Err flag set in this
                        // pass.
                        switch (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType)
                        {
                            //ランプ表示
                            case (int)Common.FunctionNoClass.FunctionNo.Lamp:
                                // The explicit cast here, like the one in every case, needs the
                                // object's runtime type to match its FunctionType. A mismatch
                                // throws InvalidCastException, which leaves SettingCheck with no
                                // result.
                                Common.FuncClass_Lamp Data0 = (Common.FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data0.IO_ONOFFClass) == false)
                                {
                                    // Example: an ON condition whose Category is -1 makes
                                    // OnCondCheck return false, so the OnCond entry is marked as
                                    // in error.
                                    Data0.ColorData[(int)Common.FuncClass_LampColor.Color.OnCond].Err = true;
                                    // The case does not stop here, so OnLump and OffLump are still
                                    // checked and several entries of one lamp can be marked in the
                                    // same call.
                                    ret = false;
                                }

                                //点灯色
                                if (Data0.OnLump < 0)
                                {
                                    // Any negative OnLump, such as -1, fails this check. Zero and
                                    // every positive value pass, because there is no upper bound.
                                    Data0.ColorData[(int)Common.FuncClass_LampColor.Color.Lmp_ON].Err = true;
                                    ret = false;
                                }

                                //消灯色
                                if (Data0.OffLump < 0)
                                {
                                    // Same rule as the ON colour: a negative OffLump marks
                                    // Lmp_OFF, and there is no upper limit.
                                    Data0.ColorData[(int)Common.FuncClass_LampColor.Color.Lmp_OFF].Err = true;
                                    ret = false;
                                }
                                // break ends the checks for this lamp only. The j loop moves on to
                                // the next function of the same controller.
                                break;

                            //音楽
                            case (int)Common.FunctionNoClass.FunctionNo.Snd:
                                // The sound case checks the ON condition, the start value and the
                                // sound number. Each failure marks its own entry in
                                // FuncClass_SoundColor.
                                Common.FuncClass_Sound Data1 = (Common.FuncClass_Sound)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data1.IO_ONOFFClass) == false)
                                {
                                    // The ON condition is tested through the same OnCondCheck
                                    // helper that every case with an ON condition uses.
                                    Data1.ColorData[(int)Common.FuncClass_SoundColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data1.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // OnCondCheck looks only at Category and SignalId, so a
                                    // negative ONOFFData needs this separate test. It marks
                                    // SND_ON, a different entry from OnCond.
                                    Data1.ColorData[(int)Common.FuncClass_SoundColor.Color.SND_ON].Err = true;
                                    ret = false;
                                }
                                //ファイル
                                if (Data1.SoundNo < 0)
                                {
                                    // A negative SoundNo marks SndNo. Zero and above pass, whether
                                    // or not a matching file exists.
                                    Data1.ColorData[(int)Common.FuncClass_SoundColor.Color.SndNo].Err = true;
                                    ret = false;
                                }
                                // End of the sound checks. Later functions are still visited.
                                break;

                            //ログ出力
                            case (int)Common.FunctionNoClass.FunctionNo.Log:
                                // The log output case checks the condition and start value, the
                                // output target and its file settings, and every log item that
                                // refers to a controller.
                                Common.FuncClass_LogOut Data2 = (Common.FuncClass_LogOut)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data2.IO_ONOFFClass) == false)
                                {
                                    // Marks the OnCond entry of the log colour data when Category
                                    // or SignalId is negative.
                                    Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data2.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // The start value is checked separately from OnCondCheck,
                                    // which does not look at ONOFFData.
                                    Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //出力先設定
                                if (Data2.FileNo < 0)
                                {
                                    // A negative FileNo marks FileNo. The two checks that follow
                                    // act only when FileNo is 0 or 1, so other values pass them.
                                    Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.FileNo].Err = true;
                                    ret = false;
                                }
                                //ファイルパス未設定(通常ファイル)
                                if ((Data2.FileNo == 0) && (Data2.FilePath == ""))
                                {
                                    // Only FileNo 0 needs a FilePath. The == "" test is a value
                                    // comparison, so a null FilePath does not equal "" and is not
                                    // caught here.
                                    Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                {
                                    //ファイルパス未設定(固定ファイル)
                                    if ((Data2.FileNo == 1))
                                    {
                                        //ファイルインデックスチェック
                                        if ((0 <= Data2.FileIndex) && (Data2.FileIndex < MotoData.m_CommonData.FileGenerateData.Count))
                                        {
                                            //設定チェック
                                            if (MotoData.m_CommonData.FileGenerateData[Data2.FileIndex].Check() == false)
                                            {
                                                // With FileNo 1, FileIndex selects an entry in
                                                // FileGenerateData, and that entry's own Check
                                                // result decides this flag. The range test on the
                                                // enclosing if keeps the indexer from throwing.
                                                Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.FixFile].Err = true;
                                                ret = false;
                                            }
                                        }
                                        else
                                        {
                                            // Example: with two FileGenerateData entries,
                                            // FileIndex 2 or -1 fails the range test. It marks
                                            // FileIndex, a different entry from FixFile.
                                            Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.FileIndex].Err = true;
                                            ret = false;
                                        }
                                    }
                                }
                                //出力項目のnoチェック
                                for (int k = 0; k <= Data2.LogItem.LogItem_ControllerData.Count - 1; k++)
                                {
                                    //参照元CTRLNoが0未満、もしくは、登録数以上の場合
                                    if (Data2.LogItem.LogItem_ControllerData[k].CtNo < 0 ||
                                        Data2.LogItem.LogItem_ControllerData[k].CtNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                    {
                                        // CtNo must name an existing controller. With three
                                        // controllers, 0 to 2 pass and 3 fails. Every log item
                                        // shares the one LogItem flag, so a marked flag does not
                                        // say which item failed.
                                        Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }
                                    //種別が0未満、もしくは、カテゴリ数以上の場合
                                    if (Data2.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category < 0 ||
                                        Data2.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category >= 30)
                                    {
                                        // Category must lie from 0 to 29 inclusive. For example,
                                        // 29 passes and 30 fails.
                                        Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }

                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data2.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The controller tested here is lstCtrlData[i], the one
                                        // that owns this function, not the controller the item
                                        // names through CtNo. An Encoder item passes only when the
                                        // owning controller's type is MiOX.
                                        Data2.ColorData[(int)Common.FuncClass_LogOutColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the log output checks. Items are not removed or changed,
                                // only flagged.
                                break;

                            //アラーム
                            case (int)Common.FunctionNoClass.FunctionNo.Alert:
                                // The alarm case checks the ON condition, the start value, the
                                // alarm number and, when automatic closing is selected, the close
                                // condition.
                                Common.FuncClass_Alarm Data3 = (Common.FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data3.IO_ONOFFClass) == false)
                                {
                                    // Marks the alarm's OnCond entry through the shared
                                    // OnCondCheck test.
                                    Data3.ColorData[(int)Common.FuncClass_AlarmColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data3.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start, in addition to any OnCond
                                    // flag from the test above.
                                    Data3.ColorData[(int)Common.FuncClass_AlarmColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //アラーム番号
                                if (Data3.AlarmNo < 0)
                                {
                                    // A negative AlarmNo fails. There is no upper bound.
                                    Data3.ColorData[(int)Common.FuncClass_AlarmColor.Color.AlarmNo].Err = true;
                                    ret = false;
                                }
                                //自動解除を行う場合で解除条件のチェック
                                if (Data3.CloseEna == (int)Common.FuncClass_Alarm.CloseSelect.Close)
                                {
                                    // CloseCond is tested only when CloseEna equals
                                    // CloseSelect.Close. With any other value, an unset close
                                    // condition is not reported.
                                    if (OnCondCheck(Data3.CloseCond) == false)
                                    {
                                        // The close condition uses the same Category and SignalId
                                        // rule as the ON condition, but its failure marks Close.
                                        Data3.ColorData[(int)Common.FuncClass_AlarmColor.Color.Close].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the alarm checks.
                                break;

                            //snapshot
                            case (int)Common.FunctionNoClass.FunctionNo.Snap:
                                // The snapshot case repeats the log output rules: condition, start
                                // value, camera ID, output target, file settings and controller
                                // items. All of its flags go into FuncClass_SafieColor.
                                Common.FuncClass_Safie Data4 = (Common.FuncClass_Safie)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data4.IO_ONOFFClass) == false)
                                {
                                    // The ON condition failure marks OnCond in the snapshot colour
                                    // data.
                                    Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data4.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //カメラID
                                if (Data4.CameraID == "")
                                {
                                    // An empty CameraID fails. As with the other string tests, a
                                    // null value does not equal "" and passes.
                                    Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.CameraID].Err = true;
                                    ret = false;
                                }
                                //出力先設定
                                if (Data4.FileNo < 0)
                                {
                                    // A negative FileNo marks FileNo. FileNo 0 and 1 lead to the
                                    // two extra checks below.
                                    Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.FileNo].Err = true;
                                    ret = false;
                                }
                                //ファイルパス未設定(通常ファイル)
                                if ((Data4.FileNo == 0) && (Data4.FilePath == ""))
                                {
                                    // FileNo 0 requires a non-empty FilePath.
                                    Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                {
                                    //ファイルパス未設定(固定ファイル)
                                    if ((Data4.FileNo == 1))
                                    {
                                        //ファイルインデックスチェック
                                        if ((0 <= Data4.FileIndex) && (Data4.FileIndex < MotoData.m_CommonData.FileGenerateData.Count))
                                        {
                                            //設定チェック
                                            if (MotoData.m_CommonData.FileGenerateData[Data4.FileIndex].Check() == false)
                                            {
                                                // FileNo 1 with a valid index still fails if the
                                                // selected FileGenerateData entry's Check returns
                                                // false.
                                                Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.FixFile].Err = true;
                                                ret = false;
                                            }
                                        }
                                        else
                                        {
                                            // An index outside 0 to Count-1 marks FileIndex, and
                                            // the entry is not read at all.
                                            Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.FileIndex].Err = true;
                                            ret = false;
                                        }
                                    }
                                }
                                //出力項目のnoチェック
                                for (int k = 0; k <= Data4.LogItem.LogItem_ControllerData.Count - 1; k++)
                                {
                                    //参照元CTRLNoが0未満、もしくは、登録数以上の場合
                                    if (Data4.LogItem.LogItem_ControllerData[k].CtNo < 0 ||
                                        Data4.LogItem.LogItem_ControllerData[k].CtNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                    {
                                        // Each item's CtNo must be from 0 to the controller count
                                        // minus 1.
                                        Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }
                                    //種別が0未満、もしくは、カテゴリ数以上の場合
                                    if (Data4.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category < 0 ||
                                        Data4.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category >= 30)
                                    {
                                        // Category is limited to 0 to 29 inclusive, the same range
                                        // the log case uses.
                                        Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }

                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data4.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category is allowed only when the owning
                                        // controller lstCtrlData[i] is of type MiOX.
                                        Data4.ColorData[(int)Common.FuncClass_SafieColor.Color.LogItem].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the snapshot checks.
                                break;

                            //メール
                            case (int)Common.FunctionNoClass.FunctionNo.Mail:
                                // The mail case checks the condition and start value, the SMTP
                                // settings, each attachment and the template's controller items.
                                // Attachment and template failures share one Attach flag.
                                Common.FuncClass_Mail Data5 = (Common.FuncClass_Mail)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data5.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for mail when the ON condition has a negative
                                    // Category or SignalId.
                                    Data5.ColorData[(int)Common.FuncClass_MailColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data5.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //SMTP設定チェック
                                if (Data5.SMTPData.Type < 0 ||
                                    Data5.SMTPData.SMTP_Name == "" ||
                                    Convert.ToInt32(Data5.SMTPData.Port) < 0 || Convert.ToInt32(Data5.SMTPData.Port) > 65535 ||
                                    Data5.SMTPData.From == "" || ((Data5.SMTPData.Auth == false) && (Data5.SMTPData.User == "")))
                                {
                                    // Any one of these fails SMTP: negative Type, empty SMTP_Name,
                                    // Port outside 0 to 65535, empty From, or Auth false with
                                    // empty User. For example, Port "70000" fails and "25" passes.
                                    // A Port that Convert.ToInt32 cannot convert raises an
                                    // exception that leaves SettingCheck.
                                    Data5.ColorData[(int)Common.FuncClass_MailColor.Color.SMTP].Err = true;
                                    // All SMTP failures collapse into this single flag and one ret
                                    // update.
                                    ret = false;
                                }
                                //添付ファイルチェック
                                for (int k = 0; k <= Data5.Contents.Attachments.Count - 1; k++)
                                {
                                    //通常ファイル、テンプレートファイル
                                    if ((Data5.Contents.Attachments[k].Type == (int)Common.SendContentClass.Attach.Normal) ||
                                        (Data5.Contents.Attachments[k].Type == (int)Common.SendContentClass.Attach.TemplateNomal))
                                    {
                                        //未設定
                                        if (Data5.Contents.Attachments[k].FilePath == "")
                                        {
                                            // Normal and TemplateNomal attachments need a
                                            // non-empty FilePath. Attachment types that are
                                            // neither these nor Fix get no check in this loop.
                                            Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                            ret = false;
                                        }
                                    }
                                    //固定ファイル
                                    else if (Data5.Contents.Attachments[k].Type == (int)Common.SendContentClass.Attach.Fix)
                                    {
                                        //ファイルインデックスチェック
                                        if ((0 <= Data5.Contents.Attachments[k].Index) && (Data5.Contents.Attachments[k].Index < MotoData.m_CommonData.FileGenerateData.Count))
                                        {
                                            //設定チェック
                                            if (MotoData.m_CommonData.FileGenerateData[Data5.Contents.Attachments[k].Index].Check() == false)
                                            {
                                                // A Fix attachment's Index selects a
                                                // FileGenerateData entry, and that entry's Check
                                                // result decides the flag.
                                                Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                                ret = false;
                                            }
                                        }
                                        else
                                        {
                                            // An out-of-range Index marks the same Attach entry as
                                            // a failed Check, unlike the log case, which has a
                                            // separate FileIndex entry.
                                            Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                            ret = false;
                                        }
                                    }
                                }
                                //テンプレートの出力項目のnoチェック
                                for (int k = 0; k <= Data5.Contents.LogItem.LogItem_ControllerData.Count - 1; k++)
                                {
                                    //参照元CTRLNoが0未満、もしくは、登録数以上の場合
                                    if (Data5.Contents.LogItem.LogItem_ControllerData[k].CtNo < 0 ||
                                        Data5.Contents.LogItem.LogItem_ControllerData[k].CtNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                    {
                                        // Template items are checked against the controller count.
                                        // With two controllers, CtNo 2 fails.
                                        Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                        ret = false;
                                    }
                                    //種別が0未満、もしくは、カテゴリ数以上の場合
                                    if (Data5.Contents.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category < 0 ||
                                        Data5.Contents.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category >= 30)
                                    {
                                        // The template item's Category must be 0 to 29, and a
                                        // failure again lands on Attach.
                                        Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                        ret = false;
                                    }

                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data5.Contents.LogItem.LogItem_ControllerData[k].ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category needs the owning controller
                                        // lstCtrlData[i] to be MiOX. Otherwise Attach is marked.
                                        Data5.ColorData[(int)Common.FuncClass_MailColor.Color.Attach].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the mail checks.
                                break;

                            //写真
                            case (int)Common.FunctionNoClass.FunctionNo.Captur:
                                // The photo case checks the ON condition and start value, whether
                                // the chosen camera is connected, the file name setting and, for
                                // PhotoNo 0, the output folder.
                                Common.FuncClass_Photo Data6 = (Common.FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data6.IO_ONOFFClass) == false)
                                {
                                    // Marks the photo's OnCond entry when OnCondCheck fails.
                                    Data6.ColorData[(int)Common.FuncClass_PhotoColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data6.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data6.ColorData[(int)Common.FuncClass_PhotoColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //カメラチェック
                                if (MotoData.m_CommonData.VideoCameraData.CameraConnected(Data6.Moniker) == false)
                                {
                                    // The camera test is whatever VideoCameraData.CameraConnected
                                    // reports for this Moniker at the time of the call, and false
                                    // marks Camera.
                                    Data6.ColorData[(int)Common.FuncClass_PhotoColor.Color.Camera].Err = true;
                                    ret = false;
                                }
                                //ファイル名設定
                                if (Data6.PhotoNo < 0)
                                {
                                    // A negative PhotoNo marks FileNo. The PhotoNo field is
                                    // tested, although the colour entry is named FileNo.
                                    Data6.ColorData[(int)Common.FuncClass_PhotoColor.Color.FileNo].Err = true;
                                    ret = false;
                                }
                                //出力フォルダ未設定(通常ファイル)
                                if ((Data6.PhotoNo == 0) && (Data6.FolderPath == ""))
                                {
                                    // Only PhotoNo 0 requires a FolderPath. Any other non-negative
                                    // PhotoNo skips the folder check.
                                    Data6.ColorData[(int)Common.FuncClass_PhotoColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                // End of the photo checks.
                                break;

                            //動画
                            case (int)Common.FunctionNoClass.FunctionNo.Video:
                                // The video case checks the condition and start value, the before
                                // and after second counts, the camera, the microphone when sound
                                // capture is on, and the output folder.
                                Common.FuncClass_Video Data7 = (Common.FuncClass_Video)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data7.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for video when Category or SignalId is
                                    // negative.
                                    Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data7.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //記録開始秒数チェック
                                {
                                    // The -1 start value is overwritten by TryParse in every case.
                                    // When parsing fails, the else branch marks the field and t is
                                    // not read.
                                    int t = -1;
                                    // Before is text. For example, "5" parses and passes, "20"
                                    // parses but fails the range test, and "abc", "" or null fail
                                    // to parse and go to the else branch.
                                    if (int.TryParse(Data7.Before, out t))
                                    {
                                        // The accepted range is 0 to 15 inclusive, so 15 passes
                                        // and 16 or -1 fail.
                                        if ((t < 0) || (t > 15))
                                        {
                                            // An out-of-range Before value marks Before.
                                            Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.Before].Err = true;
                                            ret = false;
                                        }
                                    }
                                    else
                                    {
                                        // Text that is not an integer marks the same Before entry
                                        // as an out-of-range number.
                                        Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.Before].Err = true;
                                        ret = false;
                                    }
                                }
                                //記録終了秒数チェック
                                {
                                    // This second block has its own t, because each brace block is
                                    // a separate scope.
                                    int t = -1;
                                    // After follows the same parse-then-range rule as Before. For
                                    // example, "0" passes and "x" fails.
                                    if (int.TryParse(Data7.After, out t))
                                    {
                                        // After must also be 0 to 15 inclusive.
                                        if ((t < 0) || (t > 15))
                                        {
                                            // An out-of-range After marks After.
                                            Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.After].Err = true;
                                            ret = false;
                                        }
                                    }
                                    else
                                    {
                                        // After text that cannot be parsed marks After.
                                        Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.After].Err = true;
                                        ret = false;
                                    }
                                }
                                //カメラチェック
                                if (MotoData.m_CommonData.VideoCameraData.CameraConnected(Data7.Moniker) == false)
                                {
                                    // The camera connection check for video marks Cam, which is a
                                    // different entry name from the photo case's Camera.
                                    Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.Cam].Err = true;
                                    ret = false;
                                }
                                //マイク取り込みありの場合
                                if (Data7.WaveEna > 0)
                                {
                                    //マイク指定されている場合
                                    if (Data7.MikeGuid != null)
                                    {
                                        // The microphone is checked only when WaveEna is greater
                                        // than 0 and MikeGuid is not null. A null MikeGuid passes
                                        // with no device check.
                                        if (MotoData.m_CommonData.VideoCameraData.MikeConnected(Data7.MikeGuid) == false)
                                        {
                                            Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.WaveDev].Err = true;
                                            ret = false;
                                        }
                                    }
                                }
                                //出力フォルダチェック
                                if (Data7.FolderPath == "")
                                {
                                    // Video always requires a non-empty FolderPath. There is no
                                    // number setting to bypass it as in the photo case.
                                    Data7.ColorData[(int)Common.FuncClass_VideoColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                // End of the video checks.
                                break;

                            //アプリケーション起動
                            case (int)Common.FunctionNoClass.FunctionNo.Exe:
                                // The application launch case checks the condition and start
                                // value, the executable path and, when CloseEna is greater than 0,
                                // the close condition.
                                Common.FuncClass_Exe Data8 = (Common.FuncClass_Exe)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data8.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the launch function.
                                    Data8.ColorData[(int)Common.FuncClass_ExeColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data8.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data8.ColorData[(int)Common.FuncClass_ExeColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //実行ファイルチェック
                                if (Data8.FilePath == "")
                                {
                                    // An empty FilePath fails. Whether the file exists is not
                                    // tested here.
                                    Data8.ColorData[(int)Common.FuncClass_ExeColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                //自動解除を行う場合で解除条件のチェック
                                if (Data8.CloseEna > 0)
                                {
                                    // Unlike the alarm case, which compares CloseEna with one enum
                                    // value, any CloseEna above 0 turns on the close condition
                                    // check.
                                    if (OnCondCheck(Data8.CloseCond) == false)
                                    {
                                        // A close condition with a negative Category or SignalId
                                        // marks Close.
                                        Data8.ColorData[(int)Common.FuncClass_ExeColor.Color.Close].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the launch checks.
                                break;

                            //パワーポイント
                            case (int)Common.FunctionNoClass.FunctionNo.PowerPoint:
                                // The PowerPoint case checks the condition and start value, then
                                // either the file path or the slide number, depending on
                                // PowerPointNo.
                                Common.FuncClass_PowerPoint Data9 = (Common.FuncClass_PowerPoint)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data9.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for PowerPoint.
                                    Data9.ColorData[(int)Common.FuncClass_PowerPointColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data9.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data9.ColorData[(int)Common.FuncClass_PowerPointColor.Color.Start].Err = true;
                                    ret = false;
                                }

                                //ファイル指定
                                if (Data9.PowerPointNo == 0)
                                {
                                    //ファイルパスチェック
                                    if (Data9.FilePath == "")
                                    {
                                        // With PowerPointNo 0, only the file path is required, and
                                        // SlideNo is not read.
                                        Data9.ColorData[(int)Common.FuncClass_PowerPointColor.Color.FilePath].Err = true;
                                        ret = false;
                                    }
                                }
                                //スライド指定
                                else if (Data9.PowerPointNo == (int)Common.FuncClass_PowerPoint.PowerPointSelect.Page)
                                {
                                    //スライド数指定
                                    int SlideNo = -1;
                                    // With PowerPointNo equal to Page, SlideNo is text that must
                                    // parse as an integer. PowerPointNo values other than 0 and
                                    // Page get neither check.
                                    if (int.TryParse(Data9.SlideNo, out SlideNo))
                                    {
                                        // Slides count from 1 here. For example, "1" passes, while
                                        // "0" and "-3" fail.
                                        if (SlideNo <= 0)
                                        {
                                            Data9.ColorData[(int)Common.FuncClass_PowerPointColor.Color.SlideNo].Err = true;
                                            ret = false;
                                        }
                                    }
                                    else
                                    {
                                        // Unparseable or empty SlideNo text marks SlideNo, just as
                                        // a zero value does.
                                        Data9.ColorData[(int)Common.FuncClass_PowerPointColor.Color.SlideNo].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the PowerPoint checks.
                                break;

                            //PDF
                            case (int)Common.FunctionNoClass.FunctionNo.Pdf:
                                // The PDF case applies the PowerPoint rules to a FuncClass_Pdf
                                // object, using its own PowerPointSelect enum and the
                                // FuncClass_PdfColor entries.
                                Common.FuncClass_Pdf Data22 = (Common.FuncClass_Pdf)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data22.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for PDF.
                                    Data22.ColorData[(int)Common.FuncClass_PdfColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data22.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data22.ColorData[(int)Common.FuncClass_PdfColor.Color.Start].Err = true;
                                    ret = false;
                                }

                                //ファイル指定
                                if (Data22.PowerPointNo == 0)
                                {
                                    //ファイルパスチェック
                                    if (Data22.FilePath == "")
                                    {
                                        // With PowerPointNo 0, the PDF needs a non-empty FilePath.
                                        Data22.ColorData[(int)Common.FuncClass_PdfColor.Color.FilePath].Err = true;
                                        ret = false;
                                    }
                                }
                                //スライド指定
                                else if (Data22.PowerPointNo == (int)Common.FuncClass_Pdf.PowerPointSelect.Page)
                                {
                                    //スライド数指定
                                    int SlideNo = -1;
                                    // With the Page selection, SlideNo must parse as an integer.
                                    if (int.TryParse(Data22.SlideNo, out SlideNo))
                                    {
                                        if (SlideNo <= 0)
                                        {
                                            // A parsed SlideNo of 0 or less fails, so "1" is the
                                            // smallest accepted value.
                                            Data22.ColorData[(int)Common.FuncClass_PdfColor.Color.SlideNo].Err = true;
                                            ret = false;
                                        }
                                    }
                                    else
                                    {
                                        // Text that does not parse marks SlideNo.
                                        Data22.ColorData[(int)Common.FuncClass_PdfColor.Color.SlideNo].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the PDF checks.
                                break;

                            //マクロ
                            case (int)Common.FunctionNoClass.FunctionNo.Macro:
                                // The macro case checks the condition and start value, the library
                                // path, the method name and the argument list.
                                Common.FuncClass_Macro Data10 = (Common.FuncClass_Macro)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data10.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the macro.
                                    Data10.ColorData[(int)Common.FuncClass_MacroColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data10.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data10.ColorData[(int)Common.FuncClass_MacroColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //掛けるdll
                                if (Data10.FilePath == "")
                                {
                                    // An empty FilePath for the library to load marks FilePath.
                                    // Existence is not tested.
                                    Data10.ColorData[(int)Common.FuncClass_MacroColor.Color.FilePath].Err = true;
                                    ret = false;
                                }
                                //パラメータ未設定
                                if (Data10.MethodName == "")
                                {
                                    // An empty MethodName marks MtName.
                                    Data10.ColorData[(int)Common.FuncClass_MacroColor.Color.MtName].Err = true;
                                    ret = false;
                                }
                                //パラメータ設定
                                for (int k = 0; (k < Data10.ArgumentData.Count); k++)
                                {
                                    //種別が等幅タグでない
                                    if (Data10.ArgumentData[k].Type != (int)Common.MacroArgumentDataClass.Category.MonospacedTag)
                                    {
                                        //固定テキストに対するインデックスチェック
                                        if (Data10.ArgumentData[k].FixTxtData.No1 < 0 ||
                                            Data10.ArgumentData[k].FixTxtData.No2 < 0)
                                        {
                                            // Like every other check in this method, this one
                                            // marks the MtArg field and sets ret to false. The
                                            // break leaves only the argument loop, after the first
                                            // bad argument, and the switch case goes on.
                                            Data10.ColorData[(int)Common.FuncClass_MacroColor.Color.MtArg].Err = true;
                                            ret = false;
                                            break;
                                        }
                                    }
                                }
                                // Only arguments whose Type is not MonospacedTag have their
                                // FixTxtData numbers tested, and here only the lower bound of 0
                                // applies, with no upper limit as in other cases.
                                break;

                            //CTシート取得
                            case (int)Common.FunctionNoClass.FunctionNo.CtToExcelGet:
                                // The CT sheet case checks the condition and start value and the
                                // sheet file. Depending on TxtStatus, it then checks either
                                // fixed-text numbers or a controller item.
                                Common.FuncClass_CtToExcel Data17 = (Common.FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data17.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the CT sheet function.
                                    Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //開始条件
                                if (Data17.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks Start.
                                    Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.Start].Err = true;
                                    ret = false;
                                }
                                //シート名
                                if (Data17.FileName == "" || Data17.FilePath == "")
                                {
                                    // FileName and FilePath must both be non-empty. Either one
                                    // empty marks the single FilePath entry.
                                    Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.FilePath].Err = true;
                                    ret = false;
                                }

                                //入力先が文字数の場合
                                if (Data17.TxtStatus == (int)Common.FuncClass_CtToExcel.Form.TxtSelect.Txt)
                                {
                                    //固定テキスト番号のチェック
                                    if (0 > Data17.FixTxtData.No1 || 16 < Data17.FixTxtData.No1)
                                    {
                                        // No1 must be 0 to 16 inclusive. For example, 16 passes
                                        // and 17 fails.
                                        Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.NoHigh].Err = true;
                                        ret = false;
                                    }
                                    // No2 has a narrower range of 0 to 3 inclusive, so 4 fails.
                                    if (0 > Data17.FixTxtData.No2 || 3 < Data17.FixTxtData.No2)
                                    {
                                        // A No2 failure marks NoLow, separate from No1's NoHigh.
                                        Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.NoLow].Err = true;
                                        ret = false;
                                    }
                                }

                                //入力先がIOの場合
                                if (Data17.TxtStatus == (int)Common.FuncClass_CtToExcel.Form.TxtSelect.IO)
                                {
                                    //USBデバイスNo
                                    if (Data17.ControllerData.CtNo < 0)
                                    {
                                        // In this case, CtNo is checked only against 0. A number
                                        // at or above the controller count is not caught here.
                                        Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.CtNo].Err = true;
                                        ret = false;
                                    }

                                    //カテゴリ
                                    if (Data17.ControllerData.ItemData.DropDownItemParamData.Category < 0)
                                    {
                                        // Category is checked only against 0 here, with no upper
                                        // limit of 30 as in the log and branch cases.
                                        Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.Category].Err = true;
                                        ret = false;
                                    }

                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data17.ControllerData.ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category marks Category unless the owning
                                        // controller lstCtrlData[i] is of type MiOX.
                                        Data17.ColorData[(int)Common.FuncClass_CtToExcelColor.Color.Category].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the CT sheet checks. The Txt and IO blocks are separate
                                // ifs, but at most one can match a given TxtStatus.
                                break;

                            //CTメモリ取得
                            case (int)Common.FunctionNoClass.FunctionNo.CtToMemoryGet:
                                // The CT memory case checks only the ON condition and the data
                                // name. It has no separate ONOFFData start check.
                                Common.FuncClass_CtToMemory Data19 = (Common.FuncClass_CtToMemory)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data19.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the CT memory function.
                                    Data19.ColorData[(int)Common.FuncClass_CtToMemoryColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //データ名
                                if (Data19.MemoryName == "")
                                {
                                    // An empty MemoryName marks MemName.
                                    Data19.ColorData[(int)Common.FuncClass_CtToMemoryColor.Color.MemName].Err = true;
                                    ret = false;
                                }
                                // End of the CT memory checks.
                                break;

                            //条件分岐
                            case (int)Common.FunctionNoClass.FunctionNo.CondSelect:
                                // The condition branch case checks the ON condition. Then,
                                // depending on TxtStatus, it checks either fixed-text numbers or a
                                // controller item with both bounds.
                                Common.FuncClass_Enter Data23 = (Common.FuncClass_Enter)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (OnCondCheck(Data23.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the branch function. No start value is
                                    // checked in this case.
                                    Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.OnCond].Err = true;
                                    ret = false;
                                }

                                //入力先が文字数の場合
                                if (Data23.TxtStatus == (int)Common.FuncClass_Enter.Form.TxtSelect.Txt)
                                {
                                    //固定テキスト番号のチェック
                                    if (0 > Data23.FixTxtData.No1 || 16 < Data23.FixTxtData.No1)
                                    {
                                        // No1 outside 0 to 16 marks No1.
                                        Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.No1].Err = true;
                                        ret = false;
                                    }
                                    // No2 must be 0 to 3. For example, 3 passes and 4 fails.
                                    if (0 > Data23.FixTxtData.No2 || 3 < Data23.FixTxtData.No2)
                                    {
                                        // A No2 failure marks No2.
                                        Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.No2].Err = true;
                                        ret = false;
                                    }
                                }
                                //入力先がIOの場合
                                else if (Data23.TxtStatus == (int)Common.FuncClass_Enter.Form.TxtSelect.IO)
                                {
                                    //USBデバイスNo
                                    if (Data23.ControllerData.CtNo < 0 || Data23.ControllerData.CtNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                    {
                                        // Here CtNo has both bounds. With four controllers, 0 to 3
                                        // pass, and -1 or 4 fail.
                                        Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.CTNo].Err = true;
                                        ret = false;
                                    }
                                    //カテゴリ
                                    if (Data23.ControllerData.ItemData.DropDownItemParamData.Category < 0 || Data23.ControllerData.ItemData.DropDownItemParamData.Category >= 30)
                                    {
                                        // Category must be 0 to 29 inclusive, and a failure marks
                                        // CTCategory.
                                        Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.CTCategory].Err = true;
                                        ret = false;
                                    }
                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data23.ControllerData.ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category also marks CTCategory when the
                                        // owning controller is not MiOX.
                                        Data23.ColorData[(int)Common.FuncClass_EnterColor.Color.CTCategory].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the branch checks. A TxtStatus that is neither Txt nor IO
                                // gets no further checks.
                                break;

                            //表示画面
                            case (int)Common.FunctionNoClass.FunctionNo.DisPlay:
                                // The display case tolerates an unset ON condition for some
                                // categories, and checks the fixed-text numbers only for certain
                                // categories when OutputOK is on.
                                Common.FuncClass_Display Data20 = (Common.FuncClass_Display)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件(カウント種別はON/OFF条件が未設定では無いことをチェック)
                                if (OnCondCheck(Data20.IO_ONOFFClass) == false)
                                {
                                    // A failed OnCondCheck is reported only if Category is not 7,
                                    // 8, 9, 25, 26, 27, 28 or 29. For example, Category 8 with
                                    // SignalId -1 passes, while Category -1 is not in the list and
                                    // is marked.
                                    if (Data20.IO_ONOFFClass.DropDownItemParamData.Category != 7 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 8 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 9 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 29 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 25 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 26 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 27 &&
                                        Data20.IO_ONOFFClass.DropDownItemParamData.Category != 28)
                                    { 
                                        // Marks OnCond for the display when the category is
                                        // outside the tolerated set.
                                        Data20.ColorData[(int)Common.FuncClass_DisplayColor.Color.OnCond].Err = true;
                                        ret = false;
                                    }
                                }

                                //OK表示値の固定文字列それぞれのチェック
                                if (Data20.IO_ONOFFClass.DropDownItemParamData.Category == 3 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 4 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 5 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 10 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 11 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 12 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 7 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 8 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 25 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 27 ||
                                    Data20.IO_ONOFFClass.DropDownItemParamData.Category == 29)
                                {
                                    // The fixed-text check needs both a listed category and
                                    // OutputOK above 0. For example, Category 9 is absent from
                                    // this list, so its numbers are never checked even with
                                    // OutputOK on.
                                    if (Data20.OutputOK > 0)
                                    {
                                        //固定文字列取得のチェック
                                        if (0 > Data20.FixTxtData.No1 || 16 < Data20.FixTxtData.No1)
                                        {
                                            // No1 outside 0 to 16 marks No1.
                                            Data20.ColorData[(int)Common.FuncClass_DisplayColor.Color.No1].Err = true;
                                            ret = false;
                                        }
                                        //固定文字列ファイル名取得のチェック
                                        if (0 > Data20.FixTxtData.No2 || 3 < Data20.FixTxtData.No2)
                                        {
                                            // No2 outside 0 to 3 marks No2.
                                            Data20.ColorData[(int)Common.FuncClass_DisplayColor.Color.No2].Err = true;
                                            ret = false;
                                        }
                                    }
                                }
                                // End of the display checks.
                                break;

                            //カレンダー
                            case (int)Common.FunctionNoClass.FunctionNo.Calender:
                                // The calendar case has no ON condition checks. Its only test is
                                // the output data's own Data_Ari_Check.
                                Common.FuncClass_Calender Data3a = (Common.FuncClass_Calender)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //出力項目のデータなし情報チェック
                                if (Data3a.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // A false Data_Ari_Check on EtherOutputData marks DtNashi.
                                    Data3a.ColorData[(int)Common.FuncClass_CalenderColor.Color.DtNashi].Err = true;
                                    ret = false;
                                }
                                // End of the calendar check.
                                break;

                            //ボタン
                            case (int)Common.FunctionNoClass.FunctionNo.Button:
                                // The button case likewise tests only its output data with
                                // Data_Ari_Check.
                                Common.FuncClass_Button Data4a = (Common.FuncClass_Button)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //出力項目のデータなし情報チェック
                                if (Data4a.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // A false result marks DtNashi in the button colour data.
                                    Data4a.ColorData[(int)Common.FuncClass_ButtonColor.Color.DtNashi].Err = true;
                                    ret = false;
                                }
                                // End of the button check.
                                break;

                            //トグル
                            case (int)Common.FunctionNoClass.FunctionNo.Toggle:
                                // The toggle case, like the calendar and button cases, relies only
                                // on Data_Ari_Check of its output data.
                                Common.FuncClass_Toggle Data6a = (Common.FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //出力項目のデータなし情報チェック
                                if (Data6a.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // A false result marks DtNashi for the toggle.
                                    Data6a.ColorData[(int)Common.FuncClass_ToggleColor.Color.DtNashi].Err = true;
                                    ret = false;
                                }
                                // End of the toggle check.
                                break;

                            //バーコード表示
                            case (int)Common.FunctionNoClass.FunctionNo.Barcode:
                                // The barcode case checks the content, the output data, the two
                                // optional alert settings, and the input target chosen by
                                // TxtStatus. Two FixTxtData pairs are involved, each with its own
                                // flags.
                                Common.FuncClass_Barcode Data10a = (Common.FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //バーコード番号
                                if (Data10a.BarcodeContent == "")
                                {
                                    // An empty BarcodeContent marks BarCode.
                                    Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.BarCode].Err = true;
                                    ret = false;
                                }

                                //出力項目のデータなし情報チェック
                                if (Data10a.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // Output data that fails Data_Ari_Check marks DtNashi.
                                    Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.DtNashi].Err = true;
                                    ret = false;
                                }

                                //アラート文字数:OK判定の場合
                                {
                                    // The FixTxtData numbers are checked only when OutputOK is
                                    // above 0. With OutputOK 0, out-of-range numbers pass.
                                    if (Data10a.OutputOK > 0)
                                    {
                                        //固定文字列番号のチェック
                                        if (0 > Data10a.FixTxtData.No1 || 16 < Data10a.FixTxtData.No1)
                                        {
                                            // No1 of FixTxtData outside 0 to 16 marks No1.
                                            Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.No1].Err = true;
                                            ret = false;
                                        }
                                        //ファイル名番号のチェック
                                        if (0 > Data10a.FixTxtData.No2 || 3 < Data10a.FixTxtData.No2)
                                        {
                                            // No2 of FixTxtData outside 0 to 3 marks No2.
                                            Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.No2].Err = true;
                                            ret = false;
                                        }
                                    }
                                }

                                //スキャンOK表示:OK判定の場合
                                {
                                    // When ScanOutputOK is above 0, the ScanAlert data is checked
                                    // with its own Data_Ari_Check.
                                    if (Data10a.ScanOutputOK > 0)
                                    {
                                        //出力項目のデータなし情報チェック
                                        if (Data10a.ScanAlert.Data_Ari_Check() == false)
                                        {
                                            // The ScanAlert failure marks DtNashi2, kept apart
                                            // from the main output's DtNashi.
                                            Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.DtNashi2].Err = true;
                                            ret = false;
                                        }
                                    }
                                }

                                //入力先が文字数の場合
                                if (Data10a.TxtStatus == (int)Common.FuncClass_Barcode.Form.TxtSelect.Txt)
                                {
                                    //固定テキスト番号のチェック
                                    if (0 > Data10a.FixTxtData_Value.No1 || 16 < Data10a.FixTxtData_Value.No1)
                                    {
                                        // For the Txt input target, the second pair
                                        // FixTxtData_Value is checked, and No1 outside 0 to 16
                                        // marks No3.
                                        Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.No3].Err = true;
                                        ret = false;
                                    }
                                    if (0 > Data10a.FixTxtData_Value.No2 || 3 < Data10a.FixTxtData_Value.No2)
                                    {
                                        // FixTxtData_Value.No2 outside 0 to 3 marks No4.
                                        Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.No4].Err = true;
                                        ret = false;
                                    }
                                }
                                //入力先がIOの場合
                                else if (Data10a.TxtStatus == (int)Common.FuncClass_Barcode.Form.TxtSelect.IO)
                                {
                                    //USBデバイスNo
                                    if (Data10a.ControllerData.CtNo < 0 || Data10a.ControllerData.CtNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                    {
                                        // For the IO input target, CtNo must be from 0 to the
                                        // controller count minus 1.
                                        Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.CTNo].Err = true;
                                        ret = false;
                                    }
                                    //カテゴリ
                                    if (Data10a.ControllerData.ItemData.DropDownItemParamData.Category < 0 || Data10a.ControllerData.ItemData.DropDownItemParamData.Category >= 30)
                                    {
                                        // Category outside 0 to 29 marks CTCategory.
                                        Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.CTCategory].Err = true;
                                        ret = false;
                                    }
                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data10a.ControllerData.ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category outside a MiOX owning controller
                                        // marks CTCategory as well.
                                        Data10a.ColorData[(int)Common.FuncClass_BarcodeColor.Color.CTCategory].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the barcode checks.
                                break;

                            //信号出力変更
                            case (int)Common.FunctionNoClass.FunctionNo.DIO_Out:
                                // The signal output case checks the target controller number, the
                                // ON condition, the output command value and the output data.
                                Common.FuncClass_SignalOut Data11 = (Common.FuncClass_SignalOut)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                // CtrlNo must index lstCtrlData. With one controller, only 0
                                // passes.
                                if (Data11.CtrlNo < 0 || Data11.CtrlNo >= MotoData.m_CommonData.lstCtrlData.Count)
                                {
                                    // An out-of-range CtrlNo marks CTNo.
                                    Data11.ColorData[(int)Common.FuncClass_SignalOutColor.Color.CTNo].Err = true;
                                    ret = false;
                                }

                                //ON条件
                                if (OnCondCheck(Data11.IO_ONOFFClass) == false)
                                {
                                    // Marks OnCond for the signal output.
                                    Data11.ColorData[(int)Common.FuncClass_SignalOutColor.Color.OnCond].Err = true;
                                    ret = false;
                                }
                                //出力指令
                                if (Data11.IO_ONOFFClass.ONOFFData < 0)
                                {
                                    // Negative ONOFFData marks SndNo, which is this class's entry
                                    // for the output command.
                                    Data11.ColorData[(int)Common.FuncClass_SignalOutColor.Color.SndNo].Err = true;
                                    ret = false;
                                }

                                // The output data must pass its own Data_Ari_Check.
                                if (Data11.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // A failed output data check marks OutNo.
                                    Data11.ColorData[(int)Common.FuncClass_SignalOutColor.Color.OutNo].Err = true;
                                    ret = false;
                                }
                                // End of the signal output checks.
                                break;

                            //Excelシート読込
                            case (int)Common.FunctionNoClass.FunctionNo.ExcelToCtGet:
                                // The Excel sheet read case checks the sheet file, then the input
                                // target chosen by TxtStatus, and always checks the output data.
                                Common.FuncClass_ExcelToCt Data18 = (Common.FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //シート名
                                if (Data18.FileName == "" || Data18.FilePath == "")
                                {
                                    // FileName and FilePath must both be non-empty, and either one
                                    // empty marks FilePath.
                                    Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.FilePath].Err = true;
                                    ret = false;
                                }

                                //入力先が変更なしの場合
                                if (Data18.TxtStatus == (int)Common.FuncClass_ExcelToCt.Select.None)
                                {
                                    //入力文字列
                                    if (Data18.DirectValue == "")
                                    {
                                        // With TxtStatus None, a direct value must be given. An
                                        // empty DirectValue marks NoChangeNo1.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.NoChangeNo1].Err = true;
                                        ret = false;
                                    }
                                }
                                //入力先が文字数の場合
                                else if (Data18.TxtStatus == (int)Common.FuncClass_ExcelToCt.Select.Txt)
                                {
                                    //固定テキスト番号のチェック
                                    if (0 > Data18.FixTxtData.No1 || 16 < Data18.FixTxtData.No1)
                                    {
                                        // With the Txt target, FixTxtData.No1 must be 0 to 16.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.TxtNo1].Err = true;
                                        ret = false;
                                    }
                                    // FixTxtData.No2 must be 0 to 3. For example, 2 passes and 5
                                    // fails.
                                    if (0 > Data18.FixTxtData.No2 || 3 < Data18.FixTxtData.No2)
                                    {
                                        // A No2 failure marks TxtNo2.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.TxtNo2].Err = true;
                                        ret = false;
                                    }
                                }

                                //出力項目のデータなし情報チェック
                                if (Data18.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // This check runs whatever TxtStatus holds, between the Txt
                                    // and IO checks.
                                    Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.DtNashi].Err = true;
                                    ret = false;
                                }

                                //入力先がIOの場合
                                if (Data18.TxtStatus == (int)Common.FuncClass_ExcelToCt.Select.IO)
                                {
                                    //USBデバイスNo
                                    if (Data18.ControllerData.CtNo < 0)
                                    {
                                        // For the IO target, CtNo is checked only for being
                                        // negative, with no upper bound against the controller
                                        // count.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.IoCtNo].Err = true;
                                        ret = false;
                                    }

                                    //カテゴリ
                                    if (Data18.ControllerData.ItemData.DropDownItemParamData.Category < 0)
                                    {
                                        // Category is checked only for being negative here.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.IoCategory].Err = true;
                                        ret = false;
                                    }

                                    //Miコン以外で項目種別がエンコーダの場合
                                    if (MotoData.m_CommonData.lstCtrlData[i].CtrlType != ControllerDataClass.CtrlTypeNo.MiOX &&
                                        Data18.ControllerData.ItemData.DropDownItemParamData.Category == (int)(Common.OutputItemClass.Select.Encoder))
                                    {
                                        // The Encoder category marks IoCategory unless the owning
                                        // controller lstCtrlData[i] is of type MiOX.
                                        Data18.ColorData[(int)Common.FuncClass_ExcelToCtColor.Color.IoCategory].Err = true;
                                        ret = false;
                                    }
                                }
                                // End of the Excel sheet read checks.
                                break;

                            //CTメモリセット
                            case (int)Common.FunctionNoClass.FunctionNo.CtMemoryToChange:
                                // The CT memory set case checks the memory name and the output
                                // data. It has no ON condition checks.
                                Common.FuncClass_MemoryToCt Data19Set = (Common.FuncClass_MemoryToCt)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //データ名
                                if (Data19Set.MemoryName == "")
                                {
                                    // An empty MemoryName marks MemName.
                                    Data19Set.ColorData[(int)Common.FuncClass_CtMemoryToChangeColor.Color.MemName].Err = true;
                                    ret = false;
                                }
                                //出力先項目のデータなし情報チェック
                                if (Data19Set.EtherOutputData.Data_Ari_Check() == false)
                                {
                                    // Output data failing Data_Ari_Check marks DataNashi.
                                    Data19Set.ColorData[(int)Common.FuncClass_CtMemoryToChangeColor.Color.DataNashi].Err = true;
                                    ret = false;
                                }
                                // End of the CT memory set checks.
                                break;

                            //イーサネット書込
                            case (int)Common.FunctionNoClass.FunctionNo.EtherWrite:
                                // The Ethernet write case checks the ON condition only for Cond
                                // values above DirectAll, always checks DispItem, and for the List
                                // value needs the list file to exist before reading it.
                                Common.FuncClass_EtherWrite Data26 = (Common.FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[i].FunctionData[j];

                                //ON条件
                                if (Data26.Cond > (int)Common.FuncClass_EtherWrite.CondSelect.DirectAll)
                                {
                                    // Cond values up to DirectAll skip both the ON condition and
                                    // start checks, so an unset condition is not reported for
                                    // them.
                                    if (OnCondCheck(Data26.IO_ONOFFClass) == false)
                                    {
                                        // Marks ON_Cond when the ON condition has a negative
                                        // Category or SignalId.
                                        Data26.ColorData[(int)Common.FuncClass_EtherWriteColor.EtherWrite.ON_Cond].Err = true;
                                        ret = false;
                                    }
                                    //開始条件
                                    if (Data26.IO_ONOFFClass.ONOFFData < 0)
                                    {
                                        // Negative ONOFFData marks Start, again only for Cond
                                        // above DirectAll.
                                        Data26.ColorData[(int)Common.FuncClass_EtherWriteColor.EtherWrite.Start].Err = true;
                                        ret = false;
                                    }
                                }

                                //書込要望条件
                                if (OnCondCheck(Data26.DispItem) == false)
                                {
                                    // DispItem is an ON/OFF condition tested with the same rule,
                                    // whatever Cond holds. A failure marks DataDisp.
                                    Data26.ColorData[(int)Common.FuncClass_EtherWriteColor.EtherWrite.DataDisp].Err = true;
                                    ret = false;
                                }

                                //一覧の場合
                                if (Data26.Value == (int)Common.FuncClass_EtherWrite.ValueSelect.List)
                                {
                                    //ファイル無し場合
                                    if (File.Exists(Data26.FilePath) == false)
                                    {
                                        // File.Exists returns false for a missing file and also
                                        // for a null or empty path. Any of these marks
                                        // ListCellMax.
                                        Data26.ColorData[(int)Common.FuncClass_EtherWriteColor.EtherWrite.ListCellMax].Err = true;
                                        ret = false;
                                    }
                                    //ファイル有りの場合
                                    else
                                    {
                                        // SelectNo is saved before the read command runs.
                                        int iSelectNoBackup = Data26.SelectNo;
                                        // When the file exists, validation runs CommandDataRead
                                        // with this function object as its parameter. Whatever
                                        // that command does happens as part of this check.
                                        Data26.CommandDataRead.Execute(Data26);
                                        // The saved SelectNo is written back, so whatever value
                                        // the command left in SelectNo does not remain after the
                                        // check.
                                        Data26.SelectNo = iSelectNoBackup;
                                    }
                                }
                                // End of the Ethernet write checks. No flag is set when the file
                                // exists, whatever the read does.
                                break;
                        }
                    }
                }
                // True only if no check in any case set ret to false during the full walk.
                return ret;
            }

            //ON/OFF条件のチェック
            private bool OnCondCheck(Common.IO_ONOFFClass tmp)
            {
                // Starts as valid. Only a negative Category or SignalId changes the answer.
                bool ret = true;

                //機能名未選択、信号種別未選択
                if ((tmp.DropDownItemParamData.Category < 0) || (tmp.DropDownItemParamData.SignalId < 0))
                {
                    // Example: Category 2 with SignalId -1 returns false, and Category 0 with
                    // SignalId 0 returns true. ONOFFData is not examined, so callers check it
                    // separately. A null argument raises NullReferenceException on the property
                    // access.
                    ret = false;
                }

                // Returns the single flag to the caller, which chooses which colour entry to mark.
                return ret;
            }

            #region プロパティ値が変更時の呼び出し処理
            //プロパティ値が変更時の呼び出し処理
            [field: System.NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// CallerMemberName makes the compiler pass the calling member's name when no argument
            /// is given, so a call from a property setter reports that property.
            /// </summary>
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                // The null-conditional call skips raising when no handler is attached.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            #region ｻﾎﾟｰﾄ古い．ﾈｯﾄ4.0用
            /// <summary>
            /// Takes the property name explicitly, for callers that pass it by hand.
            /// </summary>
            private void OnPropertyChanged(string name)
            {
                // With no subscribers, the method returns without creating event arguments.
                if (PropertyChanged == null) return;

                // Raises the event through the field again, after the null test.
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));

            }
            #endregion
            #region ｻﾎﾟｰﾄ新しい．ﾈｯﾄ4.5用
            /// <summary>
            /// Takes ready-made event arguments instead of a name.
            /// </summary>
            private void InvokePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Copies the delegate to a local, so the null test and the call use the same
                // delegate.
                System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
                // Invokes the copied handler only when it is not null.
                if (handler != null) handler(this, e);

            }
            #endregion
            #endregion

            #region ネットワーク定義
            /// <summary>
            /// A single static ASCIIEncoding is shared by every instance of this class.
            /// </summary>
            private static System.Text.ASCIIEncoding myEncoder = new System.Text.ASCIIEncoding();
            /// <summary>
            /// Public static array of 253 Ping slots shared by all instances. The initializer
            /// creates only the array, so every element is null until assigned.
            /// </summary>
            public static System.Net.NetworkInformation.Ping[] ping = new System.Net.NetworkInformation.Ping[253];
            /// <summary>
            /// Public static counter shared by all instances, starting at 0.
            /// </summary>
            public static int PingDoneCount = 0;
            /// <summary>
            /// Public static list of IP addresses shared by all instances, starting empty.
            /// </summary>
            public static List<System.Net.IPAddress> lstPingReply = new List<System.Net.IPAddress>();
            #endregion

            #region ネットワーク接続情報
            /// <summary>
            /// ネットワーク接続情報
            /// </summary>
            private class ClientInfo
            {
                /// <summary>
                /// The TCP connection this entry describes.
                /// </summary>
                public System.Net.Sockets.TcpClient Client { get; set; }
                /// <summary>
                /// Bytes of the command associated with this connection.
                /// </summary>
                public byte[] Command { get; set; }
                /// <summary>
                /// Text of the most recent response stored for this connection.
                /// </summary>
                public string LastResponse { get; set; }
            }
            #endregion

            #region 接続未完了時の設定チェック用
            /// <summary>
            /// Every member has an explicit value from 0 to 17, so reordering the members does not
            /// change their numbers.
            /// </summary>
            public enum CtrlTest
            {
                SiO = 0,
                MiO = 1,
                EldaRa = 2,
                MiOX = 3,
                SiOorEldaRa = 4,
                MiOorMiOX = 5,
                MiO150or200 = 6,
                EldaRa120or130 = 7,
                SiOtOrMiO = 8,
                SiOu310 = 9,
                MiOu150 = 10,
                SiOXu120 = 11,
                SiOo310 = 12,
                MiOo150 = 13,
                MiOo200 = 14,
                SiOXo120 = 15,
                SiOXo130 = 16,
                MiOXo100 = 17,
            }
            #endregion

            #region SD読込み状態設定
            /// <summary>
            /// Three states with explicit values 0, 1 and 2. The member names are Japanese
            /// identifiers, which C# accepts.
            /// </summary>
            public enum SDReadflg
            {
                //通常
                通常 = 0,
                //SD読込み要望有
                SD読込み要望有 = 1,
                //SD読込み中
                SD読込み中 = 2,
            }
            #endregion
        }
        #endregion
    }
}
