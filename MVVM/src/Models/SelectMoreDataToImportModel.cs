/*
 * Builds the checkbox list for choosing banks to import: an entry titled with Resource.All, then
 * one unchecked entry for each distinct bank number given to the constructor. Close and OK both
 * only request the window to close and leave BankList as the user set it.
 */
using DataTypes;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using System.Collections.Generic;
using System.Linq;

namespace MVVM.Models
{
    public class SelectMoreDataToImportModel : ObservableObject
    {
        private List<Bank> _bankList;       

        public SelectMoreDataToImportModel(List<int> numberOfbanks)
        {
            InitializeBankList(numberOfbanks);
        }

        public List<Bank> BankList
        {
            get { return _bankList; }
            set { SetProperty(ref _bankList, value, nameof(BankList)); }
        }        

        public void Close()
        {
            OnClosedWindow();
        }

        public void OK()
        {
            OnClosedWindow();
        }

        #region private methods
        private void InitializeBankList(List<int> numbersOfbanks)
        {
            // With a null or empty list, BankList is never assigned and stays null.
            if (numbersOfbanks != null && numbersOfbanks.Any())
            {
                // Distinct keeps first-seen order. Input 3, 1, 3 gives three entries: the
                // Resource.All one, then the Resource.Bank text followed by 3, then the same text
                // followed by 1.
                numbersOfbanks = numbersOfbanks.Distinct().ToList(); // remove duplicates!
                BankList = new List<Bank>();
                BankList.Add(new Bank
                {
                    Name = Resource.All,
                    IsChecked = false
                });
                for (int i = 0; i < numbersOfbanks.Count; i++)
                {
                    BankList.Add(new Bank
                    {
                        Name = Resource.Bank  + " " + numbersOfbanks[i].ToString(),
                        IsChecked = false
                    });
                }
            }
        }
        #endregion
    }
}
