using System;
using System.Runtime.InteropServices;

namespace JalneZo
{
    /// <summary>
    /// Excelの自動操作(COM, 遅延バインド): ブックのセルの読み書きとマクロの実行。
    /// Excelの無いPCでは stubs/Excel の代役(Excel.Application)を使う
    /// </summary>
    public class CExcelMacro
    {
        private static readonly CExcelMacro _instance = new CExcelMacro();
        private dynamic _app;

        public static CExcelMacro GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Excelを起動する(起動済みならそのまま)
        /// </summary>
        public void Create()
        {
            if (_app != null)
            {
                return;
            }
            try
            {
                _app = Activator.CreateInstance(Type.GetTypeFromProgID("Excel.Application"));
            }
            catch (Exception ex)
            {
                // COMでExcelを起動できない(未登録など)時は代役を使う
                Console.WriteLine(ex.Message);
                _app = new Excel.Application();
            }
            _app.DisplayAlerts = false;
        }

        /// <summary>
        /// シートsheet(1～)の行row、列colの値を読む
        /// </summary>
        public object DataRead(string path, int sheet, int row, int col)
        {
            dynamic book = _app.Workbooks.Open(path);
            try
            {
                return book.Worksheets[sheet].Cells[row, col].Value;
            }
            finally
            {
                book.Close(false);
            }
        }

        /// <summary>
        /// シートsheetのセル(列col、行row)に値を書いて保存する。失敗はfalse
        /// </summary>
        public bool DataSend(string path, int sheet, string col, int row, string value)
        {
            try
            {
                dynamic book = _app.Workbooks.Open(path);
                try
                {
                    book.Worksheets[sheet].Range(col + row).Value = value;
                    book.Save();
                }
                finally
                {
                    book.Close(false);
                }
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// ブックを開いてマクロを実行する。show=falseは画面に出さない
        /// </summary>
        public void MacroRun(string path, string method, object[] args, bool show)
        {
            _app.Visible = show;
            dynamic book = _app.Workbooks.Open(path);
            object[] callArgs = new object[args.Length + 1];
            callArgs[0] = "'" + System.IO.Path.GetFileName(path) + "'!" + method;
            Array.Copy(args, 0, callArgs, 1, args.Length);
            ((object)_app).GetType().InvokeMember("Run", System.Reflection.BindingFlags.InvokeMethod, null, (object)_app, callArgs);
            if (!show)
            {
                book.Save();
                book.Close(false);
            }
        }

        /// <summary>
        /// Excelを終了する(何度呼んでもよい)
        /// </summary>
        public void Release()
        {
            if (_app == null)
            {
                return;
            }
            try
            {
                _app.Quit();
                if (Marshal.IsComObject(_app))
                {
                    Marshal.ReleaseComObject(_app);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            _app = null;
        }
    }
}
