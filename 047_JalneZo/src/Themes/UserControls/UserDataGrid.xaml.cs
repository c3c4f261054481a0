/*
 * A grid that shows comma-separated text lines as rows. Callers fill strReceiveData and call
 * Update, which splits each line, pads every row to the widest line, builds one text column per
 * field position bound to Data[n], and replaces the grid's items. Grid changes are marshalled
 * through the grid's Dispatcher. When SafieType is true, selecting a row opens, through the shell,
 * the first field of that line that matches the URL pattern.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// UserDataGrid.xaml の相互作用ロジック
    /// </summary>
    public partial class UserDataGrid
    {
        /// <summary>
        /// One grid row. Column n binds to Data[n], so every array must be as long as the column
        /// count, which Update ensures by padding.
        /// </summary>
        public class SDDataClass : INotifyPropertyChanged
        {
            public string[] Data { get; set; }

            #region 変更通知プロパティ

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            void OnPropertyChanged(String name)
            {
                PropertyChangedEventHandler eh = this.PropertyChanged;
                if (eh != null) eh(this, new PropertyChangedEventArgs(name));
            }

            void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                PropertyChangedEventHandler eh = this.PropertyChanged;
                if (eh != null) eh(this, e);
            }

            #endregion
        }

        /// <summary>
        /// Selecting a row tries to open a URL only when this is true.
        /// </summary>
        private bool _SafieType = false;
        public bool SafieType
        {
            get
            {
                return _SafieType;
            }
            set
            {
                _SafieType = value;
            }

        }

        /// <summary>
        /// Row count recorded by the last Update and returned by DataRows. Lines added to
        /// strReceiveData after an Update are ignored by the selection handler until the next
        /// Update.
        /// </summary>
        private int nRowNo = 0;
        public List<string> strReceiveData = new List<string>();
        public UserDataGrid()
        {
            InitializeComponent();

            this.grd.SelectedCellsChanged += Grd_SelectedCellsChanged;

        }

        private void Grd_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Any exception here, such as one from starting the process, is written to the console
            // instead of propagating.
            try
            {
                if (SafieType)
                {
                    if (SelectedRow() >= 0 && SelectedRow() < DataRows())
                    {
                        var data = strReceiveData[SelectedRow()].Split(',');                        

                        for (int i = 0; i < data.Count(); i++)
                        {
                            if (IsUrl(data[i]))
                            {
                                OpenUrl(data[i]);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            
        }

        /// <summary>
        /// The whole string must match: an optional leading "s", then http or https, "://", and one
        /// or more allowed characters. Text containing spaces or other characters fails.
        /// </summary>
        public static bool IsUrl(string input)
        {
            // URLが入力された場合Trueを返却
            if (String.IsNullOrEmpty(input))
                return false;
            else
                return Regex.IsMatch(input, @"^s?https?://[-_.!~*'()a-zA-Z0-9;/?:@&=+$,%#]+$");
        }

        private Process OpenUrl(string url)
        {
            // UseShellExecute lets the shell open the URL with its default handler.
            var psi = new ProcessStartInfo()
            {
                FileName = url,
                UseShellExecute = true
            };
            return Process.Start(psi);
        }


        public int DataRows()
        {
            return nRowNo;
        }

        public int SelectedRow()
        {
            return grd.SelectedIndex;
        }

        public void Update()
        {
            List<SDDataClass> data = new List<SDDataClass>();

            if (strReceiveData.Count > 0)
            {
                var DataList = new ObservableCollection<string[]>();
                var tmpList = new ObservableCollection<string[]>();

                //最大カラム数をカウント
                int nMaxLen = 0;
                // The first pass splits each line and finds the widest one: "a,b" and "c,d,e" give
                // nMaxLen 3.
                for (int i = 0; i < strReceiveData.Count; i++)
                {
                    string[] tmpData = strReceiveData[i].Split(',');
                    tmpList.Add(tmpData);

                    if (nMaxLen < tmpData.Length)
                    {
                        nMaxLen = tmpData.Length;
                    }
                }

                //NULLの最大カラム数を追加
                for (int i = 0; i < tmpList.Count; i++)
                {
                    // Shorter rows are padded with null, so "a,b" becomes a three-element array
                    // ending in null.
                    string[] tmpArray = new string[nMaxLen];
                    for (int j = 0; j < tmpList[i].Length; j++)
                    {
                        tmpArray[j] = tmpList[i][j];
                    }

                    DataList.Add(tmpArray);
                }

                //行の最大カラム数が２つ目以降の行に含まれていた場合の為                    
                nMaxLen = 0;
                for (int i = 0; i < DataList.Count; i++)
                {
                    if (nMaxLen < DataList[i].Length)
                    {
                        nMaxLen = DataList[i].Length;
                    }
                }

                grd.Dispatcher.Invoke(new Action(() =>
                {
                    // Old columns are removed first so a narrower data set does not keep extra
                    // columns.
                    grd.Columns.Clear();
                }));

                for (int col = 0; col < nMaxLen; col++)
                {
                    // col is read inside the lambda, but Invoke runs it synchronously, so the
                    // columns bind Data[0], Data[1] and so on.
                    grd.Dispatcher.Invoke(new Action(() =>
                    {
                        var column = new DataGridTextColumn
                        {
                            Header = "Data",
                            Binding = new System.Windows.Data.Binding("Data[" + col.ToString() + "]")
                        };

                        grd.Columns.Add(column);
                    }));                    
                }

                for (int i = 0; i < DataList.Count; i++)
                {
                    data.Add(new SDDataClass() { Data = DataList[i] });
                }
            }
            // With no received lines, an empty list replaces the items while the existing columns
            // stay.
            grd.Dispatcher.Invoke(new Action(() =>
            {
                // Clearing sort descriptions keeps an earlier sort from reordering the new rows,
                // so grid row n matches strReceiveData[n] as the selection handler expects.
                grd.Items.SortDescriptions.Clear();
                grd.ItemsSource = data;
            }));

            nRowNo = strReceiveData.Count;
        }

    }
}
