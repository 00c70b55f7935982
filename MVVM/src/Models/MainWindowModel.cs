/*
 * Drives the application's main window. On construction it opens the settings database, may show a
 * welcome dialog, starts the automatic backup, applies the UI language, and registers itself with
 * the tree, client and test selection subjects. It then either shows the login panel or logs in
 * directly through InitConfig. A successful InitConfig loads the current client's tree through
 * InitTreeViewModel, which cleans the client SQLite file before building or refreshing a
 * TreeViewModel. Most public methods open a ModalWindow around a view model whose ClosedWindow
 * event is wired to that window, and several read the model's result flag afterwards to decide
 * whether to open the client chooser. Shared state lives in Constants.ClientIdName, the static
 * _currentUser and the selection fields that Update(OBSERVER) refreshes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using DataTypes;
using DataTypes.Enums;
using DataTypes.EventsArgs;
using Database;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary;
using LangDictionary.Properties;
using Microsoft.Win32;
using MVVM.CustomControls;
using MVVM.DataProviders;
using MVVM.DataProviders.TelbetorReader;
using MVVM.Event;
using MVVM.Interfaces;
using MVVM.Managers;
using MVVM.Observer;
using MVVM.ViewModels;
using MVVM.WindowService;

namespace MVVM.Models
{
    /// <summary>
    /// Also acts as an observer: the three subjects created in InitObserver call Update(OBSERVER)
    /// with a flag saying which selection changed.
    /// </summary>
    public class MainWindowModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        /// <summary>
        /// Holds the named mutex created in the constructor. Being static, it stays referenced for
        /// as long as the class is loaded.
        /// </summary>
        private static Mutex _mutex = null;

        /// <summary>
        /// Raised from the background task in CheckRegistration after the registration status is
        /// saved, so handlers run on that task's thread rather than on the caller's thread.
        /// </summary>
        public event EventHandler<EventArgs> SoftwareVersionChanged;

        /// <summary>
        /// Backing field for SelectedTreeViewModel. InitTreeViewModel sets it to the TreeViewModel
        /// it creates, and the VAL6 import dialogs receive it.
        /// </summary>
        private TreeViewModel _treeViewModel;

        private string _text;

        /// <summary>
        /// Null until InitConfig replaces it with a new collection. Methods that call
        /// TreeViewModels.Any() or LastOrDefault() therefore expect InitConfig to have run first.
        /// </summary>
        private ObservableCollection<TreeViewModel> _treeViewModels;

        /// <summary>
        /// The order of steps matters here. The database paths and connection come first because
        /// every later step reads settings through DatabaseConnection. Observers and styles are set
        /// up before either login path, because loading a tree uses both.
        /// </summary>
        public MainWindowModel()
        {
            // Makes sure the database directories exist before EstablishConnection opens anything
            // inside them.
            FilePathTool.CreatePathsToDatabaseIfNotExist();

            DatabaseConnection.EstablishConnection();
            // The welcome window appears when the setting is missing or its value is exactly
            // true.ToString() ("True"). A stored "False", or any other text, skips it.
            Setting settingWelcomWindow = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.SHOULD_USE_WELCOME_WINDOW);

            if (settingWelcomWindow == null || settingWelcomWindow.Value == true.ToString())
            {
                ModalWindow window = new ModalWindow();
                WelcomeWindowViewModel windowViewModel = new WelcomeWindowViewModel();

                // Lets the welcome model close its host window by raising ClosedWindow.
                windowViewModel._model.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(windowViewModel, Resource.WelcomeWindow, true, false);
            }

            // The instance is not kept; its constructor does the backup work.
            new MVVM.Backups.AutomaticBackup();

            // If at least one person is stored, the saved LANGUAGE setting is applied, and nothing
            // changes when that setting is absent. With no persons at all, Polish is forced.
            if (DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Count() >= 1)
            {
                Setting setLang = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE);

                if (setLang != null)
                {
                    // The stored text is parsed into LANGUAGE_TYPES by EnumTools.TryParseEnum
                    // before being handed to LangConfigurator.
                    LangConfigurator langConfigurator = new LangConfigurator(EnumTools.TryParseEnum<LANGUAGE_TYPES>(setLang.Value));
                }
            }
            else
            {
                LangConfigurator langConfigurator = new LangConfigurator(LANGUAGE_TYPES.PL);
            }

            // Requests initial ownership of a mutex named "PatAnalyze" and keeps it in the static
            // field.
            _mutex = new Mutex(true, "PatAnalyze", out bool createdNew);

            // Looks for other processes with the same process name as this one. The loop stops at
            // the first one whose Id differs, after building a popup.
            var currentProcess = Process.GetCurrentProcess();
            var runningProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
            foreach (var process in runningProcesses)
            {
                if (process.Id != currentProcess.Id)
                {
                    MessagePopupWindow window = new MessagePopupWindow(Resource.Cancel, Resource.Cancel, MESSAGE_POPUP_TYPES.INFO);
                    break;
                }
            }

            // The subjects must exist before InitConfig runs, because Update(OBSERVER) and
            // ExportData read _currentTreeSelected and _treeSelected.
            InitObserver();

            // Style resources must be loaded before any tree node is attached, since
            // AddElementToTree reads StyleResourceDictionary._styles["ObjectFull"].
            StyleResourceDictionary.InitStyleResourcesDictionary();

            Text = Resource.Example;

            // When the data folder already exists, the login panel decides who logs in. Otherwise
            // InitConfig runs with the literal login "admin" and password "admin", and its bool
            // result is not checked.
            if (Directory.Exists(Constants.PathToPatAnalyze))
            {
                ShowLoginPanel();
            }
            else
            {
                InitConfig("admin", "admin");
            }
        }

        /// <summary>
        /// The tree view models shown in the main window. SetProperty raises change notification
        /// when the collection instance is replaced.
        /// </summary>
        public ObservableCollection<TreeViewModel> TreeViewModels
        {
            get { return _treeViewModels; }
            set { SetProperty(ref _treeViewModels, value); }
        }

        public TreeViewModel SelectedTreeViewModel
        {
            get { return _treeViewModel; }
            set { SetProperty(ref _treeViewModel, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public string SoftwareVersion
        {
            get
            {
                string regInfo = Resource.RegisteredFor + " " + (global::Registration.IsDemo ? Resource.DEMO : global::Registration.UserName);
                return Resource.TelbetorAnalysis + " (" + Assembly.GetEntryAssembly().GetName().Version.ToString() + ") " + regInfo;
            }
        }

        /// <summary>
        /// Filled in by CheckRegistration's background task from Registration.GetFullInfo().
        /// </summary>
        public string RegistrationFor { get; private set; }

        private string _userNameText;

        /// <summary>
        /// Shows the logged-in person's Name, which InitConfig sets after a successful match.
        /// </summary>
        public string UserNameText
        {
            get
            {
                return _userNameText;
            }

            set
            {
                SetProperty(ref _userNameText, value);
            }
        }

        #region Observer

        /// <summary>
        /// Selection subjects created in InitObserver. The public getters below expose them so
        /// other view models can share the same instances.
        /// </summary>
        private CurrentClientChanged _currentClientChanged;
        private CurrentTreeSelected _currentTreeSelected;
        private CurrentTestSelected _currentTestSelected;

        /// <summary>
        /// Cached copies of each subject's current value, refreshed in Update(OBSERVER).
        /// _treeSelected feeds ExportData's file name and the merge and move device models.
        /// </summary>
        private Test _testSelected;

        private Tree _treeSelected;
        private bool _clientChanged;

        public CurrentTestSelected GetObserverTestSelected
        {
            get { return _currentTestSelected; }
        }

        public CurrentClientChanged GetObserverClientChanged
        {
            get { return _currentClientChanged; }
        }

        public CurrentTreeSelected GetObserverTreeSelected
        {
            get { return _currentTreeSelected; }
        }

        /// <summary>
        /// Static, so the person matched by the last successful InitConfig is visible through the
        /// class rather than through one instance.
        /// </summary>
        public static Person _currentUser;

        #endregion Observer

        public async void CheckProgramVersion()
        {
            try
            {
                string assemblyVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
                string updateVersion = await HttpController.HttpGet("http://www.updates.example/download.php?grupa=TelbetorPATAnaliza&version=true");


                if (assemblyVersion != updateVersion)
                {
                    await Update();
                }

            }

            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// The null-conditional invoke means raising the event with no subscribers does nothing.
        /// </summary>
        protected virtual void OnSoftwareVersionChanged()
        {
            SoftwareVersionChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Hosts the help view model in a modal window; the help link is set on the view model
        /// before the window is shown.
        /// </summary>
        public void OpenHelp()
        {
            ModalWindow window = new ModalWindow();
            HelpViewModel helpViewModel = new HelpViewModel();
            helpViewModel.HelpHyperLink = "http://help.updates.example/Home/Help?ShortName=PATAnaliza&culture=";
            helpViewModel._model.ClosedWindow += window.OnWindowClosed;
            window.ShowWindow(helpViewModel, Resource.Help, true, false);
        }

        /// <summary>
        /// Opens help only when InternetConnectivity reports a connection; otherwise it shows the
        /// no-connectivity warning dialog instead.
        /// </summary>
        public void CheckForInternetConnectivity()
        {

            bool connection = true;
            var checkConnection = InternetConnectivity.IsInternetConnectionOn();
            if (checkConnection)
            {
                if (checkConnection == connection)
                {
                    {
                        OpenHelp();
                    }
                }
            }

            else
            {
                MessagePopupWindow window = new MessagePopupWindow(
                    Resource.Warning,
                    Resource.NoInternetConnectivityVisitHelpLink,
                    MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();

            }
        }
        /// <summary>
        /// Logs a user in and loads their data. It returns false if setup throws (the exception is
        /// logged) or if no stored person matches login and pass. It returns true only after the
        /// tree is loaded and _currentUser and UserNameText are set.
        /// </summary>
        public bool InitConfig(string login, string pass)
        {
            try
            {
                // Resolves Image\default.png inside the entry assembly's folder. The image is read
                // only when no IMAGE setting exists yet.
                string pathToDefaultImage = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Image"), "default.png");
                DatabaseConnection.EstablishConnection();

                // The last opened client file name becomes the current client. If the
                // LAST_CLIENT_ID setting is missing, reading .Value throws, and the catch below
                // logs it and returns false.
                Constants.ClientIdName = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LAST_CLIENT_ID).Value;

                // With no stored IMAGE, the default picture is resized by ImageProcessing(256,
                // 256), converted to a BitmapImage, and saved as a Base64 string of the bitmap
                // bytes.
                if (DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.IMAGE) == null)
                {
                    System.Drawing.Image originalImage = System.Drawing.Image.FromFile(pathToDefaultImage);

                    MVVM.CustomControls.ImageProcessing imageProcessing = new ImageProcessing(256, 256);
                    originalImage = imageProcessing.ImageResize(originalImage);
                    System.Windows.Media.Imaging.BitmapImage bitMapImage = imageProcessing.ConvertImageToBitMapImage((imageProcessing.ImageToByteArray(originalImage)));
                    Setting setting = new Setting
                    {
                        Key = SETTING_TYPES.IMAGE.ToString(),
                        Value = Convert.ToBase64String(imageProcessing.BitMapImageToByteArray(bitMapImage))
                    };
                    MVVM.CustomControls.SettingController settingController = new SettingController();
                    settingController.SaveUpdateSetting(setting);
                }

            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return false;
            }

            // Applies the saved language again after the connection is open. A missing setting
            // leaves the current language unchanged.
            Setting setLang = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE);

            if (setLang != null)
            {
                LangConfigurator langConfigurator = new LangConfigurator(EnumTools.TryParseEnum<LANGUAGE_TYPES>(setLang.Value));
            }

            // A fresh collection on every call drops any earlier tree, so InitTreeViewModel always
            // takes its Count == 0 branch and builds a new TreeViewModel.
            TreeViewModels = new ObservableCollection<TreeViewModel>();
            // A pass equal to this fixed hex string is compared as given. Anything else goes
            // through CreateMd5HashPassword, which leaves text that already looks like an MD5 hash
            // unchanged. This is how ShowLoginPanel can pass a stored Password straight in.
            if (pass != "21232f297a57a5a743894a0e4a801fc3")
                pass = CreateMd5HashPassword(pass);

            // Needs an exact match on both Login and the stored password text. If several persons
            // match, the first one returned by GetAllPersons wins.
            var person = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Where(x => x.Login == login && x.Password == pass).FirstOrDefault();

            if (person == null)
            {
                return false;
            }

            // The tree is loaded before _currentUser is assigned, so code run during tree loading
            // still sees the previous user.
            InitTreeViewModelOnStartup();
            _currentUser = person;
            UserNameText = person.Name;
            return true;
        }

        /// <summary>
        /// Returns password unchanged when PasswordBoxAssistant.IsMD5 says it already is a hash, so
        /// stored hashes are not hashed twice. Any other text, for example a typed "abc", is hashed
        /// with HashUtil.GetMd5Hash using a new MD5 instance.
        /// </summary>
        private string CreateMd5HashPassword(string password)
        {
            MD5 md5Hash = MD5.Create();

            if (!PasswordBoxAssistant.IsMD5(password))
            {
                return HashUtil.GetMd5Hash(md5Hash, password);
            }
            else
            {
                return password;
            }
        }

        /// <summary>
        /// Loads a tree at startup only when Constants.ClientIdName is non-empty and a file with
        /// that name exists in the clients folder. Otherwise the main window starts without a tree.
        /// </summary>
        private void InitTreeViewModelOnStartup()
        {
            if (File.Exists(Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName) && Constants.ClientIdName != string.Empty)
            {
                InitTreeViewModel();
            }
        }

        /// <summary>
        /// The first call creates a TreeViewModel owned by this model and selects it, showing a
        /// wait cursor while it builds. Later calls only refresh the last tree in the collection.
        /// Any exception is logged and swallowed, so callers cannot tell whether loading worked.
        /// </summary>
        private void InitTreeViewModel()
        {
            try
            {
                // Cleans the client file first, so the tree is built without the rows the repair
                // deletes.
                RepairDbFromNullIds();

                if (TreeViewModels.Count() == 0)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    TreeViewModels.Add(new TreeViewModel(this));
                    SelectedTreeViewModel = TreeViewModels.LastOrDefault();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
                else
                {
                    TreeViewModels.LastOrDefault().RefreshTree();
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Opens the current client's SQLite file directly, with UTC date handling and pooling
        /// enabled, and deletes rows the tree cannot use. Failures are only logged.
        /// </summary>
        private void RepairDbFromNullIds()
        {
            try
            {
                using (SQLiteConnection myConnection = new SQLiteConnection("Data Source=" + Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName + "; Version=3;datetimeformat=UniversalTime;datetimekind=Utc;Pooling=true", true))
                {
                    myConnection.Open();

                    using (SQLiteCommand command = myConnection.CreateCommand())
                    {

                        // Both statements reuse one command object. The first deletes TreeDetails
                        // rows whose TreeId is null.
                        command.CommandType = CommandType.Text;
                        //Usuwa w tabeli tree details rekordy ktore są puste

                        command.CommandText = "Delete From TreeDetails where TreeId is null;";
                        command.ExecuteNonQuery();

                        command.CommandType = CommandType.Text;

                        // SQLite BETWEEN is inclusive, so Value rows with Type 0 or 1000 are kept,
                        // while rows with -1 or 1001 are deleted.
                        command.CommandText = "Delete from Value where Type not between 0 and 1000";
                        command.ExecuteNonQuery();

                        // Closing the connection and then forcing a collection with
                        // WaitForPendingFinalizers lets any pending SQLite finalizers run now,
                        // before the tree code opens the same file again.
                        myConnection.Close();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Sending requires a loaded tree; with an empty collection the user is asked to select a
        /// client instead.
        /// </summary>
        public void SendStructureToMeter()
        {
            if (TreeViewModels.Any())
            {
                MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.SendData();
            }
            else
            {
                var window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// The reader loader fetches files first and nothing more happens unless it reports new
        /// data. Only the first retrieved file picks the path: a name ending in "val6" opens the
        /// VAL6 import dialog for that single file, while any other name sends every retrieved file
        /// to ImportDataFromClientToDatabase. The client chooser opens only after a correct import,
        /// and all errors are logged.
        /// </summary>
        public void OpenTelbetorReaderWindow()
        {
            try
            {
                MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.LoadData();

                if (!MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.IsNewDataLoaded)
                {
                    return;
                }

                if (MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.IsNewDataLoaded && MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.RetrivedFiles.FirstOrDefault() != null)
                {
                    bool correctImport = false;

                    if (MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.RetrivedFiles.FirstOrDefault().EndsWith("val6"))
                    {
                        ModalWindow window = new ModalWindow();
                        ImportDataFromVAL6ViewModel viewModel = new ImportDataFromVAL6ViewModel(
                            MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.RetrivedFiles.FirstOrDefault(),
                            this,
                            new ImportDataFromVAL6Model(MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.RetrivedFiles.FirstOrDefault()),
                            SelectedTreeViewModel);

                        viewModel._model.ClosedWindow += window.OnWindowClosed;
                        window.ShowWindow(viewModel, Resource.Import, true, false);
                        
                        // The result flag is read from the model right after ShowWindow returns.
                        correctImport = viewModel._model.DataImportedCorrectly;
                    }
                    else
                    {
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        ImportDataFromClientToDatabase importDataFromClientToDatabase = new ImportDataFromClientToDatabase(MVVM.DataProviders.TelbetorReader.TelbetorReaderLoader.RetrivedFiles.ToArray());
                        correctImport = importDataFromClientToDatabase.DataImportedCorrectly;
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    }

                    if (correctImport)
                    {
                        ChangeClient();
                    }
                }
                // Runs whether or not an import happened, as long as new data was reported.
                GarbageCollection();
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Asks for confirmation first. A successful TryExport opens the client chooser, and a
        /// failed one shows ExportFail. The wait cursor is reset in both cases.
        /// </summary>
        public void ExportDataFromPatPlus()
        {
            var message = new MessagePopupWindow(Resource.Restore, Resource.RestoreMessage, MESSAGE_POPUP_TYPES.QUESTION);

            if (message.ShowDialog())
            {
                Cursor.Current = Cursors.WaitCursor;
                var export = new MVVM.DataProviders.TelbetorReader.ExportFromPatPlus.ExportDataFromPatPlus();
                if (export.TryExport())
                {
                    ChangeClient();
                }
                else
                {
                    MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.ExportFail,
                        MESSAGE_POPUP_TYPES.INFO);
                    window.ShowDialog();
                }

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Imports one file picked by the user, routing on its extension. Every branch that
        /// succeeds sets correctImport, which opens the client chooser at the end. An
        /// OleDbException, which can come from the XLS import, gets its own message; any other
        /// exception is only logged.
        /// </summary>
        public void ImportClient()
        {
            string tempDir = Path.GetTempPath();
            ZipArchive zipArchive = null;

            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = ("(*.xls; *.client; *.val6; *.cpadb)|*.xls; *.client; *.val6; *.cpadb");

                var result = dlg.ShowDialog();
                Cursor.Current = Cursors.WaitCursor;
                bool correctImport = false;

                if (result.HasValue && result.Value)
                {
                    // GetExtension keeps the dot and ToLower normalises case, so "Data.VAL6"
                    // becomes ".val6" and matches the EndsWith tests below.
                    var filename = Path.GetExtension(dlg.FileName).ToLower();

                    if (filename.EndsWith("client"))
                    {
                        // A .client file is format-checked before any data is copied; a failed
                        // check shows WrongFileFormat and leaves correctImport false.
                        CorrectClientFormatImport correctClientFormatImportVAL6 = new CorrectClientFormatImport(dlg.FileName);

                        if (correctClientFormatImportVAL6.CheckIsDbFormatCorrect())
                        {
                            ImportDataFromClientToDatabase importDataFromClientToDatabase = new ImportDataFromClientToDatabase(new[] { dlg.FileName });
                            correctImport = importDataFromClientToDatabase.DataImportedCorrectly;
                        }
                        else
                        {
                            MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.WrongFileFormat,
                                MESSAGE_POPUP_TYPES.INFO);
                            window.ShowDialog();
                        }
                    }


                    else if (filename.EndsWith("val6"))
                    {
                        CorrectVAL6FormatImport correctVAL6FormatImport = new CorrectVAL6FormatImport(dlg.FileName);

                        if (correctVAL6FormatImport.CheckIsDbFormatCorrect())
                        {
                            ModalWindow window = new ModalWindow();
                            ImportDataFromVAL6ViewModel viewModel = new ImportDataFromVAL6ViewModel(
                                dlg.FileName,
                                this,
                                new ImportDataFromVAL6Model(dlg.FileName),
                                SelectedTreeViewModel);

                            viewModel._model.ClosedWindow += window.OnWindowClosed;
                            window.ShowWindow(viewModel, Resource.Import, true, false);

                            // After the VAL6 dialog closes, forcing a collection and clearing all
                            // SQLite pools closes pooled connections. Only then is the side file
                            // named "<chosen path>_temp" deleted, if it exists.
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            SQLiteConnection.ClearAllPools();
                            if (File.Exists(dlg.FileName + "_temp"))
                            {
                                File.Delete(dlg.FileName + "_temp");
                            }

                            correctImport = viewModel._model.DataImportedCorrectly;
                        }
                        else
                        {
                            MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.WrongFileFormat,
                                MESSAGE_POPUP_TYPES.INFO);
                            window.ShowDialog();
                        }
                    }

                    else if (filename.EndsWith("xls"))
                    {
                        // The backup offer does not gate the import: whatever the answer, the XLS
                        // dialog opens next. OK only adds a call to CreateBackupDB first.
                        MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.ImportXLSInfo,
                            MESSAGE_POPUP_TYPES.CANCEL_OK);

                        if (window.ShowDialog())
                        {
                            CreateBackupDB();
                        }

                        ModalWindow modal = new ModalWindow();
                        ImportFromXLSViewModel viewModel = new ImportFromXLSViewModel(dlg.FileName, new ImportFromXLSModel(dlg.FileName));

                        viewModel._model.ClosedWindow += modal.OnWindowClosed;
                        modal.ShowWindow(viewModel, Resource.ImportFromXLS, true, false);


                        correctImport = viewModel._model.isDataImportedCorrectly;


                    }

                    else if (filename.EndsWith("cpadb"))
                    {
                        // The temp folder is named from the text before the first dot of the file
                        // name, so "Shop.v2.cpadb" extracts to "<temp>\Shop".
                        string sumTempPath = Path.Combine(tempDir, dlg.SafeFileName.Split('.')[0]);

                        var fileInZip = new List<ZipArchiveEntry>();

                        try
                        {
                            using (zipArchive = ZipFile.Open(dlg.FileName, ZipArchiveMode.Read))
                            {
                                // Remembers the entries under PatAnalyzeClients before extracting.
                                // The old temp folder is removed first because ExtractToDirectory
                                // throws when a target file already exists.
                                fileInZip = zipArchive.Entries.Where(x => x.FullName.Contains("PatAnalyzeClients")).ToList();

                                if (Directory.Exists(sumTempPath))
                                {
                                    Directory.Delete(sumTempPath, true);
                                }

                                ZipFileExtensions.ExtractToDirectory(zipArchive, sumTempPath);
                                zipArchive.Dispose();
                            }

                            foreach (ZipArchiveEntry archiveEntry in fileInZip)
                            {

                                // Each client database is imported under the archive's base name
                                // and then moved from the extracted PatAnalyzeClients folder into
                                // the live clients folder. File.Move throws if a file with that
                                // name is already there, and the inner catch then logs it and
                                // skips the remaining entries.
                                new ImportDataFromDatabase(archiveEntry.Name, dlg.SafeFileName.Split('.')[0]);
                                GC.Collect();
                                GC.WaitForPendingFinalizers();
                                GarbageCollection();

                                File.Move(Path.Combine(sumTempPath, "PatAnalyzeClients") + "\\" + archiveEntry.Name, Constants.PathToPatAnalyzeClients + "\\" + archiveEntry.Name);
                            }

                            if (sumTempPath.Any())
                            {
                                correctImport = true;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogError(e);
                        }
                    }

                    else
                    {
                        MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.WrongFileFormat,
                            MESSAGE_POPUP_TYPES.INFO);
                        window.ShowDialog();
                    }
                }


                // Reset here rather than in each branch; it is only reached when no exception
                // escapes.
                Cursor.Current = Cursors.Default;

                if (correctImport)
                {
                    ChangeClient();
                }
            }

            catch (OleDbException e)
            {
                Logger.LogError(e);
                MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.CannotImportXLS,
                    MESSAGE_POPUP_TYPES.INFO);

                window.ShowDialog();
            }

            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// OnTypeOfWindowClosed is attached so that closing the add-client dialog with OK or
        /// REFRESH_TREEVIEW rebuilds the tree.
        /// </summary>
        public void CreateNewClient()
        {
            ModalWindow window = new ModalWindow();
            AddEditTreeElementViewModel viewModel = new AddEditTreeElementViewModel(new AddClientModel(), this);
            viewModel.GenerateButtonsForAddClient();
            AddClientModel modelAddClient = viewModel.model as AddClientModel;
            modelAddClient.ClosedWindow += window.OnWindowClosed;
            modelAddClient.TypeOfWindowClosed += OnTypeOfWindowClosed;

            window.ShowWindow(viewModel, Resource.Client, true, false);
        }

        /// <summary>
        /// Besides closing, the meter model can move its host window through MoveWindow, which is
        /// wired to window.OnMove.
        /// </summary>
        public void ShowMeters()
        {
            ModalWindow window = new ModalWindow();
            MeterViewModel viewModel = new MeterViewModel(this);

            viewModel._meterModel.ClosedWindow += window.OnWindowClosed;
            viewModel._meterModel.MoveWindow += window.OnMove;

            window.ShowWindow(viewModel, Resource.Meters, true, false);
        }

        public void ShowPersons()
        {
            try
            {
                ModalWindow window = new ModalWindow();
                PersonsViewModel viewModel = new PersonsViewModel(this);

                viewModel._personsModel.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(viewModel, Resource.Persons, true, false);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Requires a loaded tree. A collection is forced before and after the print dialog, and
        /// raportPAT defaults to RAPORT_TYPES.PAT.
        /// </summary>
        public void ShowPrint(string windowTitle, IPrintRaport printRaport, RAPORT_TYPES raportPAT = RAPORT_TYPES.PAT)
        {
            if (TreeViewModels.Any())
            {
                GarbageCollection();
                ModalWindow window = new ModalWindow();
                PrintViewModel viewModel = new PrintViewModel(this, raportPAT);
                viewModel.PrintRaport = printRaport;

                viewModel._printModel.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(viewModel, windowTitle, true, false);
                GarbageCollection();
            }
            else
            {
                var window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Works like ShowPrint but for labels and barcodes, using the caller's labelBarcode and
        /// window title.
        /// </summary>
        public void ShowPrintBarcodeLabel(ILabelBarcode labelBarcode, string windowName)
        {
            if (TreeViewModels.Any())
            {
                GarbageCollection();
                ModalWindow window = new ModalWindow();

                PrintLabelAndBarcodeViewModel viewModel = new PrintLabelAndBarcodeViewModel(this, labelBarcode);

                viewModel._printLabelAndBarcodeModel.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(viewModel, windowName, true, false);
                GarbageCollection();
            }
            else
            {
                var window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        public void ShowAccountSettings()
        {
            try
            {
                ModalWindow window = new ModalWindow();
                AccountSettingsViewModel viewModel = new AccountSettingsViewModel(this);

                viewModel._accountSettingsModel.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(viewModel, Resource.AccountSettings, true, false);
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Opens the client chooser. Successful imports and exports elsewhere in this class end by
        /// calling it.
        /// </summary>
        public void ChangeClient()
        {
            ModalWindow window = new ModalWindow();
            ChangeClientViewModel viewModel = new ChangeClientViewModel(this);

            viewModel._changeClientModel.ClosedWindow += window.OnWindowClosed;

            window.ShowWindow(viewModel, Resource.Change, true, false);
        }

        public void ShowSettings()
        {
            ModalWindow window = new ModalWindow();
            SettingsViewModel viewModel = new SettingsViewModel(this);

            viewModel._settingsModel.ClosedWindow += window.OnWindowClosed;

            window.ShowWindow(viewModel, Resource.Settings, true, false);
        }

        /// <summary>
        /// Opens the same settings dialog as ShowSettings, but with IsAboutProgramSelected set
        /// before the window is shown.
        /// </summary>
        public void OpenAboutProgram()
        {
            ModalWindow window = new ModalWindow();
            SettingsViewModel viewModel = new SettingsViewModel(this);
            viewModel._settingsModel.ClosedWindow += window.OnWindowClosed;
            viewModel._settingsModel.IsAboutProgramSelected = true;
            window.ShowWindow(viewModel, Resource.Settings, true, false);
        }

        /// <summary>
        /// Returns the suffix for the update description request: an empty string for PL and "_en"
        /// for any other stored language. If the LANGUAGE setting is missing, reading .Value
        /// throws, and Update's catch then shows the connection warning.
        /// </summary>
        private string GetLang()
        {

            var lang = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE).Value;
            if (lang != LANGUAGE_TYPES.PL.ToString())
            {
                return "_en";
            }

            return string.Empty;
        }
        /// <summary>
        /// Fetches the newest version text and a language-specific description, then shows both
        /// next to the current version with "&lt;br/&gt;" tags removed. If the user accepts, the
        /// download page is opened through Process.Start. Any failure along the way shows
        /// InternetConnectionError instead.
        /// </summary>
        public async Task Update()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;


                string version = await HttpController.HttpGet("http://www.updates.example/download.php?grupa=TelbetorPATAnaliza&version=true");

                string description = await HttpController.HttpGet(" http://www.updates.example/download.php?grupa=TelbetorPATAnaliza" + GetLang() + "&opis=true");


                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Update2, Resource.CurrentVersion + ": "
                                                                             + Assembly.GetEntryAssembly().GetName().Version.ToString()
                                                                             + "\n" + Resource.NewestVersion + ": " + version + "\n" + description.Replace("<br/>", String.Empty), MESSAGE_POPUP_TYPES.OK_CANCEL);
                // The wait cursor is reset before the dialog opens, but only on the success path.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                if (messagePopupWindow.ShowDialog())
                {
                    Process.Start("http://updates.example/download.php?grupa=TelbetorPATAnaliza");
                }
            }
            catch (Exception)
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.InternetConnectionError, MESSAGE_POPUP_TYPES.INFO);
                messagePopupWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Hosts the schedule view model in a modal window closed through its model's ClosedWindow
        /// event.
        /// </summary>
        public void ShowSchedule()
        {
            ModalWindow window = new ModalWindow();
            ScheduleViewModel viewModel = new ScheduleViewModel(this);
            viewModel._scheduleModel.ClosedWindow += window.OnWindowClosed;

            window.ShowWindow(viewModel, Resource.Schedule, true, false);
        }

        /// <summary>
        /// Requires a loaded tree, like the other export and print entry points.
        /// </summary>
        public void OpenExportXLSWindow()
        {
            if (TreeViewModels.Any())
            {
                ModalWindow window = new ModalWindow();
                ExportViewModel viewModel = new ExportViewModel(this, new ExportModel());

                viewModel._exportModel.ClosedWindow += window.OnWindowClosed;

                window.ShowWindow(viewModel, Resource.Export, true, false);
            }
            else
            {
                MessagePopupWindow window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// If at most one person has type ADMIN or SUPERADMIN, the dialog is skipped and the first
        /// stored person of any type is logged in with their stored login and password hash;
        /// InitConfig's result is ignored. Otherwise the login dialog runs, and the process exits
        /// with code 0 unless the model reports CloseCorrect.
        /// </summary>
        public bool ShowLoginPanel()
        {
            DatabaseConnection.EstablishConnection();
            if (DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().Where(x => (x.Type == (int)USER_TYPE.ADMIN || x.Type == (int)USER_TYPE.SUPERADMIN)).Count() <= 1)
            {
                var person = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons().FirstOrDefault();
                InitConfig(person.Login, person.Password);
                return true;
            }

            ModalWindow window = new ModalWindow();

            LoginPanelViewModel viewModel = new LoginPanelViewModel(this);

            viewModel._loginPanelModel.ClosedWindow += window.OnWindowClosed;

            window.ShowWindow(viewModel, Resource.Login, true, true);

            if (!viewModel._loginPanelModel.CloseCorrect)
            {
                Environment.Exit(0);
            }

            return true;
        }

        /// <summary>
        /// Exports the current client to a .client file chosen by the user and reports success or
        /// failure. It needs a loaded tree.
        /// </summary>
        public void ExportClient()
        {
            if (TreeViewModels.Any())
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "Client " + "|*.client";

                var result = dlg.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    ExportDataFromDatabaseToClient databaseToClient = new ExportDataFromDatabaseToClient();
                    if (databaseToClient.ExportClient(dlg.FileName))
                    {
                        var message = new MessagePopupWindow(Resource.Export, Resource.ExportSuccess, MESSAGE_POPUP_TYPES.INFO);
                        message.ShowDialog();
                    }
                    else
                    {
                        var message = new MessagePopupWindow(Resource.Export, Resource.ExportFail, MESSAGE_POPUP_TYPES.INFO);
                        message.ShowDialog();
                    }
                }
            }
            else
            {
                var window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a zip holding the current client database under "PatAnalyzeClients/&lt;id&gt;"
        /// plus Configuration.db. ImportClient's .cpadb branch looks for entries under that same
        /// folder name. The file is named after the selected tree's ShortName and a sortable
        /// timestamp in which ':' and '.' become '_', so a time such as 10:15:30 appears as
        /// 10_15_30.
        /// </summary>
        public void ExportData()
        {
            if (TreeViewModels.Any())
            {
                FolderBrowserDialog fbd = new FolderBrowserDialog();
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    Dictionary<string, string> dataBases = new Dictionary<string, string>();
                    dataBases.Add(Constants.PathToPatAnalyzeClients + "\\" + Constants.ClientIdName, "PatAnalyzeClients/" + Constants.ClientIdName);
                    dataBases.Add(Constants.PathToPatAnalyze + "\\Configuration.db", "Configuration.db");

                    string pathFile = fbd.SelectedPath + "\\" + _treeSelected.ShortName + "_" + DateTime.Now.ToString("s").Replace(':', '_').Replace('.', '_') + ".zip";

                    if (ZipFileController.CreateFileFromFiles(dataBases, pathFile))
                    {
                        // Cutting the last three characters removes "zip" but keeps the dot, so
                        // "Shop_x.zip" is renamed to "Shop_x.cpadb".
                        File.Move(pathFile, pathFile.Substring(0, pathFile.Length - 3) + "cpadb");
                        new MessagePopupWindow(Resource.Export, Resource.ExportSuccess, MESSAGE_POPUP_TYPES.INFO).ShowDialog();
                    }
                    else
                    {
                        new MessagePopupWindow(Resource.Export, Resource.ExportFail, MESSAGE_POPUP_TYPES.INFO).ShowDialog();
                    }
                }
            }
            else
            {
                var window = new MessagePopupWindow(Resource.Warning, Resource.PleaseSelectClient, MESSAGE_POPUP_TYPES.INFO);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// The merge model is built around the currently selected tree element. When the merge
        /// completes, its event is handled by MergeDeviceModel_MergeDeviceChangedEvent.
        /// </summary>
        public void ShowMergeDevice()
        {
            ModalWindow window = new ModalWindow();

            AddEditTreeElementViewModel viewModel = new AddEditTreeElementViewModel(new MergeDeviceModel(_treeSelected), this);

            viewModel.GenerateButtonsForWindow();

            MergeDeviceModel modelMergeDevice = viewModel.model as MergeDeviceModel;
            modelMergeDevice.ClosedWindow += window.OnWindowClosed;
            modelMergeDevice.MergeDeviceChangedEvent += MergeDeviceModel_MergeDeviceChangedEvent;
            window.ShowWindow(viewModel, Resource.Merge, true, false);
        }

        /// <summary>
        /// Works like ShowMergeDevice, but for moving the selected element to another location. The
        /// move model's completion event is handled by MoveDeviceModel_MoveDeviceChangedEvent.
        /// </summary>
        public void ShowMoveDevice()
        {
            ModalWindow window = new ModalWindow();

            AddEditTreeElementViewModel viewModel = new AddEditTreeElementViewModel(new MoveDeviceToOtherLocalizationModel(_treeSelected), this);

            viewModel.GenerateButtonsForWindow();

            MoveDeviceToOtherLocalizationModel moveDeviceModel = viewModel.model as MoveDeviceToOtherLocalizationModel;
            moveDeviceModel.ClosedWindow += window.OnWindowClosed;
            moveDeviceModel.MoveDeviceChangedEvent += MoveDeviceModel_MoveDeviceChangedEvent;
            window.ShowWindow(viewModel, Resource.Move, true, false);
        }

        /// <summary>
        /// The search model reports a chosen item through SearchedForItem, which OnSearchedForItem
        /// handles.
        /// </summary>
        public void OpenSearchDialog()
        {
            ModalWindow window = new ModalWindow();

            SearchDialogViewModel viewModel = new SearchDialogViewModel();
            viewModel._searchDialogModel.SearchedForItem += OnSearchedForItem;

            viewModel._searchDialogModel.ClosedWindow += window.OnWindowClosed;

            window.ShowWindow(viewModel, Resource.Search, true, false);
        }

        /// <summary>
        /// Switches to the client file holding the found item, saves it as LAST_CLIENT_ID if that
        /// setting exists, rebuilds the tree and focuses the device by its short name. A null item
        /// does nothing. The wait cursor set here is not reset in this method.
        /// </summary>
        private void OnSearchedForItem(object sender, SearchedItemEventArgs e)
        {
            if (e.SearchedItem != null)
            {
                Constants.ClientIdName = e.SearchedItem.ClientfileName;
                Setting lastId = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(
                    SETTING_TYPES.LAST_CLIENT_ID);

                if (lastId != null)
                {
                    lastId.Value = Constants.ClientIdName;
                    DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(lastId);
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                InitTreeViewModel();
                TreeViewModels.LastOrDefault()._treeModel.FocusOnProperDevice(e.SearchedItem.DeviceShortName);
            }
        }

        /// <summary>
        /// Recursive depth-first attach. Every node whose Id equals tree.Element.ParentId receives
        /// tree as a child; a matching node without children first gets a new collection, the
        /// ObjectFull icon and IsExpanded. Non-matching nodes that have children are searched
        /// further, while matching nodes are not. If several nodes match, the same object is added
        /// to each, and its Parent ends up as the last match.
        /// </summary>
        private void AddElementToTree(ObservableCollection<TreeExtended> element, TreeExtended tree)
        {
            foreach (TreeExtended tr in element)
            {
                if (tr.Element.Id == tree.Element.ParentId)
                {
                    if (tr.Children == null)
                    {
                        tr.Children = new ObservableCollection<TreeExtended>();
                        tr.GeometryIcon = StyleResourceDictionary._styles["ObjectFull"] as Geometry;
                        tr.IsExpanded = true;
                    }

                    tree.Parent = tr;
                    tr.Children.Add(tree);
                }
                else if (tr.Children != null)
                {
                    AddElementToTree(tr.Children, tree);
                }
            }
        }

        /// <summary>
        /// Lets the user pick a folder and zips the whole PatAnalyze data folder there as a
        /// timestamped .cpadb file. Returns false when the dialog is cancelled, otherwise the zip
        /// result.
        /// </summary>
        public bool CreateBackupDB()
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The start's AutomaticBackup backs up into the folder chosen here.
                new SettingController().SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SAVE_DIRECTORY.ToString(), Value = dlg.SelectedPath });
                // The connection is closed while the folder is zipped and reopened afterwards, so
                // the database is not held open during the copy.
                DatabaseConnection.DisposeConnection();

                bool createZip = ZipFileController.CreateFile(Constants.PathToPatAnalyze,
                    dlg.SelectedPath + "\\BackUpTelbetorPatAnalyze_" + DateTime.Now.ToString("s").Replace(':', '_').Replace('.', '_') + ".cpadb");

                DatabaseConnection.EstablishConnection();
                var window = new MessagePopupWindow(Resource.Backup, Resource.BackupCreated, MESSAGE_POPUP_TYPES.INFO);

                if (!createZip)
                {
                    window = new MessagePopupWindow(Resource.Backup, Resource.Cancel, MESSAGE_POPUP_TYPES.INFO);
                }

                window.ShowDialog();

                return createZip;
            }

            return false;
        }

        /// <summary>
        /// After confirmation and a .cpadb choice, extracts into "&lt;data folder&gt;_restore"
        /// (clearing any old one) and, only if that works, replaces the data folder with it. It
        /// then reconnects, reports the outcome and restarts the application. Once a file is
        /// chosen, the restart happens whether or not the extraction succeeded. Exceptions are
        /// logged.
        /// </summary>
        public void RestoreDB()
        {
            try
            {
                MessagePopupWindow window = new MessagePopupWindow(Resource.Restore, Resource.RestoreMessage, MESSAGE_POPUP_TYPES.QUESTION);

                if (window.ShowDialog())
                {
                    System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                    dlg.Filter = "DB " + "|*.cpadb";
                    var result = dlg.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        DatabaseConnection.DisposeConnection();

                        string restoreTempPath = Constants.PathToPatAnalyze + "_restore";
                        if (Directory.Exists(restoreTempPath))
                        {
                            Directory.Delete(restoreTempPath, true);
                        }

                        var createZip = ZipFileController.UnZipFile(dlg.FileName, restoreTempPath);

                        if (createZip)
                        {
                            if (Directory.Exists(Constants.PathToPatAnalyze))
                            {
                                Directory.Delete(Constants.PathToPatAnalyze, true);
                            }

                            Directory.Move(restoreTempPath, Constants.PathToPatAnalyze);
                        }

                        DatabaseConnection.EstablishConnection();

                        window = new MessagePopupWindow(Resource.Restore, Resource.BackupRestored, MESSAGE_POPUP_TYPES.INFO);
                        if (!createZip)
                        {
                            window = new MessagePopupWindow(Resource.Restore, Resource.Cancel, MESSAGE_POPUP_TYPES.INFO);
                        }

                        window.ShowDialog();
                        Process.Start(System.Windows.Application.ResourceAssembly.Location);
                        System.Windows.Application.Current.Shutdown();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        public void Registration()
        {
            global::Registration.ShowRegistrationForm();
        }

        public void Exit()
        {
            Environment.Exit(0);
        }

        /// <summary>
        /// Runs the registration check on a thread-pool task that is not awaited, so exceptions in
        /// it do not reach this method. The task applies the stored language to Registration,
        /// stores the check result as REGISTRATION_STATUS, records RegistrationFor and raises
        /// SoftwareVersionChanged.
        /// </summary>
        public void CheckRegistration()
        {
            Task thread = Task.Factory.StartNew(() =>
            {
                Setting setLang =
                    DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers
                        .GetSettingByType(SETTING_TYPES.LANGUAGE);
                // Registration is initialised with the language letters for the stored LANGUAGE
                // setting. If that setting is missing, reading .Value fails inside the task.
                global::Registration.Initialise(0x80000, false,
                    LanguageDetector.GetLangLetters(EnumTools.TryParseEnum<LANGUAGE_TYPES>(setLang.Value)));
                global::Registration.CheckRegisterData("");

                RegistrationFor = global::Registration.GetFullInfo();

                var registrationValue = global::Registration.CheckRegistration();

                SettingController settingController = new SettingController();

                Setting setting = new Setting
                {
                    Key = SETTING_TYPES.REGISTRATION_STATUS.ToString(),
                    Value = registrationValue.ToString()
                };

                settingController.SaveUpdateSetting(setting);

                OnSoftwareVersionChanged();
            });
        }

        /// <summary>
        /// Only OK and REFRESH_TREEVIEW rebuild or refresh the tree, showing a wait cursor
        /// meanwhile; every other close type is ignored.
        /// </summary>
        public void OnTypeOfWindowClosed(object sender, WindowCloseEventArgs eventArgs)
        {
            switch (eventArgs.Type)
            {
                case WINDOW_CLOSE_TYPES.OK:
                case WINDOW_CLOSE_TYPES.REFRESH_TREEVIEW:
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    InitTreeViewModel();
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    break;
                case WINDOW_CLOSE_TYPES.SHOW_ADD_DEVICE:
                    break;
                case WINDOW_CLOSE_TYPES.ADD_DEVICE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forces a full collection and waits for pending finalizers. It is called around print
        /// dialogs and imports.
        /// </summary>
        private void GarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #region Observer

        /// <summary>
        /// Creates each subject, registers this model with it and copies its current value, so the
        /// cached fields are valid before the first notification arrives.
        /// </summary>
        public void InitObserver()
        {
            _currentTreeSelected = new CurrentTreeSelected();
            _currentTreeSelected.Add(this);
            _treeSelected = _currentTreeSelected.GetTreeSelected;
            _currentClientChanged = new CurrentClientChanged();
            _currentClientChanged.Add(this);
            _clientChanged = _currentClientChanged.GetClientChanged;
            _currentTestSelected = new CurrentTestSelected();
            _currentTestSelected.Add(this);
            _testSelected = _currentTestSelected.GetTestSelected;
        }

        /// <summary>
        /// Re-reads only the value named by flag. A client change also reloads the tree through
        /// InitTreeViewModel, which refreshes the existing TreeViewModel if there is one.
        /// </summary>
        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                case OBSERVER.OBSERVER_UPDATE_TREE_SELECTED:
                    _treeSelected = _currentTreeSelected.GetTreeSelected;
                    break;
                case OBSERVER.OBSERVER_UPDATE_CLIENT_CHANGED:
                    _clientChanged = _currentClientChanged.GetClientChanged;
                    InitTreeViewModel();
                    break;
                case OBSERVER.OBSERVER_UPDATE_TEST_SELECTED:
                    _testSelected = _currentTestSelected.GetTestSelected;
                    break;
                default:
                    break;
            }
        }

        #endregion Observer

        /// <summary>
        /// The surviving element is looked up by Id before DeleteTreeFromMergeDevice runs. It is
        /// then expanded and selected, which moves the selection off the merged element.
        /// </summary>
        private void MergeDeviceModel_MergeDeviceChangedEvent(object sender, TreeElementArgs e)
        {
            TreeModel treemodel = TreeViewModels.LastOrDefault()._treeModel;
            TreeExtended newParent = treemodel.FindElementInTreeById(treemodel.TreeElementsExtended, e.Element.Id);

            treemodel.DeleteTreeFromMergeDevice();

            TreeExtended treeExtended = newParent;
            treeExtended.IsExpanded = true;
            treemodel.SelectedItem = treeExtended;
        }

        /// <summary>
        /// Builds a node for the moved device whose Parent is the current SelectedItem, read before
        /// the selection changes. The node is attached under the node whose Id equals the element's
        /// ParentId, and the view is re-shown. The old entry is then removed and the new node
        /// selected; this order keeps the new node in the tree before deletion.
        /// </summary>
        private void MoveDeviceModel_MoveDeviceChangedEvent(object sender, TreeElementArgs e)
        {
            TreeModel treemodel = TreeViewModels.LastOrDefault()._treeModel;

            TreeExtended treeExtended = new TreeExtended
            {
                Element = e.Element,
                ViewedName = e.Element.Name,
                IsExpanded = true,
                IsSelected = true,
                Parent = treemodel.SelectedItem,
                RefreshTreeFlag = true,
                GeometryIcon = TreeDatabaseManager.SelectTreeIcon(TREE_TYPES.DEVICE)
            };
            AddElementToTree(treemodel.TreeElementsExtended, treeExtended);
            treemodel.ShowTreeView(treemodel.CheckTreeView(treemodel.lastSelectedTreeView.Value));
            treemodel.DeleteTreeFromObservableCollection();
            treemodel.SelectedItem = treeExtended;
        }
    }
}
