/*
 * Loads, edits and saves one category of people, either inspectors or contact persons, for a data
 * grid. The constructor fills PersonsList from the database, and each row is wrapped in a
 * PersonExtension whose commands call back into this model with that person's Id. Deleting a row,
 * attaching an image or removing an image writes to the database at once. Adding a person inserts
 * a database row immediately, while other edits are written only by Save. Save also checks logins
 * against service technicians and administrators, and it raises SaveContactPerson when every row
 * has been written.
 */
using Database;
using Database.Controllers;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using Microsoft.Win32;
using MVVM.CustomControls;
using MVVM.ViewModels;
using MVVM.WindowService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using static DataTypes.Enums.PERSON_TYPES;

namespace MVVM.Models
{
    public class PersonForNormalUsersModel : ObservableObject
    {
        private ObservableCollection<PersonExtension> _personsList;
        private PersonExtension _selectedItem;
        private List<string> _itemSourceType;
        private DataTypes.Enums.PERSON_TYPES _type;
        private DataTypes.Enums.PERSON_TYPES _dataGridTypeVisibility;
        private ImageProcessing imageProcessing;
        public event EventHandler SaveContactPerson;

        public PersonForNormalUsersModel(DataTypes.Enums.PERSON_TYPES type)
        {
            // Created once here and reused by OpenFile for every image conversion.
            imageProcessing = new ImageProcessing(256, 256);
            // The view binds to DataGridTypeVisibility, and AddPerson reads _type to decide the
            // Type of new rows.
            DataGridTypeVisibility = _type = type;
            PersonsList = new ObservableCollection<PersonExtension>();
            // Only INSPECTORS and CONTACTING_PERSON load rows; any other type leaves the list
            // empty.
            switch (type)
            {
                case INSPECTORS:
                    GetInspectorsFromDatabase();
                    break;
                case CONTACTING_PERSON:
                    GetPersonsFromDatabase();
                    break;
            }
        }

        #region -   Public Properties   -
        //types of property 
        public List<string> ItemSourceType { get => _itemSourceType; set => SetProperty(ref _itemSourceType, value); }

        //selected item
        public PersonExtension SelectedItem { get => _selectedItem; set => SetProperty(ref _selectedItem, value); }

        //persons lists
        public ObservableCollection<PersonExtension> PersonsList { get => _personsList; set => SetProperty(ref _personsList, value); }

        //type detect
        public DataTypes.Enums.PERSON_TYPES DataGridTypeVisibility { get => _dataGridTypeVisibility; set => SetProperty(ref _dataGridTypeVisibility, value); }
        #endregion

