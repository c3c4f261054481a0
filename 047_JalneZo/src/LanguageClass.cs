/*
 * Holds the display languages the user can choose from and the index of the current one. It
 * applies the choice by swapping the language dictionary merged into the WPF application
 * resources. Setting Now_Langage only raises a change notification, and the language is applied
 * when LanguageSwitch runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 表示言語: 選べる言語(ResourceDictionary/Lang_[code].xaml)と現在の言語
        /// </summary>
        public class LanguageClass : NotifyClass
        {
            /// <summary>
            /// 言語コード(item)と表示名(name)
            /// </summary>
            public class LanguageItem
            {
                public string item { get; set; }
                public string name { get; set; }
            }

            /// <summary>
            /// Now_Langage indexes this list, so 0 is ja and 1 is en, and each item code forms a
            /// resource file name.
            /// </summary>
            public List<LanguageItem> strLanguageCode { get; } = new List<LanguageItem>
            {
                new LanguageItem { item = "ja", name = "日本語" },
                new LanguageItem { item = "en", name = "English" },
            };

            /// <summary>
            /// strLanguageCodeの添字
            /// </summary>
            private int _Now_Langage = 0;
            public int Now_Langage
            {
                get { return _Now_Langage; }
                set { _Now_Langage = value; RaisePropertyChanged(); }
            }

            /// <summary>
            /// 現在の言語の辞書をアプリケーションのリソースに入れ替える
            /// </summary>
            public void LanguageSwitch()
            {
                // An index such as -1 or 5 is reset to 0 before it is used to index the list.
                if (Now_Langage < 0 || Now_Langage >= strLanguageCode.Count)
                {
                    Now_Langage = 0;
                }
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                ResourceDictionary language = new ResourceDictionary();
                // For index 1 this is the relative URI ResourceDictionary/Lang_en.xaml.
                language.Source = new Uri("ResourceDictionary/" + "Lang_" + strLanguageCode[Now_Langage].item + ".xaml", UriKind.Relative);
                // Only the first match is removed, and the new dictionary is added last, so its
                // keys take precedence over earlier merged dictionaries.
                var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.Contains("/Lang_"));
                if (old != null)
                {
                    dictionaries.Remove(old);
                }
                dictionaries.Add(language);
            }
        }
    }
}
