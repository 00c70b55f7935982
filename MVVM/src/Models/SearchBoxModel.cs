/*
 * Holds a list of strings and a search text, and produces a filtered copy of the list on demand.
 * FilteredList reads MyList and SearchText and returns a new collection on each call without
 * storing it, so the caller assigns the result to MyFilteredItems if the bound list should change.
 * SelectedItem sits alongside for the chosen entry.
 */
using Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MVVM.Models
{
    public class SearchBoxModel : ObservableObject
    {
        private string _searchText;
        private System.Collections.ObjectModel.ObservableCollection<string> _myFilteredItems;
        private List<string> _myList;
        private string _selectedItem;
        /// <summary>
        /// Both collections start empty, so FilteredList can run before any list has been supplied.
        /// </summary>
        public SearchBoxModel()
        {
            MyList = new List<string>();            
            MyFilteredItems = new System.Collections.ObjectModel.ObservableCollection<string>();
        }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref this._selectedItem, value, nameof(this.SelectedItem)); }
        }

        public string SearchText
        {
            get { return this._searchText; }
            set { this.SetProperty(ref this._searchText, value, nameof(this.SearchText)); }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> MyFilteredItems
        {
            get { return this._myFilteredItems; }
            set { this.SetProperty(ref this._myFilteredItems, value, nameof(this.MyFilteredItems)); }
        }

        public List<string> MyList
        {
            get { return this._myList; }
            set { this.SetProperty(ref this._myList, value, nameof(this.MyList)); }
        }

        public System.Collections.ObjectModel.ObservableCollection<string> FilteredList()
        {
            if (string.IsNullOrEmpty(SearchText))
            {
                // A null SearchText is turned into an empty string here, the one side effect of
                // FilteredList.
                SearchText = string.Empty;
                return new System.Collections.ObjectModel.ObservableCollection<string>(MyList);
            }
            else
            {
                // string.Contains is ordinal and case-sensitive: with SearchText "ab", "cab" is
                // kept and "AB" is dropped.
                return new System.Collections.ObjectModel.ObservableCollection<string>(MyList.Where(x => x.Contains(SearchText)).ToList());
            }            
        }
    }
}
