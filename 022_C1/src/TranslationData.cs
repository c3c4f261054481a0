/*
 * Fills translation tables for one culture, chosen by the prefix of theCulture: "ja", "zh" and
 * "ko" each add the same set of English source strings to stringsToTranslations, and any other
 * culture adds nothing. The other three tables passed in are left as they are. TranslationStore
 * calls PopulateTables with freshly created tables, and afterwards its Localize method looks texts
 * up by exact key.
 */
using System;
using System.Collections;

/// <summary>
/// Keeps no state of its own; the tables passed in hold every result.
/// </summary>
internal class TranslationData
{
    public TranslationData()
    { }

    /// <summary>
    /// theCulture must not be null, since StartsWith is called on it. Prefix matching means "ja-JP"
    /// and "zh-TW" select the Japanese and Chinese sets, while "en-US" matches no branch and the
    /// tables stay empty.
    /// </summary>
    internal static void PopulateTables(Hashtable propertyNamesToDescriptions, Hashtable propertyNamesToDisplayNames, Hashtable stringsToTranslations, Hashtable controlsToHash, string theCulture)
    {
        //For Japanese
        if (theCulture.StartsWith("ja"))
        {
            // Hashtable.Add throws ArgumentException on a duplicate key, so each source string may
            // appear only once per branch and the tables must arrive without these keys; a second
            // call with the same tables fails on the first entry.
            stringsToTranslations.Add("About VelteNor Report for WPF...", "VelteNor WPF Report のバージョン情報...");
            // Keys compare by string equality, so the text looked up must match exactly, including
            // case, the escaped quotes and the final punctuation; "Invalid file format" without
            // its period finds nothing, and Localize returns it unchanged.
            stringsToTranslations.Add("Cannot load report, file \"{0}\" not found", "レポートを読み込めません。ファイル \"{0}\" が見つかりません。");
            stringsToTranslations.Add("Cannot load report, error: {0}", "レポートを読み込めません。エラー: {0}");
            // Translations carry the same numbered placeholders as their keys, so any arguments
            // formatted into the text still have a slot for each value.
            stringsToTranslations.Add("Report {0} not found in file {1}.", "レポート {0} がファイル {1} の中に見つかりません。");
            stringsToTranslations.Add("Please specify a report name to load.", "レポート名を指定してください。");
            stringsToTranslations.Add("Cannot save book without any visible sheets.", "表示されるシートがないブックを保存することはできません。");
            stringsToTranslations.Add("Cannot save empty book (need at least one sheet).", "空のブックを保存することはできません（少なくとも1つのシートが必要です）。");
            stringsToTranslations.Add("Cannot seek to end of stream.", "ストリームの末尾をシークすることができません。");
            stringsToTranslations.Add("Cannot set stream length.", "ストリームの長さを設定できません。");
            stringsToTranslations.Add("Column belongs to another sheet.", "列は既に他のシートのメンバです。");
            stringsToTranslations.Add("Column is already a member of this sheet.", "列は既にこのシートのメンバです。");
            stringsToTranslations.Add("Failed to create storage file.", "ストレージファイルの作成に失敗しました。");
            stringsToTranslations.Add("Failed to create stream.", "ストリームの作成に失敗しました。");
            stringsToTranslations.Add("Failed to open storage file.", "ストレージファイルのオープンに失敗しました。");
            stringsToTranslations.Add("Failed to open stream.", "ストリームのオープンに失敗しました。");
            stringsToTranslations.Add("Invalid file format.", "ファイルフォーマットが無効です。");
            stringsToTranslations.Add("Invalid parameter in XLSheet ctor ('book' must be non-null).", "XLSheet コンストラクタ内の引数が無効です（'book' は null 以外でなければなりません）。");
            stringsToTranslations.Add("Invalid parameter in XLStyle ctor ('book' must be non-null).", "XLStyle コンストラクタ内の引数が無効です（'book' は null 以外でなければなりません）。");
            stringsToTranslations.Add("Invalid sheet name.", "シート名が無効です。");
            // Numbers inside a message are literal text, not placeholders, so the key must contain
            // them exactly as written.
            stringsToTranslations.Add("Maximum number of columns exceeded (256).", "列の最大数が 256 を超えました。");
            stringsToTranslations.Add("Maximum number of rows exceeded (65536).", "行の最大数が 65536 を超えました。");
            stringsToTranslations.Add("Row belongs to another sheet.", "行は既に他のシートのメンバです。");
            stringsToTranslations.Add("Row is already a member of this sheet.", "行は既にこのシートのメンバです。");
            stringsToTranslations.Add("Sheet belongs to another book.", "シートがブック内に存在しません。");
            stringsToTranslations.Add("Sheet is already a member of this book.", "シートは既にブック内に存在します。");
            stringsToTranslations.Add("Sheet names must be unique.", "シート名は一意でなければなりません。");
            stringsToTranslations.Add("This sheet name is already in use.", "このシート名は既に使われています。");
            stringsToTranslations.Add("This file cannot be read because it is password-protected.", "このファイルはパスワードで保護されているため読み込むことができません。");
            // The single quotes around the placeholder belong to both key and value, so the
            // looked-up text must include them.
            stringsToTranslations.Add("Sheet '{0}' not found.", "シート '{0}' が見つかりません。");
            stringsToTranslations.Add("Graphic canvas shape is already a member of this sheet.", "画像は既にシートに存在します。");
            // Last Japanese entry; each other branch lists the same keys, and a key missing from a
            // branch makes Localize return the English text for that culture.
            stringsToTranslations.Add("Invalid Excel OpenXml file (*.xlsx).", "Excel OpenXml ファイルの形式が正しくありません。");
        }
        //For Chinese
        else if (theCulture.StartsWith("zh"))
        {
            // Chinese set; the else-if chain applies only the first matching prefix, so one call
            // never fills the table from two branches.
            stringsToTranslations.Add("About VelteNor Report for WPF...", "关于WPF版VelteNor报表...");
            stringsToTranslations.Add("Cannot load report, file \"{0}\" not found", "无法加载报表，无法找到文件\"{0}\"");
            stringsToTranslations.Add("Cannot load report, error: {0}", "无法加载报表，错误： {0}");
            // Placeholders may change order in a translation: here {1} comes before {0}. Composite
            // formatting binds slots by number, so the file name and report name still land in the
            // right places.
            stringsToTranslations.Add("Report {0} not found in file {1}.", "文件{1}中找不到报表{0}。");
            stringsToTranslations.Add("Please specify a report name to load.", "请指定加载报表名。");
            stringsToTranslations.Add("Cannot save book without any visible sheets.", "无法保存不包含任何可见表单的工作簿。");
            stringsToTranslations.Add("Cannot save empty book (need at least one sheet).", "无法保存空的工作簿（需要至少包含一个表单）。");
            stringsToTranslations.Add("Cannot seek to end of stream.", "无法寻找到流的末尾。");
            stringsToTranslations.Add("Cannot set stream length.", "无法设置流的长度。");
            stringsToTranslations.Add("Column belongs to another sheet.", "列属于另外一张表单。");
            stringsToTranslations.Add("Column is already a member of this sheet.", "列已经是该表单的成员。");
            stringsToTranslations.Add("Failed to create storage file.", "创建存储文件失败。");
            stringsToTranslations.Add("Failed to create stream.", "创建流失败。");
            stringsToTranslations.Add("Failed to open storage file.", "打开存储文件失败。");
            stringsToTranslations.Add("Failed to open stream.", "打开流失败。");
            stringsToTranslations.Add("Invalid file format.", "无效的文件格式。");
            stringsToTranslations.Add("Invalid parameter in XLSheet ctor ('book' must be non-null).", "XLSheet构造器无效的参数（'book'不能为空）。");
            stringsToTranslations.Add("Invalid parameter in XLStyle ctor ('book' must be non-null).", "XLStyle构造器无效的参数（'book'不能为空）。");
            stringsToTranslations.Add("Invalid sheet name.", "无效的表单名称。");
            stringsToTranslations.Add("Maximum number of columns exceeded (256).", "达到最大列数量（256个）。");
            stringsToTranslations.Add("Maximum number of rows exceeded (65536).", "达到最大行数量（65536个）。");
            stringsToTranslations.Add("Row belongs to another sheet.", "行数与另外一张表单。");
            stringsToTranslations.Add("Row is already a member of this sheet.", "行已经是该表单的成员。");
            stringsToTranslations.Add("Sheet belongs to another book.", "表单属于另外一个工作簿。");
            stringsToTranslations.Add("Sheet is already a member of this book.", "表单已经是该工作簿的成员。");
            stringsToTranslations.Add("Sheet names must be unique.", "表单名称必须唯一。");
            stringsToTranslations.Add("This sheet name is already in use.", "该表单名称已经被占用。");
            stringsToTranslations.Add("This file cannot be read because it is password-protected.", "由于受到密码保护，该文件无法读取。");
            stringsToTranslations.Add("Sheet '{0}' not found.", "为找到表单'{0}'。");
            stringsToTranslations.Add("Graphic canvas shape is already a member of this sheet.", "图形画布形状已经是该表单中的成员。");
            stringsToTranslations.Add("Invalid Excel OpenXml file (*.xlsx).", "无效的Excel OpenXml文件(*.xlsx).");
        }
        //For Korean
        else if (theCulture.StartsWith("ko"))
        {
            // Korean set with the same keys as the other two branches.
            stringsToTranslations.Add("About VelteNor Report for WPF...", "About VelteNor Report for WPF...");
            stringsToTranslations.Add("Cannot load report, file \"{0}\" not found", "Cannot load report, file \"{0}\" not found");
            stringsToTranslations.Add("Cannot load report, error: {0}", "Cannot load report, error: {0}");
            stringsToTranslations.Add("Report {0} not found in file {1}.", "Report {0} not found in file {1}.");
            stringsToTranslations.Add("Please specify a report name to load.", "Please specify a report name to load.");
            stringsToTranslations.Add("Cannot save book without any visible sheets.", "Cannot save book without any visible sheets.");
            stringsToTranslations.Add("Cannot save empty book (need at least one sheet).", "Cannot save empty book (need at least one sheet).");
            stringsToTranslations.Add("Cannot seek to end of stream.", "Cannot seek to end of stream.");
            stringsToTranslations.Add("Cannot set stream length.", "Cannot set stream length.");
            stringsToTranslations.Add("Column belongs to another sheet.", "Column belongs to another sheet.");
            stringsToTranslations.Add("Column is already a member of this sheet.", "Column is already a member of this sheet.");
            stringsToTranslations.Add("Failed to create storage file.", "Failed to create storage file.");
            stringsToTranslations.Add("Failed to create stream.", "Failed to create stream.");
            stringsToTranslations.Add("Failed to open storage file.", "Failed to open storage file.");
            stringsToTranslations.Add("Failed to open stream.", "Failed to open stream.");
            stringsToTranslations.Add("Invalid file format.", "Invalid file format.");
            stringsToTranslations.Add("Invalid parameter in XLSheet ctor ('book' must be non-null).", "Invalid parameter in XLSheet ctor ('book' must be non-null).");
            stringsToTranslations.Add("Invalid parameter in XLStyle ctor ('book' must be non-null).", "Invalid parameter in XLStyle ctor ('book' must be non-null).");
            stringsToTranslations.Add("Invalid sheet name.", "Invalid sheet name.");
            stringsToTranslations.Add("Maximum number of columns exceeded (256).", "Maximum number of columns exceeded (256).");
            stringsToTranslations.Add("Maximum number of rows exceeded (65536).", "Maximum number of rows exceeded (65536).");
            stringsToTranslations.Add("Row belongs to another sheet.", "Row belongs to another sheet.");
            stringsToTranslations.Add("Row is already a member of this sheet.", "Row is already a member of this sheet.");
            stringsToTranslations.Add("Sheet belongs to another book.", "Sheet belongs to another book.");
            stringsToTranslations.Add("Sheet is already a member of this book.", "Sheet is already a member of this book.");
            stringsToTranslations.Add("Sheet names must be unique.", "Sheet names must be unique.");
            stringsToTranslations.Add("This sheet name is already in use.", "This sheet name is already in use.");
            stringsToTranslations.Add("This file cannot be read because it is password-protected.", "This file cannot be read because it is password-protected.");
            stringsToTranslations.Add("Sheet '{0}' not found.", "Sheet '{0}' not found.");
            stringsToTranslations.Add("Graphic canvas shape is already a member of this sheet.", "Graphic canvas shape is already a member of this sheet.");
            // No branch adds anything after this, so propertyNamesToDescriptions,
            // propertyNamesToDisplayNames and controlsToHash come back empty from every call.
            stringsToTranslations.Add("Invalid Excel OpenXml file (*.xlsx).", "Invalid Excel OpenXml file (*.xlsx).");
        }  
    }
}
