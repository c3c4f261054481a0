/*
 * Chooses the DataTemplate that displays a FunctionClass item from its integer FunctionType code.
 * Each FunctionTypeNo member checked here has its own template property, which is filled through
 * public setters. SelectTemplate walks an if/else chain that compares the item's FunctionType with
 * each member cast to int, and it returns the matching template. An unmatched code, or an item
 * that cannot be read as a FunctionClass, falls through to the base selector.
 */
using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// DataTemplateセレクタ
    /// </summary>
    public class FunctionControlTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each property serves one function type. A property left unset makes SelectTemplate
        /// return null for items of that type, so those items get no template from this selector.
        /// </summary>
        public DataTemplate LampTemplete { get; set; }
        public DataTemplate SoundTemplete { get; set; }
        public DataTemplate LogOutTemplete { get; set; }
        public DataTemplate AlarmTemplete { get; set; }
        public DataTemplate SafieTemplete { get; set; }
        public DataTemplate MailTemplete { get; set; }
        public DataTemplate PhotoTemplete { get; set; }
        public DataTemplate VideoTemplete { get; set; }
        public DataTemplate ExeTemplete { get; set; }
        public DataTemplate PowerPointTemplete { get; set; }
        public DataTemplate MacroTemplete { get; set; }
        public DataTemplate CtExTemplete { get; set; }
        public DataTemplate CtMemoryTemplete { get; set; }
        public DataTemplate CalenderTemplete { get; set; }
        public DataTemplate ButtonTemplete { get; set; }
        public DataTemplate ToggleTemplete { get; set; }
        public DataTemplate BarcodeTemplete { get; set; }
        public DataTemplate SignalOutTemplete { get; set; }
        public DataTemplate ExCtTemplete { get; set; }
        public DataTemplate MemoryCtTemplete { get; set; }
        public DataTemplate DisplayTemplete { get; set; }
        public DataTemplate EtherWriteTemplete { get; set; }
        public DataTemplate PdfTemplete { get; set; }
        public DataTemplate EnterTemplete { get; set; }

        /// <summary>
        /// FunctionType is held as an int, so every enum member is cast to int before it is
        /// compared. The first branch that matches returns at once and ends the chain.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // An item of another type makes the cast throw InvalidCastException. A null item makes
            // reading FunctionType throw NullReferenceException. Both are caught below.
            try
            {
                // Example: an item whose FunctionType equals (int)FunctionTypeNo.Lamp returns
                // LampTemplete here, and no later branch is evaluated.
                if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Lamp) // ランプ
                {
                    return LampTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Sound) // サウンド
                {
                    return SoundTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Log) // ログOut
                {
                    return LogOutTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Alarm) // アラーム
                {
                    return AlarmTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Safie) // セーフィー
                {
                    return SafieTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Mail) // メール
                {
                    return MailTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Photo) // 写真
                {
                    return PhotoTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Video) // 動画
                {
                    return VideoTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Exe) // 外部起動アプリ
                {
                    return ExeTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.PowerPoint) // パワーポイント
                {
                    return PowerPointTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Macro) // マクロ
                {
                    return MacroTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.CtEx) // 外部Ex制御
                {
                    return CtExTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.CtMemory) // 本体メモリ制御
                {
                    return CtMemoryTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Calender) // カレンダー制御
                {
                    return CalenderTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Button) // ボタン
                {
                    return ButtonTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Toggle) // トグル
                {
                    return ToggleTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Barcode) // バーコード
                {
                    return BarcodeTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.SignalOut) // 制御出力
                {
                    return SignalOutTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.ExCt) // Ex制御
                {
                    return ExCtTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.MemoryCt) // MR制御
                {
                    return MemoryCtTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Display) // 足場一覧
                {
                    return DisplayTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.EtherWrite) // ネット制御
                {
                    return EtherWriteTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Pdf) // PDF
                {
                    return PdfTemplete;
                }
                else if (((FunctionClass)item).FunctionType == (int)FunctionClass.FunctionTypeNo.Enter) // Enter
                {
                    // Enter is the last code checked. Any other value leaves the try block without
                    // returning.
                    return EnterTemplete;
                }
            }
            catch (System.Exception ex)
            {
                // Only the message is written to the console. No template is chosen, and control
                // falls through to the base call.
                System.Console.WriteLine(ex.Message);
            }
            // This line is reached for unmatched codes and after any caught exception. The base
            // DataTemplateSelector returns null.
            return base.SelectTemplate(item, container);
        }
    }
}
