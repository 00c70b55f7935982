/*
 * Edits the administrators' list of persons, which are stored in the settings database. On load,
 * types are shifted for display, with USER shown as ADMIN and SACHVERSTAENDIGE shown as USER, and
 * Save shifts them back before writing. Loading, adding and deleting act on the database at once.
 * Other edits are written by Save, which checks logins for duplicates, hashes changed passwords
 * and raises SaveContactPerson once every person has been written.
 */
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Managers;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows;
using Database;
using Database.Controllers;
using DataTypes.EventsArgs;

namespace MVVM.Models
{
    public class PersonForAdminModel : ObservableObject
    {
        PersonExtension _selectedItem;
        ObservableCollection<PersonExtension> _personsList;
        /// <summary>
        /// The choice list for the type column, filled with the names for USER and
        /// SACHVERSTAENDIGE.
        /// </summary>
        List<string> _itemSourceType;
        PersonForNormalUsersViewModel _personForUsersContent;

        public event EventHandler SaveContactPerson;

        #region Properties

        public List<string> ItemSourceType
        {
            get { return _itemSourceType; }
            set { SetProperty(ref _itemSourceType, value); }
        }

        public PersonExtension SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        public ObservableCollection<PersonExtension> PersonsList
        {
            get { return _personsList; }
            set { SetProperty(ref _personsList, value); }
        }

        public PersonForNormalUsersViewModel PersonForUsersContent
        {
            get { return _personForUsersContent; }
            set { SetProperty(ref _personForUsersContent, value); }
        }



        #endregion

        /// <summary>
        /// GetPersonsFromDatabase catches its own exceptions, so the type choices are still built
        /// when loading fails.
        /// </summary>
        public PersonForAdminModel()
        {
            PersonsList = new ObservableCollection<PersonExtension>();

                GetPersonsFromDatabase();
                ItemSourceType = new List<string>();

                ItemSourceType.Add(PersonTypesDictionary.GetPersonTypeName(
                    EnumTools.TryParseEnum<PERSON_TYPES>(PERSON_TYPES.USER.ToString())));
                ItemSourceType.Add(PersonTypesDictionary.GetPersonTypeName(
                    EnumTools.TryParseEnum<PERSON_TYPES>(PERSON_TYPES.SACHVERSTAENDIGE.ToString())));
        }


