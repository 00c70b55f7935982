/*
 * Runs a device search dialog. The flags, the phrase and the date window choose which criteria
 * apply, and Search runs them against the current customer or against every customer file. For
 * each customer, Search sets the static Constants.ClientIdName to the file name and calls
 * CreateSearchItem, which opens a DatabaseConnection, gets the matching device nodes from
 * GetDeviceList and appends one SearchedItem row per device. GoToDevice closes the dialog and
 * raises SearchedForItem with the chosen row. Search restores Constants.ClientIdName when it
 * finishes because its loop changes that value.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Event;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace MVVM.Models
{
    public class SearchDialogModel : ObservableObject
    {
        private bool _searchInAllCustomers;
        private bool _includeDate;
        private DateTime _dateFrom;
        private DateTime _dateTo;
        private bool _searchAfterTestDate;
        private bool _searchAfterNextTestDate;
        private bool _includeId;
        private bool _includeName;
        private bool _includeDescriptionFields;
        private string _phrase = string.Empty;
        private ObservableCollection<Tree> _deviceList;
        private ObservableCollection<SearchedItem> _searchedItem;
        private SearchedItem _selectedItem;


        /// <summary>
        /// Id and name matching start enabled, and the window spans the six months before
        /// construction. SearchedItem is created here because Search only clears it.
        /// </summary>
        public SearchDialogModel()
        {
            IncludeId = IncludeName = true;
            DateTo = DateTime.Now;
            DateFrom = DateTime.Now.AddMonths(-6);            
            SearchedItem = new ObservableCollection<SearchedItem>();
        }

        public bool SearchInAllCustomers
        {
            get { return _searchInAllCustomers; }
            set { SetProperty(ref _searchInAllCustomers, value, nameof(SearchInAllCustomers)); }
        }        

        public bool IncludeDate
        {
            get { return _includeDate; }
            set { SetProperty(ref _includeDate, value, nameof(IncludeDate)); }
        }

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set { SetProperty(ref _dateFrom, value, nameof(DateFrom)); }
        }

        public DateTime DateTo
        {
            get { return _dateTo; }
            set { SetProperty(ref _dateTo, value, nameof(DateTo)); }
        }

        public bool SearchAfterTestDate
        {
            get { return _searchAfterTestDate; }
            set { SetProperty(ref _searchAfterTestDate, value, nameof(SearchAfterTestDate)); }
        }

        public bool SearchAfterNextTestDate
        {
            get { return _searchAfterNextTestDate; }
            set { SetProperty(ref _searchAfterNextTestDate, value, nameof(SearchAfterNextTestDate)); }
        }

        public bool IncludeId
        {
            get { return _includeId; }
            set { SetProperty(ref _includeId, value, nameof(IncludeId)); }
        }

        public bool IncludeName
        {
            get { return _includeName; }
            set { SetProperty(ref _includeName, value, nameof(IncludeName)); }
        }

        public bool IncludeDescriptionFields
        {
            get { return _includeDescriptionFields; }
            set { SetProperty(ref _includeDescriptionFields, value, nameof(IncludeDescriptionFields)); }
        }        

        /// <summary>
        /// This is overwritten on every CreateSearchItem call, so after an all-customer search it
        /// shows just the last file's devices, while SearchedItem keeps rows from all of them.
        /// </summary>
        public ObservableCollection<Tree> DeviceList
        {
            get { return _deviceList; }
            set { SetProperty(ref _deviceList, value, nameof(DeviceList)); }
        }

        public string Phrase
        {
            get { return _phrase; }
            set { SetProperty(ref _phrase, value, nameof(Phrase)); }
        }

        public ObservableCollection<SearchedItem> SearchedItem
        {
            get { return _searchedItem; }
            set { SetProperty(ref _searchedItem, value, nameof(SearchedItem)); }
        }

        /// <summary>
        /// GoToDevice forwards this unchanged, including null when no row is selected.
        /// </summary>
        public SearchedItem SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value, nameof(SelectedItem)); }
        }

        public void Close()
        {
            OnClosedWindow();         
        }

        public void Search()
        {
            string currentClientIdName = Constants.ClientIdName;
            try
            {
                // Clearing first makes each Search replace the earlier results. If a later file
                // throws, rows already added for earlier files remain.
                SearchedItem.Clear();
                if (SearchInAllCustomers)
                {
                    // Only top-level files that match the pattern in
                    // Constants.PatAnalyzeFileExtension are treated as customers. A folder with
                    // none produces no rows.
                    List<string> clientIdNames = Directory.GetFiles(Constants.PathToPatAnalyzeClients, Constants.PatAnalyzeFileExtension, SearchOption.TopDirectoryOnly).ToList();
                    for (int i = 0; i < clientIdNames.Count; i++)
                    {
                        // FileInfo.Name is the bare file name with its extension, and
                        // CreateSearchItem stores it in ClientfileName so each row shows which
                        // file it came from.
                        Constants.ClientIdName = new FileInfo(clientIdNames[i]).Name;
                        CreateSearchItem();
                    }
                }
                else
                {
                    CreateSearchItem();
                }
            }
            catch (Exception e)
            {
                // One failing customer file stops the whole loop here, so files after it are
                // skipped.
                Logger.LogError(e, string.Empty, true);
            }
            finally
            {
                // The saved customer is put back even if a search throws.
                Constants.ClientIdName = currentClientIdName;
            }
        }

        /// <summary>
        /// The client id and name for every row come from the first client-type node that has no
        /// parent. They are fetched again for each device, so rows from one database all carry the
        /// same client.
        /// </summary>
        private void CreateSearchItem()
        {
            using (var db = new DatabaseConnection())
            {
                DeviceList = GetDeviceList(db);
                DeviceList.ToList().ForEach(d =>
                {
                    SearchedItem.Add(new SearchedItem
                    {
                        ClientID = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().FirstOrDefault(x => x.Type == (int)TREE_TYPES.TREE_TYPE_CLIENT && x.ParentId == null).ShortName.ToString(),
                        ClientName = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().FirstOrDefault(x => x.Type == (int)TREE_TYPES.TREE_TYPE_CLIENT && x.ParentId == null).Name.ToString(),
                        DeviceName = d.Name,
                        DeviceShortName = d.ShortName,
                        ClientfileName = Constants.ClientIdName
                    });
                });

            }
        }

        /// <summary>
        /// Builds the set of device nodes matching any enabled criterion (logical OR). The id, name
        /// and description matches need a non-blank phrase; the date criteria run without one.
        /// </summary>
        private ObservableCollection<Tree> GetDeviceList(DatabaseConnection db)
        {
            // Candidates are device-type nodes only. Hits from tests and tree details are mapped
            // back onto this list, so ids that are not device nodes are dropped.
            List<Tree> tree = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Type == (int)TREE_TYPES.TREE_TYPE_DEVICE).ToList();
            ObservableCollection<Tree> devices = new ObservableCollection<Tree>();
            // With a blank phrase and IncludeDate off, no criterion runs and the result is empty.
            if (!string.IsNullOrWhiteSpace(Phrase) || IncludeDate)
            {
                if (IncludeId && !string.IsNullOrWhiteSpace(Phrase))
                {
                    // Both sides are lower-cased and the phrase is not trimmed: "ab" finds
                    // ShortName "XAB1", but " ab" with a leading space does not.
                    List<Tree> searchedDevicesById = tree.Where(t => !string.IsNullOrWhiteSpace(t.ShortName)  &&  t.ShortName.ToLower().Contains(Phrase.ToLower())).ToList();
                    if (searchedDevicesById != null && searchedDevicesById.Any())
                    {
                        foreach (var device in searchedDevicesById)
                        {
                            devices.Add(device);
                        }
                    }
                }
                // Name hits are appended after id hits, so a device found by both appears twice
                // until Distinct runs at the end.
                if (IncludeName && !string.IsNullOrWhiteSpace(Phrase))
                {
                    List<Tree> searchedDevicesByName = tree.Where(t => !string.IsNullOrWhiteSpace(t.Name) && t.Name.ToLower().Contains(Phrase.ToLower())).ToList();
                    if (searchedDevicesByName != null && searchedDevicesByName.Any())
                    {
                        foreach (var device in searchedDevicesByName)
                        {
                            devices.Add(device);
                        }
                    }
                }
                if (IncludeDate)
                {
                    // Whole days, from the start of DateFrom's day to the end of DateTo's day; the
                    // bounds are worked out here because the query cannot translate .Date.
                    DateTime dayFrom = DateFrom.Date, dayAfterTo = DateTo.Date.AddDays(1);
                    // Each test in the window contributes its TreeId. With DateFrom at 14:00 and
                    // DateTo at 09:15, a test at 08:00 on DateFrom's day and one at 23:59 on
                    // DateTo's day both count. A device with several such tests is added once per
                    // test until Distinct.
                    if (SearchAfterTestDate)
                    {
                        var tests = db.DbClient.ClientControllerManager.TestControllers.GetTests()
                       .Where(t => t.TestDate >= dayFrom && t.TestDate < dayAfterTo).ToList();
                        var deviceIds = tests.Select(tt => tt.TreeId);

                        foreach (var id in deviceIds)
                        {
                            // SingleOrDefault expects device Ids to be unique. A repeated Id would
                            // throw, and Search's catch would end the search.
                            Tree device = tree.Where(x => x.Id == id).SingleOrDefault();
                            if (device != null)
                            {
                                devices.Add(device);
                            }
                        }
                    }

                    // Only details whose Key equals the text of the NextTestDate member are read.
                    // Values under other keys are ignored even if they hold dates.
                    if (SearchAfterNextTestDate)
                    {
                        List<TreeDetails> treeDetails = new List<TreeDetails>();
                        List<TreeDetails> listOfNextTestDates = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails()
                                .Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()).ToList();

                        if (listOfNextTestDates != null && listOfNextTestDates.Any())
                        {
                            // Next-test dates are stored as text and parsed with the current
                            // culture; a value that does not parse is skipped.
                            treeDetails = listOfNextTestDates.Where(x => DateTime.TryParse(x.Value, out DateTime nextTestDate) && nextTestDate >= dayFrom && nextTestDate < dayAfterTo).ToList();
                        }

                        if (treeDetails != null && treeDetails.Any())
                        {
                            // A detail whose TreeId matches no device node gives a null here and
                            // is skipped.
                            var deviceIds = treeDetails.Select(tt => tt.TreeId);
                            foreach (var id in deviceIds)
                            {
                                Tree device = tree.Where(x => x.Id == id).SingleOrDefault();
                                if (device != null)
                                {
                                    devices.Add(device);
                                }
                            }
                        }
                    }
                }

                // Unlike the id and name tests, this is an exact, case-sensitive comparison
                // against detail values of any key: phrase "ab" does not match "abc".
                if (IncludeDescriptionFields && !string.IsNullOrWhiteSpace(Phrase))
                {
                    var values = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails()
                    .Where(x => x.Value == Phrase).ToList();

                    if (values != null && values.Any())
                    {
                        var deviceIds = values.Select(tt => tt.TreeId);
                        foreach (var id in deviceIds)
                        {
                            Tree device = tree.Where(x => x.Id == id).SingleOrDefault();
                            if (device != null)
                            {
                                devices.Add(device);
                            }
                        }
                    }
                }
            }

            // All entries come from the same tree list, so repeats are the same node. Distinct
            // keeps one of each in first-seen order.
            devices = new ObservableCollection<Tree>(devices.Distinct());
            return devices;
        }

        public void GoToDevice()
        {
            try
            {
                // The close is requested before the event is raised, so handlers run after it. A
                // throw from either step is logged, not passed on.
                OnClosedWindow();              
                OnSearchedForItem(SelectedItem);
            }
            catch (Exception e)
            {
                Logger.LogError(e, string.Empty, true);
            }
        }

        public event EventHandler<SearchedItemEventArgs> SearchedForItem;
        protected virtual void OnSearchedForItem(SearchedItem item)
        {
            // Reading the event into a local first means a handler removed between the check and
            // the call cannot cause a null reference.
            var form = SearchedForItem;
            form?.Invoke(this, new SearchedItemEventArgs { SearchedItem = item });
        }
    }
}
