/*
 * Both converters scan the output flags of one output setting and describe the first flag that is
 * set: OutputDataInConverter gives its label and OutputMemoInConverter its memo. The bound values
 * hold, in order, Ether flags, OUT, MiO-OUT and the per-ID MiO outputs, with the per-ID MiOX
 * outputs at index 5; index 4 is not read. The scan order Ether, OUT, MiO-OUT, MiO IDs, MiOX IDs
 * decides which flag wins when several are set. "-" or "" means none is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneZo.Converter
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    internal class OutputDataInConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            // A generic type's runtime Name carries its arity, "ObservableCollection`1", so this
            // rejects the unset placeholder WPF passes before the collections are bound.
            if (values[0].GetType().Name != "ObservableCollection`1") { return ret; }//(非常に重要)

            ObservableCollection<Common.EtherOutputClass> Ether = (ObservableCollection<Common.EtherOutputClass>)values[0];
            ObservableCollection<Common.EtherOutputClass> OUT = (ObservableCollection<Common.EtherOutputClass>)values[1];
            ObservableCollection<Common.EtherOutputClass> MiO_OUT = (ObservableCollection<Common.EtherOutputClass>)values[2];
            ObservableCollection<ObservableCollection<Common.EtherOutputClass>> MiO_ID_OUT = (ObservableCollection<ObservableCollection<Common.EtherOutputClass>>)values[3];
            ObservableCollection<ObservableCollection<Common.EtherOutputClass>> MiOX_ID_OUT = (ObservableCollection<ObservableCollection<Common.EtherOutputClass>>)values[5];

            for (int i = 0; i < Ether.Count; i++) {
                if (Ether[i].Data) { 
                    // Example: with no Ether flag set and OUT[2].Data true, the result is "OUT3".
                    return "Etherflg" + (i + 1).ToString();
                }
            }

            for (int i = 0; i < OUT.Count; i++) {
                if (OUT[i].Data) { 
                    return "OUT" + (i + 1).ToString();
                }
            }

            for (int i = 0; i < MiO_OUT.Count; i++) {
                if (MiO_OUT[i].Data) {
                    return "MiO-OUT" + (i + 1).ToString();
                }
            }

            for (int i = 0; i < MiO_ID_OUT.Count; i++) {
                for (int j = 0; j < MiO_ID_OUT[i].Count; j++) {
                    if (MiO_ID_OUT[i][j].Data) {
                        // The outer index is the ID in hex, so flag j = 0 under ID 10 gives "ID.A
                        // OUT1".
                        return "ID." + i.ToString("X1") + " OUT" + (j + 1).ToString();
                    }
                }
            }

            for (int i = 0; i < MiOX_ID_OUT.Count; i++) {
                for (int j = 0; j < MiOX_ID_OUT[i].Count; j++) {
                    if (MiOX_ID_OUT[i][j].Data) {
                        // MiOX IDs produce the same form as MiO IDs, so the label alone does not
                        // tell them apart.
                        return "ID." + i.ToString("X1") + " OUT" + (j + 1).ToString();
                    }
                }
            }
            // No flag is set in any collection.
            return "-";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString().Split(':');
        }

        #endregion
    }



    [ValueConversion(typeof(Enum), typeof(bool))]
    internal class OutputMemoInConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Uses the same scan and priority as OutputDataInConverter, but returns the memo stored on
        /// the controller of the currently displayed tab.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "";
            if (values[0].GetType().Name != "ObservableCollection`1") { return ret; }//(非常に重要)

            ObservableCollection<Common.EtherOutputClass> Ether = (ObservableCollection<Common.EtherOutputClass>)values[0];
            ObservableCollection<Common.EtherOutputClass> OUT = (ObservableCollection<Common.EtherOutputClass>)values[1];
            ObservableCollection<Common.EtherOutputClass> MiO_OUT = (ObservableCollection<Common.EtherOutputClass>)values[2];
            ObservableCollection<ObservableCollection<Common.EtherOutputClass>> MiO_ID_OUT = (ObservableCollection<ObservableCollection<Common.EtherOutputClass>>)values[3];
            ObservableCollection<ObservableCollection<Common.EtherOutputClass>> MiOX_ID_OUT = (ObservableCollection<ObservableCollection<Common.EtherOutputClass>>)values[5];

            for (int i = 0; i < Ether.Count; i++) {
                if (Ether[i].Data) {
                    // The index i of the bound flag is used directly on that controller's SiO_Data
                    // lists, so both must line up element for element.
                    return MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.Ether[i].Memo;
                }
            }

            for (int i = 0; i < OUT.Count; i++) {
                if (OUT[i].Data) {
                    return MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.OUT[i].Memo;
                }
            }

            for (int i = 0; i < MiO_OUT.Count; i++) {
                if (MiO_OUT[i].Data) {
                    return MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_OUT[i].Memo;
                }
            }

            for (int i = 0; i < MiO_ID_OUT.Count; i++) {
                for (int j = 0; j < MiO_ID_OUT[i].Count; j++) {
                    if (MiO_ID_OUT[i][j].Data) {
                        // The ID and output indices i and j are reused on MiO_ID_Data, and below
                        // on MiOX_ID_Data, in the same way.
                        return MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[i].OUT[j].Memo;
                    }
                }
            }

            for (int i = 0; i < MiOX_ID_OUT.Count; i++) {
                for (int j = 0; j < MiOX_ID_OUT[i].Count; j++) {
                    if (MiOX_ID_OUT[i][j].Data) {
                        return MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[i].OUT[j].Memo;
                    }
                }
            }
            // Empty means no flag is set, so nothing is shown.
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString().Split(':');
        }

        #endregion
    }
}