        private void GetPersonsFromDatabase()
        {
            try
            {
                // Skips persons marked deleted and persons of type LSD or CUSTOMER.
                List<Person> persons = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Where(x => x.Status != (int)STATUS_TYPES.DELETED && x.Type != (int)PERSON_TYPES.LSD && x.Type != (int)PERSON_TYPES.CUSTOMER).ToList();

                for (int i = 0; i < persons.Count; i++)
                {
                    if (persons.Any())
                    {
                        // Maps stored types to shown types: USER becomes ADMIN, SACHVERSTAENDIGE
                        // becomes USER, and other types are shown unchanged. Save reverses this
                        // mapping, so the two must always change together.
                        switch (persons[i].Type)
                        {
                            case (int)PERSON_TYPES.USER:
                                persons[i].Type = (int)PERSON_TYPES.ADMIN;
                                break;
                            case (int)PERSON_TYPES.SACHVERSTAENDIGE:
                                persons[i].Type = (int)PERSON_TYPES.USER;
                                break;
                            default:
                                break;
                        }
                        // Copied to a local so each delete command captures its own person. A
                        // lambda that used persons[i] would read the shared loop index when the
                        // command runs, not when it was created.
                        Person person = persons[i];
                        PersonsList.Add(new PersonExtension()
                        {
                            Person = person,
                            DeleteCommand = new RelayCommand<object>((x) =>
                            {
                                DeletePersons(person.Id);
                            })
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #region Buttons
        /// <summary>
        /// Asks for confirmation, then marks the person deleted in the database and removes it from
        /// the list; the row itself stays in the table. If the id is not in PersonsList,
        /// selectedItem is null and the resulting exception is logged.
        /// </summary>
        public void DeletePersons(int id)
        {
            try
            {
                MessagePopupWindow deleteMessageWindow = new MessagePopupWindow(Resource.Warning, Resource.DeletePersonInfo, MESSAGE_POPUP_TYPES.WARNING);
                if (deleteMessageWindow.ShowDialog() == true)
                {
                    PersonExtension selectedItem = PersonsList.Where(x => x.Person.Id == id).FirstOrDefault();
                    selectedItem.Person.Status = (int)STATUS_TYPES.DELETED;
                    DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(selectedItem.Person);
                    PersonsList.Remove(selectedItem);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public void AddPerson()
        {
            try
            {
                // The database assigns the Id, which the delete command then uses. The login
                // starts empty, and Save writes an empty login even when another person's login
                // matches it.
                Person temp = new Person() { Name = Resource.New, Login = string.Empty };
                temp.Id = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(temp);
                PersonsList.Add(new PersonExtension()
                {
                    Person = temp,
                    DeleteCommand = new RelayCommand<object>((x) =>
                    {
                        DeletePersons(temp.Id);
                    })
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #endregion

        /// <summary>
        /// Returns false at the first login clash or on any exception, and true otherwise. When a
        /// clash stops the loop, persons earlier in the list have already been written.
        /// </summary>
        public bool Save()
        {
            try
            {
                SettingsControllerManager settingsCM = new SettingsControllerManager();
                List<Person> allPerson = settingsCM.PersonControllers.GetAllPersons();
                bool isIncorrectValue = false;
                // A snapshot of the shown types, used to put them back if a clash stops the save.
                var originalTypes = _personsList.Select(x => x.Person.Type).ToList();

                for (int i = 0; i < _personsList.Count; i++)
                {
                    // Reverses the display mapping, turning ADMIN back into USER and USER back
                    // into SACHVERSTAENDIGE, before the item is compared or written.
                    switch (_personsList[i].Person.Type)
                    {
                        case (int)PERSON_TYPES.ADMIN:
                            _personsList[i].Person.Type = (int)PERSON_TYPES.USER;
                            break;
                        case (int)PERSON_TYPES.USER:
                            _personsList[i].Person.Type = (int)PERSON_TYPES.SACHVERSTAENDIGE;
                            break;
                    }

                    // A clash is another stored person with the same Login whose stored type is
                    // USER or SACHVERSTAENDIGE. Persons of other types may share a login.
                    Person inList = allPerson.Where(x => x.Id != _personsList[i].Person.Id && x.Login == _personsList[i].Person.Login && (x.Type == (int)PERSON_TYPES.USER || x.Type == (int)PERSON_TYPES.SACHVERSTAENDIGE)).FirstOrDefault();

                    if (inList != null)
                    {
                        // A login that is empty, null or the placeholder "Login" is saved despite
                        // a clash, so several new persons can exist side by side.
                        if (_personsList[i].Person.Login == string.Empty || _personsList[i].Person.Login == null || _personsList[i].Person.Login == "Login")
                        {
                            settingsCM.PersonControllers.UpdatePerson(_personsList[i].Person);
                            continue;
                        }

                        isIncorrectValue = true;
                        MessagePopupWindow messageNameExistWindow = new MessagePopupWindow(Resource.Update, Resource.FailUpdate + "\n" + Resource.Login + ": " + inList.Login, MESSAGE_POPUP_TYPES.INFO);
                        messageNameExistWindow.ShowDialog();
                        // Restores the shown types for the items up to and including the failing
                        // one, since only those were remapped. Rows already written keep their
                        // stored types in the database.
                        for (int j = 0; j <= i; j++)
                            _personsList[j].Person.Type = originalTypes[j];
                        return false;
                    }
                    else
                    {
                        Person old = allPerson.Where(x => x.Id == _personsList[i].Person.Id).FirstOrDefault();
                        // A password that differs from the stored value counts as newly entered
                        // and is replaced by its MD5 hash before writing. For example, if the
                        // stored value is h and the user leaves the field alone, Password still
                        // equals h and is written without being hashed again.
                        if (_personsList[i].Person.Password != old.Password)
                        {
                            using (MD5 md5Hash = MD5.Create())
                            {
                                string hash = HashUtil.GetMd5Hash(md5Hash, _personsList[i].Person.Password);

                                _personsList[i].Person.Password = hash;
                            }

                            settingsCM.PersonControllers.UpdatePerson(_personsList[i].Person);
                        }
                        else
                        {
                            settingsCM.PersonControllers.UpdatePerson(_personsList[i].Person);
                        }
                    }
                }


                // Raised only when every person was written without a clash.
                OnAddContactPerson();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            return true;
        }


        protected virtual void OnAddContactPerson()
        {
            SaveContactPerson?.Invoke(this, new EventArgs());
        }
    }
}
