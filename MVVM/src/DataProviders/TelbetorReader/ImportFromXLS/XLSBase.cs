/*
 * Base for the list of traits that can be imported from a spreadsheet. A subclass fills XLSrows
 * through GetXLSRows, and the other methods then set or prune the column-header list on every row.
 * GetXLSRows must run first, because every other method walks XLSrows.
 */
using MVVM.CustomControls;
using System;
using System.Collections.ObjectModel;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    public abstract class XLSBase
    {
        #region Properties
        public ObservableCollection<XLSrow> XLSrows { get; set; }
        #endregion

        #region Public methods

        public abstract ObservableCollection<XLSrow> GetXLSRows();
        /// <summary>
        /// Gives each row its own empty header collection. The log delegate is not used.
        /// </summary>
        public void AlocateMemoryToColumnHeaders(Action<string, string> log)
        {
            for (int i = 0; i < XLSrows.Count; i++)
            {
                XLSrows[i].XLSColumnHeaders = new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Every row gets the same input collection instance, so a change made through one row
        /// shows in all of them.
        /// </summary>
        public void FillColumnHeadersWithData(ObservableCollection<string> input)
        {
            for (int i = 0; i < XLSrows.Count; i++)
            {
                XLSrows[i].XLSColumnHeaders = input;
            }
        }

        /// <summary>
        /// When rows share one collection, as FillColumnHeadersWithData leaves them, the first
        /// row's pass removes the hidden headers and the passes for later rows find nothing left to
        /// remove.
        /// </summary>
        public void RefreshColumnHeaders(ObservableCollection<string> hiddenXLSColumnHeaders)
        {
            for (int i = 0; i < XLSrows.Count; i++)
            {
                for (int j = 0; j < hiddenXLSColumnHeaders.Count; j++)
                {
                    XLSrows[i].XLSColumnHeaders.Remove(hiddenXLSColumnHeaders[j]);
                }
            }
        }
        #endregion
    }
}
