/*
 * Lists each active contact person from the settings database as a read-only row of name and phone
 * number, with the person's id kept in Detail.Id. Ok writes the selected person's id as the
 * CONTACT_PERSON detail of the tree element in the client database. It adds that detail when it is
 * missing and updates it otherwise. It then raises AddContactPersonEvent with the element and that
 * detail and closes the window.
 */
using Database;
using DataTypes.Enums;
using DataTypes.EventsArgs;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Models
{
    /// <summary>
    /// Picks the contact person of a client or localization from the active contact persons; the
    /// choice is stored as the person's id under CONTACT_PERSON.
    /// </summary>
    public class ContactPersonModel : ObservableObject, IAddEditTreeModel
    {
        private readonly Tree _tree;
        private ObservableCollection<Detail> _detailsList;
        private Detail _selectedItem;

        public event EventHandler<TreeElementArgs> AddContactPersonEvent;

        public ContactPersonModel(Tree tree, MainWindowModel mainWindowModel)
        {
            _tree = tree;
            MaxWidth = 630;
            IsValueIsReadOnly = true;
            HeaderKeyName = Resource.Name;
            HeaderValueName = Resource.PhoneNumber;
            DetailsList = new ObservableCollection<Detail>(DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons()
                .Where(x => x.Type == (int)PERSON_TYPES.CONTACT_PERSON && x.Status == (int)STATUS_TYPES.ACTIVE)
                .Select(x => new Detail { Id = x.Id, Key = x.Name, Value = x.PhoneNumber }));
        }

        public ObservableCollection<Detail> DetailsList { get => _detailsList; set => SetProperty(ref _detailsList, value); }
        public Detail SelectedItem { get => _selectedItem; set => SetProperty(ref _selectedItem, value); }
        public int MaxWidth { get; set; }
        public bool IsValueIsReadOnly { get; set; }
        public string HeaderKeyName { get; set; }
        public string HeaderValueName { get; set; }

        public void Ok()
        {
            // Without a selection, Ok does nothing and the window stays open.
            if (SelectedItem == null)
                return;
            try
            {
                using (var connection = new DatabaseConnection())
                {
                    var details = connection.DbClient.ClientControllerManager.TreeDetailsControllers;
                    // Only the first CONTACT_PERSON detail of this element is looked up and
                    // changed.
                    TreeDetails contactPerson = details.GetTreeDetails().FirstOrDefault(x => x.TreeId == _tree.Id && x.Key == TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString());
                    if (contactPerson == null)
                    {
                        contactPerson = new TreeDetails { TreeId = _tree.Id, Key = TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString(), Value = SelectedItem.Id.ToString() };
                        details.AddTreeDetails(contactPerson);
                    }
                    else
                    {
                        contactPerson.Value = SelectedItem.Id.ToString();
                        details.UpdateTreeDetails(contactPerson);
                    }
                    // Raised inside the using block, after the add or update, with the stored
                    // detail.
                    AddContactPersonEvent?.Invoke(this, new TreeElementArgs { Element = _tree, ElementDetails = contactPerson });
                }
            }
            catch (Exception ex)
            {
                // A database failure is only logged; the event is not raised, but the window still
                // closes.
                Logger.LogError(ex);
            }
            Close();
        }

        public void Close()
        {
            OnClosedWindow();
        }

        public void HelpButton()
        {
        }

        public void onButtonClick(ButtonType type)
        {
        }
    }
}
