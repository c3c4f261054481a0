/*
 * Connects the application to each configured controller and prepares the per-function resources
 * before monitoring starts. ConnectMethod first tries every controller at its stored IP address
 * and port; if any fails, it asks the user whether to search the network. If the user agrees, it
 * groups the failed controllers by subnet and port, runs one MAC-based search and copies any found
 * addresses back into the controller list. It then rebuilds the shared state the functions rely
 * on: a new QueueClass, cleared memory-mapped file maps, the barcode keyboard hook, video and
 * microphone flags, SerialCommandGet calls, and shared-memory names read from Excel workbooks.
 * Finally it opens a checked TCP stream per reachable controller, stores it on the controller
 * data, and starts CTMonitor and the queue's ProcessTask in the background.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;
using System.IO.Compression;
using System.Net.Mail;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace JalneZo
{
    public partial class Common : INotifyPropertyChanged
    {
        public partial class ConnectionStatusClass : INotifyPropertyChanged
        {
            /// <summary>
            /// Runs in three phases whose order matters: reachability and optional MAC search,
            /// which can rewrite CtrlIPAdress and ConnectCheck; resource setup for every function;
            /// then the real TCP connections. The last phase only connects controllers whose
            /// ConnectCheck entry is true. Most failures are written to LogOutDisp per controller
            /// rather than thrown, so one bad controller does not stop the others. The finally
            /// block re-enables connecting whatever happens.
            /// </summary>
            public async Task ConnectMethod()
            {
                // The progress text goes through App.GetWord, so the key shown here is a lookup
                // key, and the message stays up until MsgClose in the finally block.
                MotoData.m_CommonData.MessageText.MsgShow(App.GetWord("接続確認中..."));
                // Awaiting here hands control back to the caller before the blocking ConnectOnce
                // calls below. If this method runs on the UI thread, that gives the message a
                // chance to render first.
                await Task.Delay(200);
                // MacList and ConnectCheck both have one slot per controller, indexed like
                // lstCtrlData. A null MacList entry means the controller needs no search: it
                // either connected, or its stored MAC failed MacOK. A false ConnectCheck entry
                // means the final phase logs "not found" for it instead of connecting.
                string[] MacList = new string[MotoData.m_CommonData.lstCtrlData.Count];
                bool[] ConnectCheck = new bool[MotoData.m_CommonData.lstCtrlData.Count];
                try
                {
                    // ControllerSearchClass is used here only as a holder for IP and port, with
                    // the port kept as a string so it can be matched against the search list's
                    // port strings later.
                    List<ControllerSearchClass> stored = new List<ControllerSearchClass>();
                    // Set as soon as any single controller fails ConnectOnce, even one with an
                    // unusable MAC. So the user can be asked to search when MacList is entirely
                    // null.
                    bool bMacSearch = false;
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                    {
                        ControllerSearchClass entry = new ControllerSearchClass();
                        entry.IpAdress = MotoData.m_CommonData.lstCtrlData[i].CtrlIPAdress;
                        entry.Port = MotoData.m_CommonData.lstCtrlData[i].CtrlPort.ToString();
                        // The port string came from CtrlPort.ToString() one line above, so
                        // int.Parse is just the round trip back to the number. A failed quick
                        // connect is the only trigger for the MAC search path.
                        if (!ConnectOnce(entry.IpAdress, int.Parse(entry.Port)))
                        {
                            bMacSearch = true;
                            // Only a MAC that MacOK accepts can be searched for. A controller that
                            // fails to connect and has an unusable MAC keeps a null MacList entry
                            // and a false ConnectCheck, so it ends up logged as not found.
                            if (MacOK(MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress))
                            {
                                MacList[i] = MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress;
                            }
                        }
                        else
                        {
                            // A controller reachable at its stored address skips the search
                            // entirely and goes straight to the connection phase.
                            ConnectCheck[i] = true;
                        }
                        // stored gets one entry for every controller, reachable or not, so stored[i]
                        // lines up with MacList[i] in the search below.
                        stored.Add(entry);
                    }
                    // A second short pause before the prompt; it does not change any state.
                    await Task.Delay(200);
                    // The modal YesNo prompt appears only when some controller failed. Answering
                    // No leaves every failed controller with ConnectCheck false.
                    if (bMacSearch)
                    {
                        if (MessageBox.Show(App.GetWord("接続に失敗したコントローラがあります。") + "\r\n" + App.GetWord("ネットワーク内を検索しますか？"), "",
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            List<ControllerSearchClass_PortTest> arpClampSearchlist = new List<ControllerSearchClass_PortTest>();
                            for (int i = 0; i < MacList.Count(); i++)
                            {
                                if (MacList[i] != null)
                                {
                                    // Assumes a dotted IPv4 string. An address with fewer than
                                    // three dots makes octets[2] throw, which skips straight to
                                    // the outermost catch: no search, no setup, no connections,
                                    // only a console message.
                                    string[] octets = stored[i].IpAdress.Split('.');
                                    // Replacing the last octet with 0 turns the address into a
                                    // subnet key, so every controller in the same /24 shares one
                                    // search entry.
                                    string ip = octets[0] + "." + octets[1] + "." + octets[2] + ".0";
                                    bool bCheck = false;

                                    for (int a = 0; a < arpClampSearchlist.Count; a++)
                                    {
                                        if (arpClampSearchlist[a].IpAdress == (ip))
                                        {
                                            if (!arpClampSearchlist[a].Port.Contains(stored[i].Port))
                                            {
                                                break;
                                            }
                                            bCheck = true;
                                            break;
                                        }
                                    }
                                    if (!bCheck)
                                    {
                                        // Adds the port to the matching subnet entry. If no entry
                                        // matches, bCheck stays false and a new entry is created
                                        // below.
                                        for (int a = 0; a < arpClampSearchlist.Count; a++)
                                        {
                                            if (arpClampSearchlist[a].IpAdress == ip)
                                            {
                                                arpClampSearchlist[a].AddPort(stored[i].Port);
                                                bCheck = true;
                                            }
                                        }
                                        if (!bCheck)
                                        {
                                            // First failed controller seen in this subnet: a new
                                            // entry starting with only its own port.
                                            ControllerSearchClass_PortTest cpt = new ControllerSearchClass_PortTest
                                            {
                                                IpAdress = ip,
                                                Port = new List<string>() { stored[i].Port }
                                            };
                                            arpClampSearchlist.Add(cpt);
                                        }
                                    }
                                }
                            }
                            // Stays empty when the user declined, because that branch is skipped.
                            // In that case the address-update loop below changes nothing.
                            List<ControllerSearchClass> found = new List<ControllerSearchClass>();
                            // The search runs once over every subnet and port collected above,
                            // with the whole MacList. The loop only checks that at least one
                            // address exists and then breaks. If none exists, found stays empty
                            // and no address is updated.
                            for (int i = 0; i < MacList.Count(); i++)
                            {
                                if (MacList[i] != null)
                                {
                                    // A single search call receives all subnets with their ports,
                                    // plus the full MacList including its null slots. How it
                                    // matches MACs is decided inside CTSearchClass.Search.
                                    found = new CTSearchClass().Search(arpClampSearchlist, MacList);
                                    break;
                                }
                            }
                            // Copies found addresses back onto the controllers. Each found MAC is
                            // passed through ControllerSearchClass.MACMake before the string
                            // comparison with the stored CtrlMacAdress, and the first match wins
                            // for each controller.
                            for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                            {
                                for (int l = 0; l < found.Count; l++)
                                {
                                    if (ControllerSearchClass.MACMake(found[l].MacAdress) == MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress)
                                    {
                                        // The new address is written into lstCtrlData itself, so
                                        // the connection phase below and anything else reading
                                        // CtrlIPAdress later use the found address. ConnectCheck
                                        // is raised so that phase tries it.
                                        MotoData.m_CommonData.lstCtrlData[i].CtrlIPAdress = found[l].IpAdress;
                                        ConnectCheck[i] = true;
                                        // DisplayNo keeps its number; it is reassigned only when
                                        // the tab currently shown belongs to the controller whose
                                        // address just changed.
                                        if (MotoData.m_CommonData.TabDisplayData.DisplayNo == i)
                                        {
                                            MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    try
                    {
                        // Runs before any new connection is opened in the last phase, and before
                        // the new queue replaces the old one.
                        TcpReset();
                        // A fresh QueueClass replaces the shared one. The Mail, Macro, VideRec and
                        // Process tasks started later in this method all run on this new instance.
                        MotoData.m_CommonData.QueueData = new QueueClass();
                        // Disposes the previous memory-mapped files through MemoryPairData, then
                        // empties all three maps. Every shared-memory entry is therefore recreated
                        // from the current function settings below.
                        MotoData.m_CommonData.MemoryPairData.DisposedMethod();
                        MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_CtoE.Clear();
                        MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_EtoC.Clear();
                        MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.Clear();
                        // Local, per-call maps from workbook file path to shared-memory name. When
                        // several functions point at the same workbook, it is opened once, and
                        // later functions reuse the recorded name instead of reading the file
                        // again.
                        Dictionary<string,string> keyValuePairs_CtoE = new Dictionary<string,string>();
                        Dictionary<string,string> keyValuePairs_EtoC = new Dictionary<string,string>();
                        // These flags start each background worker at most once, however many
                        // functions of that kind exist across all controllers.
                        bool bTaskFlg_Mail = false;
                        bool bTaskFlg_Video = false;
                        bool bTaskFlg_Macro = false;
                        // First pass over every controller and function: clears per-run state and
                        // prepares the resources each function type needs. Function types without
                        // a branch here get only the MatchFlg reset.
                        for (int nCtrl = 0; nCtrl < MotoData.m_CommonData.lstCtrlData.Count; nCtrl++)
                        {
                            MotoData.m_CommonData.lstCtrlData[nCtrl].SerialReadData.Clear();
                            MotoData.m_CommonData.lstCtrlData[nCtrl].SerialReadData.SerialExist = false;
                            MotoData.m_CommonData.lstCtrlData[nCtrl].BarcodeLogFlg = false;
                            for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData.Count; nFunc++)
                            {
                                // Every function, whatever its type, starts the run with its
                                // ON/OFF match flag cleared.
                                MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].IO_ONOFFClass.MatchFlg = false;
                                if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_MAIL)
                                {
                                    bTaskFlg_Mail = true;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_BARCODE)
                                {
                                    ((FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).RegetMake(((FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).BarcodeContent);
                                    // HookOr guards the global keyboard hook, so it is installed
                                    // once for all barcode functions, and the barcode buffers are
                                    // emptied only at that moment. A hook already installed from
                                    // earlier is left as it is.
                                    if (!MotoData.m_CommonData.KeyHookData.HookOr)
                                    {
                                        MotoData.m_CommonData.KeyHookData.HookOr = true;
                                        MotoData.m_CommonData.KeyHookData.Hook.Hook();
                                        MotoData.m_CommonData.KeyHookData.strTmpBarcode = "";
                                        MotoData.m_CommonData.KeyHookData.strCompBarcode = "";
                                    }
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_MACRO)
                                {
                                    bTaskFlg_Macro = true;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_CTTOMEMORY)
                                {
                                    FuncClass_CtToMemory CtMemoData = (FuncClass_CtToMemory)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    // Memory functions share one 256-byte mapped file per
                                    // MemoryName. CreateOrOpen either creates the named file or
                                    // opens an existing one, and the ContainsKey check keeps the
                                    // first handle for a duplicated name, so Add never throws.
                                    if (!MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.ContainsKey(CtMemoData.MemoryName))
                                    {
                                        var share_mem = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(CtMemoData.MemoryName, 256);
                                        MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.Add(CtMemoData.MemoryName, share_mem);
                                    }
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_MEMORYTOCT)
                                {
                                    FuncClass_MemoryToCt MemoCtData = (FuncClass_MemoryToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    if (!MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.ContainsKey(MemoCtData.MemoryName))
                                    {
                                        var share_mem = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(MemoCtData.MemoryName, 256);
                                        MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.Add(MemoCtData.MemoryName, share_mem);
                                    }
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_PICTURE)
                                {
                                    // lstVideoDevice is indexed by the function's Moniker and must
                                    // hold that key. The device's Disp flag is only ever switched
                                    // on here, never off.
                                    if (!MotoData.m_CommonData.VideoCameraData.lstVideoDevice[((FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).Moniker].Disp)
                                    {
                                        MotoData.m_CommonData.VideoCameraData.lstVideoDevice[((FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).Moniker].Disp = true;
                                    }
                                    bTaskFlg_Video = true;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_LOGOUT ||
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_SAFIE)
                                {
                                    // Both LOGOUT and SAFIE functions are cast to
                                    // FuncClass_LogOut, and SerialCommandGet is called once for
                                    // every controller item in the log list, each with its own
                                    // CtNo.
                                    FuncClass_LogOut Func = (FuncClass_LogOut)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    for (int i = 0; i < Func.LogItem.LogItem_ControllerData.Count; i++)
                                    {
                                        SerialCommandGet(Func.LogItem.LogItem_ControllerData[i].CtNo, Func.LogItem.LogItem_ControllerData[i].ItemData.DropDownItemParamData);
                                    }
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_ENTER)
                                {
                                    // Uses the controller number stored in the function's
                                    // ControllerData, which can differ from the controller that
                                    // owns the function.
                                    FuncClass_Enter Func = (FuncClass_Enter)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    SerialCommandGet(Func.ControllerData.CtNo, Func.ControllerData.ItemData.DropDownItemParamData);
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_VIDEO)
                                {
                                    if (!MotoData.m_CommonData.VideoCameraData.lstVideoDevice[((FuncClass_Video)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).Moniker].Disp)
                                    {
                                        MotoData.m_CommonData.VideoCameraData.lstVideoDevice[((FuncClass_Video)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).Moniker].Disp = true;
                                    }
                                    // The microphone, looked up by MikeGuid in listMikeDevice, is
                                    // marked only when WaveEna is above 0. For example, WaveEna 0
                                    // records video without marking any microphone.
                                    if (((FuncClass_Video)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).WaveEna > 0)
                                    {
                                        WaveDeviceClass tmp_Mike = MotoData.m_CommonData.VideoCameraData.listMikeDevice[((FuncClass_Video)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MikeGuid];
                                        tmp_Mike.Move = true;
                                    }
                                    bTaskFlg_Video = true;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_IO)
                                {
                                    FuncClass_Display Func = (FuncClass_Display)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    // Unlike the Enter branch, the IO branch passes nCtrl, the
                                    // index of the owning controller, as the controller number.
                                    SerialCommandGet(nCtrl, Func.IO_ONOFFClass.DropDownItemParamData);
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_ETHERWRITE)
                                {
                                    FuncClass_EtherWrite Func = (FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_EXE)
                                {
                                    FuncClass_Exe Func = (FuncClass_Exe)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    // Clears the close-condition match flag on top of the
                                    // IO_ONOFFClass flag cleared above; the Alarm branch below
                                    // does the same for its own close condition.
                                    Func.CloseCond.MatchFlg = false;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_ALARM)
                                {
                                    FuncClass_Alarm Func = (FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc];
                                    Func.CloseCond.MatchFlg = false;
                                }
                            }
                        }
                        // Each worker starts only after the first pass, so the resources it uses
                        // are already prepared. They are fire-and-forget: the returned tasks are
                        // not stored or awaited here.
                        if (bTaskFlg_Mail)
                        {
                            Task.Run(() => MotoData.m_CommonData.QueueData.MailSendTask());
                        }
                        if (bTaskFlg_Macro)
                        {
                            Task.Run(() => MotoData.m_CommonData.QueueData.MacroSendTask());
                        }
                        if (bTaskFlg_Video)
                        {
                            Task.Run(() => MotoData.m_CommonData.QueueData.VideRecTask());
                        }
                        //Excelフォルダ共有化
                        for (int nCtrl = 0; nCtrl < MotoData.m_CommonData.lstCtrlData.Count; nCtrl++)
                        {
                            for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData.Count; nFunc++)
                            {
                                if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_CTTOEXCEL)
                                {
                                    // TxtStatus 2 is the only status that issues SerialCommandGet
                                    // for the function's controller item before the workbook is
                                    // handled.
                                    if (((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).TxtStatus == 2)
                                    {
                                        SerialCommandGet(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).ControllerData.CtNo,
                                          ((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).ControllerData.ItemData.DropDownItemParamData);
                                    }
                                    CExcelMacro cExcelMacro = null;
                                    try
                                    {
                                        // The first function naming a workbook path reads it;
                                        // later ones reach the else branch and copy the name
                                        // recorded for that path.
                                        if (!keyValuePairs_CtoE.ContainsKey(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath))
                                        {
                                            // The CExcelMacro instance must be created before
                                            // DataRead. The finally block releases it on every
                                            // path where GetInstance succeeded, including
                                            // exceptions.
                                            cExcelMacro = CExcelMacro.GetInstance();
                                            cExcelMacro.Create();
                                            // Only a string cell can supply a name. A missing cell
                                            // or any other value type, such as a number, leaves
                                            // _MemoryName empty and ends with the share-failure
                                            // log entry.
                                            object cell = cExcelMacro.DataRead(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, 3, 2);
                                            string _MemoryName = "";
                                            if (cell != null)
                                            {
                                                if (cell.GetType().Name == "String") _MemoryName = (string)cell;
                                            }
                                            if (_MemoryName != null && _MemoryName != "")
                                            {
                                                bool bConnect = true;
                                                
                                                // A name already used, either by another workbook in
                                                // this run or by a memory function's 256-byte map,
                                                // counts as taken. Then DataSend writes the current
                                                // yyyyMMddHHmmss time into the workbook, and the
                                                // name is read again with the same DataRead
                                                // arguments so any change to the cell is picked up.
                                                if (keyValuePairs_CtoE.ContainsValue("IotReadMemory_"+_MemoryName.Substring(0, _MemoryName.Length)) || MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.ContainsKey("IotReadMemory_" + _MemoryName.Substring(0, _MemoryName.Length)))
                                                {
                                                    if (cExcelMacro.DataSend(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, "C", 2, DateTime.Now.ToString("yyyyMMddHHmmss")))
                                                    {
                                                        Console.WriteLine("保存完了");
                                                    }
                                                    else
                                                    {
                                                        // If the timestamp write fails, no memory is mapped,
                                                        // and the path is not recorded in
                                                        // keyValuePairs_CtoE. A later function with the same
                                                        // path therefore tries the workbook again.
                                                        bConnect = false;
                                                    }
                                                    _MemoryName = (string)cExcelMacro.DataRead(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, 3, 2);
                                                    cExcelMacro.Release();
                                                }
                                                if (bConnect)
                                                {
                                                    ((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName = "IotReadMemory_" + _MemoryName.Substring(0, _MemoryName.Length);
                                                    Console.WriteLine("読込み完了");
                                                    // Excel-linked maps are 20480 bytes, larger than the
                                                    // 256-byte maps made for memory functions. The
                                                    // handle is kept in keyValuePairsExcel_CtoE so that
                                                    // DisposedMethod can dispose it on the next connect.
                                                    var share_mem = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName, 20480);
                                                    keyValuePairs_CtoE.Add(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, "IotReadMemory_" + _MemoryName.Substring(0, _MemoryName.Length));
                                                    // Add throws if MemoryName is already a key. That
                                                    // exception is caught below, logged as a share
                                                    // failure, and the loop moves on to the next
                                                    // function.
                                                    MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_CtoE.Add(((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName, share_mem);
                                                }
                                            }
                                            else
                                            {
                                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("excelファイルの共有に失敗しました。"), LogoutClass.MessageType.Error);
                                            }
                                            cExcelMacro.Release();
                                        }
                                        else
                                        {
                                            ((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName = keyValuePairs_CtoE[((FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath];
                                        }
                                    }
                                    catch (Exception ec)
                                    {
                                        Console.WriteLine(ec.Message);
                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("excelファイルの共有に失敗しました。"), LogoutClass.MessageType.Error);
                                    }
                                    finally
                                    {
                                        if (cExcelMacro != null)
                                        {
                                            cExcelMacro.Release();
                                        }
                                    }
                                    cExcelMacro = null;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_EXCELTOCT)
                                {
                                    // Mirror of the CtToExcel branch, but with the IotWriteMemory_
                                    // prefix and the EtoC maps. The same workbook can therefore
                                    // back one read map and one write map under different names.
                                    if (((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).TxtStatus == 2)
                                    {
                                        SerialCommandGet(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).ControllerData.CtNo,
                                          ((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).ControllerData.ItemData.DropDownItemParamData);
                                    }
                                    CExcelMacro cExcelMacro = null;
                                    try
                                    {
                                        if (!keyValuePairs_EtoC.ContainsKey(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath))
                                        {
                                            cExcelMacro = CExcelMacro.GetInstance();
                                            cExcelMacro.Create();
                                            object cell = cExcelMacro.DataRead(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, 3, 2);
                                            string _MemoryName = "";
                                            if (cell != null)
                                            {
                                                if (cell.GetType().Name == "String") _MemoryName = (string)cell;
                                            }
                                            if (_MemoryName != null && _MemoryName != "")
                                            {
                                                bool bConnect = true;
                                                
                                                // Only the Write-prefixed name is compared here,
                                                // against keyValuePairs_EtoC and the memory-function
                                                // map, not against the read maps.
                                                if(keyValuePairs_EtoC.ContainsValue("IotWriteMemory_" + _MemoryName.Substring(0, _MemoryName.Length)) || MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory.ContainsKey("IotWriteMemory_" + _MemoryName.Substring(0, _MemoryName.Length)))
                                                {
                                                    if (cExcelMacro.DataSend(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, "C", 2, DateTime.Now.ToString("yyyyMMddHHmmss")))
                                                    {
                                                        Console.WriteLine("保存完了");
                                                    }
                                                    else
                                                    {
                                                        bConnect = false;
                                                    }
                                                    _MemoryName = (string)cExcelMacro.DataRead(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, 1, 3, 2);
                                                    cExcelMacro.Release();
                                                }
                                                if (bConnect)
                                                {
                                                    ((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName = "IotWriteMemory_" + _MemoryName.Substring(0, _MemoryName.Length);
                                                    Console.WriteLine("読込み完了");
                                                    var share_mem = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateOrOpen(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName, 20480);
                                                    keyValuePairs_EtoC.Add(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath, "IotWriteMemory_" + _MemoryName.Substring(0, _MemoryName.Length));
                                                    // Stored for disposal on the next connect, like the
                                                    // read-side handles.
                                                    MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_EtoC.Add(((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName, share_mem);
                                                }
                                            }
                                            else
                                            {
                                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("excelファイルの共有に失敗しました。"), LogoutClass.MessageType.Error);
                                            }
                                            cExcelMacro.Release();
                                        }
                                        else
                                        {
                                            ((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).MemoryName = keyValuePairs_EtoC[((FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]).FilePath];
                                        }
                                    }
                                    catch (Exception ec)
                                    {
                                        Console.WriteLine(ec.Message);
                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("excelファイルの共有に失敗しました。"), LogoutClass.MessageType.Error);
                                    }
                                    finally
                                    {
                                        if (cExcelMacro != null)
                                        {
                                            cExcelMacro.Release();
                                        }
                                    }
                                    cExcelMacro = null;
                                }
                            }
                        }
                        //NG確認カウント
                        for (int nCtrl = 0; nCtrl < MotoData.m_CommonData.lstCtrlData.Count; nCtrl++)
                        {
                            // Third pass: sets RunNGCheck from each function's
                            // EtherOutputData.OUT_Ari() for the qualifying types.
                            for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData.Count; nFunc++)
                            {
                                // Because && binds tighter than ||, a function qualifies when its
                                // type is none of the six listed types, or when its type is
                                // EXCELTOCT.
                                if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_TOGGLE &&
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_BUTTON &&
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_CLOCK &&
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_BARCODE &&
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_SIGNALOUT &&
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType != EM_FUNCTION_MEMORYTOCT
                                    || MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == EM_FUNCTION_EXCELTOCT)
                                {
                                    MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].RunNGCheck = MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].EtherOutputData.OUT_Ari();
                                }
                            }
                        }
                        // Final phase: opens one TCP connection per controller whose ConnectCheck
                        // is true. It then checks the MAC address and the controller type.
                        // Connection ends as 1 only when both checks pass, and as 0 on every
                        // failure path that sets it.
                        for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                        {
                            bool bRet = false;
                            TcpClient tcp = null;
                            NetworkStream ns = null;
                            // The same 1000 ms limit is used for the ping and for the TCP connect.
                            // Afterwards the stream uses the configurable TimeoutData.Timeout
                            // instead.
                            int nTimeout_first = 1000;
                            if (ConnectCheck[i])
                            {
                                // A controller that does not answer the ping is never connected
                                // over TCP, even when the earlier quick connect succeeded.
                                if (PingSimple(MotoData.m_CommonData.lstCtrlData[i].CtrlIPAdress, nTimeout_first))
                                {
                                    tcp = new TcpClient();

                                    try
                                    {
                                        // Wait returns false when the connect has not finished in
                                        // time. A connect that fails outright makes Wait throw an
                                        // AggregateException, which is handled in the catch below.
                                        if (!tcp.ConnectAsync(MotoData.m_CommonData.lstCtrlData[i].CtrlIPAdress, MotoData.m_CommonData.lstCtrlData[i].CtrlPort).Wait(nTimeout_first))
                                        {
                                            bRet = false;
                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName +
                                            App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                                            MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                        }
                                        else
                                        {
                                            ns = tcp.GetStream();
                                            tcp.SendTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                            tcp.ReceiveTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                            ns.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                            ns.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout; 
                                            // The MAC reported over the open stream is compared
                                            // with the stored one before the controller is
                                            // accepted.
                                            string str = CommonData.MacSend(i, ns, 1, true);
                                            if (MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress != str)
                                            {
                                                // A reported MAC replaces the stored one only when
                                                // the stored value fails MacOK and the reply is
                                                // non-empty. A valid stored MAC that differs is
                                                // treated as the wrong device: the socket is closed
                                                // and both handles are nulled.
                                                if (!MacOK(MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress) && str != "")
                                                {
                                                    MotoData.m_CommonData.lstCtrlData[i].CtrlMacAdress = str;
                                                    bRet = true;
                                                }
                                                else
                                                {
                                                    bRet = false;
                                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName + " " +
                                                    App.GetWord("MACアドレスが一致しません。"), LogoutClass.MessageType.Error);
                                                    MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                                    tcp.Close();
                                                    ns.Close();
                                                    tcp = null;
                                                    ns = null;
                                                }
                                            }
                                            else
                                            {
                                                bRet = true;
                                            }
                                            
                                        }

                                        
                                    }
                                    catch (Exception es)
                                    {
                                        // Exceptions from Task.Wait arrive wrapped, so the inner
                                        // exception carries the real socket message. The fallback
                                        // uses the outer message.
                                        if (es.InnerException != null && es.InnerException.Message != "")
                                        {
                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName + " " +
                                               es.InnerException.Message, LogoutClass.MessageType.Error);
                                            MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                        }
                                        else
                                        {
                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName + " " +
                                                App.GetWord("が見つかりません。") + es.Message, LogoutClass.MessageType.Error);
                                            MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                        }
                                        
                                    }
                                }
                                else
                                {
                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName + " " +
                                    App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                                    MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                }
                                ControllerDataClass.Connect_BToI(bRet);
                                // ns is non-null only when the TCP connect succeeded and the MAC
                                // check accepted the controller, so RV runs only on accepted
                                // connections.
                                if(ns != null)
                                {
                                    ControllerDataClass.CtrlTypeNo nErrorNo = ControllerDataClass.CtrlTypeNo.SiO;
                                    string CtVer = "";
                                    int nCtLevel = -1;
                                    // RV returns the controller's type, version and level through
                                    // out parameters. On failure the connection is closed and
                                    // marked 0, and a type name is logged when nErrorNo is not
                                    // negative.
                                    if (!RV(ns, i, ControllerDataClass.Connect_IToB(1), true, out nErrorNo, out CtVer, out nCtLevel))
                                    {
                                        MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                        tcp.Close();
                                        ns.Close();
                                        tcp = null;
                                        ns = null;
                                        if (nErrorNo >= 0)
                                        {
                                            string sCTName = "";
                                            if (nErrorNo == ControllerDataClass.CtrlTypeNo.SiO)
                                            {
                                                sCTName = "SiO";
                                            }
                                            else if (nErrorNo == ControllerDataClass.CtrlTypeNo.MiO)
                                            {
                                                sCTName = "MiO";
                                            }
                                            else
                                            {
                                                // Any type other than SiO and MiO is reported as
                                                // SiO-X.
                                                sCTName = "SiO-X";
                                            }
                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName + ":" + App.GetWord("コントローラタイプが異なります。接続されているコントローラは") + "[" + sCTName + "]" + App.GetWord("です。"), LogoutClass.MessageType.Error);

                                            MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                                        }
                                    }
                                    else
                                    {
                                        // The only place in this method that marks a controller as
                                        // connected, together with recording the level that RV
                                        // reported.
                                        MotoData.m_CommonData.lstCtrlData[i].CtrlLevel = nCtLevel;
                                        MotoData.m_CommonData.lstCtrlData[i].Connection = 1;
                                    }
                                }
                            }
                            else
                            {
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[i].CtrlName +
                                                App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                                MotoData.m_CommonData.lstCtrlData[i].Connection = 0;
                            }
                            // The client and stream are handed over to the controller data; they
                            // are null when any check failed. The locals are cleared so the next
                            // iteration starts without them.
                            MotoData.m_CommonData.lstCtrlData[i].NetworkStream_data = ns;
                            MotoData.m_CommonData.lstCtrlData[i].TcpClient_data = tcp;
                            tcp = null;
                            ns = null;
                        }
                        // Reassigned after all controllers have their connection state, presumably
                        // so the displayed tab reflects it.
                        MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                        //監視開始(直前に行う。)
                        Task.Run(() => CTMonitor());
                        // Started last, together with CTMonitor, after the connections, maps and
                        // queue exist. It runs fire-and-forget on the QueueClass created above.
                        Task.Run(() => MotoData.m_CommonData.QueueData.ProcessTask());
                    }
                    catch (Exception ex)
                    {
                        // Any failure in setup or connection lands here. It is logged under this
                        // fixed prefix, Connect is reset to false, and the remaining steps are
                        // skipped, including starting the monitor.
                        MotoData.m_CommonData.LogOutDisp.LogOut("chkConnect_CheckedChanged(): " + ex.Message, LogoutClass.MessageType.Error);
                        Connect = false;
                    }
                }
                catch(Exception e)
                {
                    // Reached for failures before setup, such as a malformed IP during the subnet
                    // grouping. These go only to the console.
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Runs on every exit path, so the progress message closes and connecting is
                    // enabled again even after an error.
                    MotoData.m_CommonData.MessageText.MsgClose();
                    MotoData.m_CommonData.ConnectionStatusData.ConnectEna = true;
                }
                // Repeats the finally block's two steps after the outer try completes, so MsgClose
                // runs twice on those paths.
                MotoData.m_CommonData.MessageText.MsgClose();
                MotoData.m_CommonData.ConnectionStatusData.ConnectEna = true;
            }

        }
    }
}
