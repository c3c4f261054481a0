/*
 * Saves and restores the language index, timeout, delay and auto-start settings in an INI file
 * under SYSTEM_PATH. ReadIniFile flattens the file into "Section.Key" strings. ReadIni copies the
 * values it can use into MotoData.m_CommonData. WriteIni writes those fields back under the same
 * names, so ReadIni can read a file that WriteIni wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 初期設定ファイル(実行ファイルと同じフォルダの JalneZo.ini): 言語、タイムアウト、自動起動
        /// </summary>
        public class ConfigClass
        {
            public string IniPath
            {
                // Built again on each access, so it follows the current SYSTEM_PATH.
                get { return Path.Combine(SYSTEM_PATH, "JalneZo.ini"); }
            }

            /// <summary>
            /// INIを読み、CommonDataの設定に入れる。無い値は今の値のまま
            /// </summary>
            public void ReadIni()
            {
                // A missing file gives an empty dictionary, so every setting keeps its current
                // value.
                Dictionary<string, string> ini = ReadIniFile(IniPath);
                CommonData data = MotoData.m_CommonData;
                int value;
                // Integer settings change only when the text parses, so "Now=abc" leaves
                // Now_Langage as it was.
                if (ini.TryGetValue("Language.Now", out string text) && int.TryParse(text, out value))
                {
                    data.LanguageData.Now_Langage = value;
                }
                if (ini.TryGetValue("Timeout.Timeout", out text) && int.TryParse(text, out value))
                {
                    data.TimeoutData.Timeout = value;
                }
                if (ini.TryGetValue("Timeout.Delay", out text) && int.TryParse(text, out value))
                {
                    data.TimeoutData.Delay = value;
                }
                // Any value other than exactly "1", such as "true" or an empty value, turns
                // auto-start off.
                if (ini.TryGetValue("AutoStart.Ena", out text))
                {
                    data.AutoStartData.Ena = text == "1";
                }
                if (ini.TryGetValue("AutoStart.FilePath", out text))
                {
                    data.AutoStartData.FilePath = text;
                }
            }

            /// <summary>
            /// CommonDataの設定をINIに書く
            /// </summary>
            public void WriteIni()
            {
                CommonData data = MotoData.m_CommonData;
                // These section and key names must match the lookups in ReadIni, and Ena is
                // written as 1 or 0 to match its "1" check.
                string[] lines =
                {
                    "[Language]",
                    "Now=" + data.LanguageData.Now_Langage,
                    "[Timeout]",
                    "Timeout=" + data.TimeoutData.Timeout,
                    "Delay=" + data.TimeoutData.Delay,
                    "[AutoStart]",
                    "Ena=" + (data.AutoStartData.Ena ? "1" : "0"),
                    "FilePath=" + data.AutoStartData.FilePath,
                };
                // Replaces the whole file, so any other keys in it are lost.
                File.WriteAllLines(IniPath, lines);
            }

            /// <summary>
            /// "[Section]" and "Key=Value" lines become "Section.Key" entries; a missing file gives
            /// none.
            /// </summary>
            public static Dictionary<string, string> ReadIniFile(string path)
            {
                var result = new Dictionary<string, string>();
                if (!File.Exists(path))
                {
                    return result;
                }
                // Key lines that come before any section header get keys with a leading dot, such
                // as ".Key".
                string section = "";
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        section = line.Substring(1, line.Length - 2);
                    }
                    else if (line.Contains("=") && !line.StartsWith(";"))
                    {
                        // Splits at the first '=', so "FilePath=a=b" under [AutoStart] gives
                        // "AutoStart.FilePath" = "a=b". Both sides are trimmed, and a repeated key
                        // keeps its last value.
                        int pos = line.IndexOf('=');
                        result[section + "." + line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                    }
                }
                return result;
            }
        }
    }
}