        #region -   Public Methods   -
        /// <summary>
        /// Loads inspectors that are not soft-deleted (Status 1 is the mark DeletePersons sets). If
        /// a row throws, loading stops and the error is logged, but rows already added stay in the
        /// list.
        /// </summary>
        private void GetInspectorsFromDatabase()
        {
            try
            {
                List<Person> tmpPersonsList = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons()
                                                                .Where(x => x.Status != 1 && x.Type == (int)INSPECTORS).ToList();
                for (int i = 0; i < tmpPersonsList.Count; i++)
                {
                    if (tmpPersonsList.Any())
                    {
                        Person person = tmpPersonsList[i];
                        // An unset validity date is shown as the current UTC time; this changes
                        // only the in-memory object until Save writes it.
                        if (person.TermOfValidity.Equals(DateTime.MinValue))
                        {
                            person.TermOfValidity = DateTime.Now.ToUniversalTime();
                        }
                        // person is declared inside the loop, so each lambda captures its own
                        // row's Id and not the last one.
                        PersonsList.Add(new PersonExtension
                        {
                            Person = person,
                            AttachmentWrapper = person.Attachment,
                            DeleteCommand = new RelayCommand<object>(x => { DeletePersons(person.Id); }),
                            OpenFileCommand = new RelayCommand<object>(x => { OpenFile(person.Id); }),
                            DeleteFileCommand = new RelayCommand<object>(x => { DeleteFile(person.Id); })
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Same filtering as GetInspectorsFromDatabase, but contact persons only get DeleteCommand,
        /// with no attachment commands and no validity-date default.
        /// </summary>
        private void GetPersonsFromDatabase()
        {
            try
            {
                List<Person> tmpPersonsList = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons()
                                                                .Where(x => x.Status != 1 && x.Type == (int)CONTACTING_PERSON).ToList();
                for (int i = 0; i < tmpPersonsList.Count; i++)
                {

                    if (tmpPersonsList.Any())
                    {
                        Person person = tmpPersonsList[i];
                        PersonsList.Add(new PersonExtension
                        {
                            Person = person,
                            DeleteCommand = new RelayCommand<object>(x => { DeletePersons(person.Id); })
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Asks for confirmation, then clears the attachment both on the wrapper the view binds to
        /// and on the Person, and persists the change immediately without waiting for Save.
        /// </summary>
        private void DeleteFile(int id)
        {
            try
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, "Czy usunąć załącznik?", DataTypes.Enums.MESSAGE_POPUP_TYPES.QUESTION);
                if (messagePopupWindow.ShowDialog())
                {
                    var model = PersonsList.Where(x => x.Person.Id == id).FirstOrDefault();
                    var index = PersonsList.IndexOf(model);
                    PersonsList[index].AttachmentWrapper = null;
                    model.Person.Attachment = string.Empty;
                    DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(model.Person);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Lets the user pick an image, normalises it and stores it as a base64 string in
        /// Person.Attachment. Cancelling the dialog changes nothing, and load or conversion errors
        /// are logged.
        /// </summary>
        private void OpenFile(int id)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog() { Filter = "(*.bmp; *.jpg; *.gif; *.png; *.jpeg)|*.bmp; *.jpg; *.gif; *.png; *.jpeg" };
                //get the file
                if (openFileDialog.ShowDialog() == true)
                {
                    System.Windows.Media.Imaging.BitmapImage bitMap;
                    using (Image image = Image.FromFile(openFileDialog.FileName))
                    using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
                    {
                        bitmap.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                        using (Graphics gfx = Graphics.FromImage(bitmap))
                        {
                            // Clearing to white first means transparent areas of the source come
                            // out white rather than transparent.
                            gfx.Clear(System.Drawing.Color.White);
                            gfx.DrawImageUnscaled(image, 0, 0);
                            var byteImage = imageProcessing.ImageToByteArray(bitmap);
                            bitMap = imageProcessing.ConvertImageToBitMapImage(byteImage);
                        }
                    }

                    // The BitmapImage is turned back into bytes because only the base64 text of
                    // those bytes is stored and bound.
                    var imageByte = imageProcessing.BitMapImageToByteArray(bitMap);
                    string base64String = Convert.ToBase64String(imageByte);

                    var model = PersonsList.Where(x => x.Person.Id == id).FirstOrDefault();
                    var index = PersonsList.IndexOf(model);
                    PersonsList[index].AttachmentWrapper = base64String;
                    model.Person.Attachment = base64String;
                    // Written to the database right away, the same as DeleteFile.
                    DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(model.Person);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Soft delete: Status is set to 1 and persisted, so both loaders skip this person from
        /// then on. The row is removed from the grid only after the update call returns.
        /// </summary>
        public void DeletePersons(int id)
        {
            try
            {
                MessagePopupWindow popup = new MessagePopupWindow(Resource.Warning, Resource.DeletePersonInfo, DataTypes.Enums.MESSAGE_POPUP_TYPES.QUESTION);
                if (popup.ShowDialog())
                {
                    var model = PersonsList.Where(x => x.Person.Id == id).FirstOrDefault();
                    model.Person.Status = 1;
                    DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.UpdatePerson(model.Person);
                    PersonsList.Remove(model);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Inserts the new person right away; the controller's AddPerson returns the new Id, which
        /// the row commands read when they run. Every new row gets all three commands, whatever the
        /// type.
        /// </summary>
        public void AddPerson()
        {
            try
            {
                Person person = new Person
                {
                    Name = Resource.New,
                    Login = string.Empty
                };
                // For any type other than the two handled cases, Type keeps its default value.
                switch (_type)
                {
                    case (INSPECTORS):
                        person.Type = (int)INSPECTORS;
                        break;
                    case (CONTACTING_PERSON):
                        person.Type = (int)CONTACTING_PERSON;
                        break;
                }
                person.Id = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(person);
                PersonsList.Add(new PersonExtension
                {
                    Person = person,
                    AttachmentWrapper = person.Attachment,
                    DeleteCommand = new RelayCommand<object>(x => { DeletePersons(person.Id); }),
                    OpenFileCommand = new RelayCommand<object>(x => { OpenFile(person.Id); }),
                    DeleteFileCommand = new RelayCommand<object>(x => { DeleteFile(person.Id); })
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        /// <summary>
        /// Writes every listed person in order and returns false, without raising
        /// SaveContactPerson, on the first login clash or on any exception. Rows before the clash
        /// are already written by then.
        /// </summary>
        public bool Save()
        {
            try
            {

                // All persons are read once before the loop, so the clash check compares against
                // the database state as it was before this save.
                SettingsControllerManager tmpPeopleController = new SettingsControllerManager();
                List<Person> tmpPersonList = tmpPeopleController.PersonControllers.GetAllPersons();
                bool displayInformation = false;
                for (int i = 0; i < _personsList.Count; i++)
                {
                    // Combined or admin types in this list are reduced to the type that belongs on
                    // this tab before the row is saved.
                    switch (_personsList[i].Person.Type)
                    {
                        case ((int)DataTypes.Enums.PERSON_TYPES.BOTH_USERS):
                            _personsList[i].Person.Type = (int)DataTypes.Enums.PERSON_TYPES.INSPECTORS;
                            break;
                        case ((int)DataTypes.Enums.PERSON_TYPES.ADMINISTRATORS):
                            _personsList[i].Person.Type = (int)DataTypes.Enums.PERSON_TYPES.CONTACTING_PERSON;
                            break;
                    }
                    // A clash is another person (different Id) with the same Login who is a
                    // service technician or administrator. For example, row Id 5 with login "abc"
                    // against a stored Id 9 "abc" of type ADMINISTRATORS is a clash.
                    Person tmpPersonPortal = tmpPersonList.Where(x => x.Id != _personsList[i].Person.Id && x.Login == _personsList[i].Person.Login &&
                       (x.Type == (int)DataTypes.Enums.PERSON_TYPES.SERVICE_TECHNICIANS || x.Type == (int)DataTypes.Enums.PERSON_TYPES.ADMINISTRATORS)).FirstOrDefault();
                    if (tmpPersonPortal != null)
                    {
                        // Empty, null or placeholder "Login" values are saved even when a match
                        // exists, so blank logins never block saving.
                        if (_personsList[i].Person.Login == string.Empty || _personsList[i].Person.Login == null || _personsList[i].Person.Login == "Login")
                        {
                            tmpPeopleController.PersonControllers.UpdatePerson(_personsList[i].Person);
                        }
                        else
                        {
                            displayInformation = true;
                            // Names the conflicting login so the user can see which entry to
                            // change.
                            MessagePopupWindow window = new MessagePopupWindow(Resource.Update, Resource.FailUpdate + "\n" + Resource.Login + ": " + tmpPersonPortal.Login, DataTypes.Enums.MESSAGE_POPUP_TYPES.INFORMATION);
                            window.ShowDialog();
                            return false;
                        }
                    }
                    else
                    {
                        tmpPeopleController.PersonControllers.UpdatePerson(_personsList[i].Person);
                    }
                }
                OnAddContactPerson();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            return true;
        }
        #endregion

        #region -   Protected Methods   -
        protected virtual void OnAddContactPerson()
        {
            // Raised only after Save has written every row.
            SaveContactPerson?.Invoke(this, new EventArgs());
        }
        #endregion
    }
}
