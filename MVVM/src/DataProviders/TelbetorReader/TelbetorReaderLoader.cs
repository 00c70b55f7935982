/*
 * Opens the Reader5 dialogs that exchange data with meters. SendData exports the current client to
 * a temporary .client file and shows a sender form for it. LoadData shows a read-from-meter form
 * and, when that form closes, records the retrieved files and whether any came back in static
 * state. PAT PINs are kept per serial number in the settings store through GetPatPin and
 * SetPatPin, which the read form calls. Both dialogs are modal and owned through a handle taken
 * from a new WPF Window.
 */
using DataTypes;
using DataTypes.Enums;
using Helpers;
using Helpers.ExtensionMethod;
using Reader5;
using Reader5.OdczytZMiernika;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Windows.Controls;
using System.IO;
using System.Text.RegularExpressions;

namespace MVVM.DataProviders.TelbetorReader

{
    public class TelbetorReaderLoader
    {
        #region Parameteres
        /// <summary>
        /// Set only when a read-from-meter form closes: true when it retrieved at least one file,
        /// false when it retrieved none.
        /// </summary>
        public static bool IsNewDataLoaded { get; set; }

        /// <summary>
        /// Gets or Sets the RetrivedFiles
        /// </summary>
        public static List<string> RetrivedFiles;

        #endregion

        /// <summary>
        /// Meter output goes to the user's temp folder, the same folder SendData writes the client
        /// file to.
        /// </summary>
        private static string GetDefaultMeterOutputDirectory()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Builds a new Krypton manager for each dialog, with the Office 2010 black palette and
        /// localized captions for the standard buttons and Today.
        /// </summary>
        private static ComponentFactory.Krypton.Toolkit.KryptonManager PrepareKryptonManager()
        {
            ComponentFactory.Krypton.Toolkit.KryptonManager km = new ComponentFactory.Krypton.Toolkit.KryptonManager
            {
                GlobalPaletteMode = ComponentFactory.Krypton.Toolkit.PaletteModeManager.Office2010Black,
                GlobalStrings =
                {
                    Abort = LangDictionary.Properties.Resource.Interrupt,
                    OK = LangDictionary.Properties.Resource.Ok,
                    Cancel = LangDictionary.Properties.Resource.Cancel,
                    Retry = LangDictionary.Properties.Resource.Retry,
                    Yes = LangDictionary.Properties.Resource.Yes,
                    No = LangDictionary.Properties.Resource.Not,
                    Today = LangDictionary.Properties.Resource.Today
                }
            };
            return km;
        }

        /// <summary>
        /// Returns the first of the two names made only of ASCII letters and digits, else
        /// "default". For example, ("Acme Ltd", "Acme") gives "Acme" because the space fails the
        /// pattern, and ("", "") gives "default" because + needs at least one character.
        /// </summary>
        public static string ValidateFileName(string fileShortName, string fileName)
        {
            Regex regexItem = new Regex("^[a-zA-Z0-9]+$", RegexOptions.CultureInvariant);
            if (regexItem.IsMatch(fileShortName))
            {
                return fileShortName;
            }
            else if (regexItem.IsMatch(fileName))
            {
                return fileName;
            }
            return "default";
        }
        public static void SendData()
        {
            // A WPF window is created only to get a handle, which is attached to a NativeWindow so
            // the WinForms dialog has an owner.
            WindowInteropHelper wHelper = new WindowInteropHelper(new Window());
            NativeWindow window = new NativeWindow();

            Dictionary<string, string> fileName = new Dictionary<string, string>();
            ExportDataFromDatabaseToClient exportDataFromDatabaseToClient = new ExportDataFromDatabaseToClient();

            // The export first writes to a fixed name, taken from Constants.ClientIdName up to its
            // first dot. The file is renamed once the client's names are known.
            string tempPath = String.Format("{0}\\{1}", Path.GetTempPath(), Constants.ClientIdName.Split('.').First() + ".client");
            exportDataFromDatabaseToClient.ExportClient(tempPath);

            string shortName = exportDataFromDatabaseToClient.GetShortName().Split('.').First().RemoveSpecialCharacters();
            // The name is the validated client name joined by an underscore to the cleaned current
            // date and time, so sends made at different times get different names.
            string validClientName = string.Format("{0}_{1}", ValidateFileName(shortName, exportDataFromDatabaseToClient.GetName()), DateTime.Now.ToString().RemoveSpecialCharactersInDate());

            string tmpPathForChange = String.Format("{0}\\{1}", Path.GetTempPath(), validClientName + ".client");
            // File.Move throws if a file with the target name already exists in the temp folder.
            File.Move(tempPath, tmpPathForChange);
            // Maps the full file path to the name shown for it. This is the only file handed to
            // the sender form.
            fileName.Add(tmpPathForChange, validClientName);

            // Sending uses the MODEL_AND_GROUP_LIST detection type with the PAT group and this
            // model list. LoadData uses MODEL_LIST with the MPI group and a different model list.
            Reader5.ReaderSettings settings = new Reader5.ReaderSettings
            {
                SearchType = Reader5.ReaderSettings.DetectionType.MODEL_AND_GROUP_LIST,
                SearchGroup = new List<Reader5.ReaderSettings.MeterGroup>
                {
                    Reader5.ReaderSettings.MeterGroup.PAT
                },
                DefaultOutputDirectory = GetDefaultMeterOutputDirectory(),
                SearchList = new List<Reader5.ReaderSettings.MeterModel>
                {
                    Reader5.ReaderSettings.MeterModel.G_EWA,
                    Reader5.ReaderSettings.MeterModel.G_GBG,
                    Reader5.ReaderSettings.MeterModel.G_REA_1,
                    Reader5.ReaderSettings.MeterModel.C_EWA,
                    Reader5.ReaderSettings.MeterModel.C_GBC,
                    Reader5.ReaderSettings.MeterModel.C_REA,
                    Reader5.ReaderSettings.MeterModel.A_EWA_3,
                    Reader5.ReaderSettings.MeterModel.A_GBA,
                    Reader5.ReaderSettings.MeterModel.A_REA_3,
                    Reader5.ReaderSettings.MeterModel.B_EWA_3,
                    Reader5.ReaderSettings.MeterModel.B_GBA_3,
                    Reader5.ReaderSettings.MeterModel.B_REA_3,
                    Reader5.ReaderSettings.MeterModel.M_MIC_mk3,
                    Reader5.ReaderSettings.MeterModel.M_MIC_Basic,
                    Reader5.ReaderSettings.MeterModel.M_MIC_Pro,
                    Reader5.ReaderSettings.MeterModel.M_PAT_2,
                    Reader5.ReaderSettings.MeterModel.M_PAT_1,
                }
            };

            TelbetorReaderLang lang = new TelbetorReaderLang();
            var application = lang.GetLang();
            // Both PIN delegates are null here, unlike the read form in LoadData.
            Reader5.SendStructure.SenderForm form = new Reader5.SendStructure.SenderForm(PrepareKryptonManager(), application, fileName, settings)
            {
                SetPinDelegate = null,
                GetPinDelegate = null,
                StartPosition = FormStartPosition.CenterScreen
            };
            window.AssignHandle(wHelper.Handle);
            form.FormClosing += new FormClosingEventHandler(ReaderWindow_FormClosing);
            // ShowDialog blocks until the form closes. The closing handler ignores SenderForm, so
            // sending leaves IsNewDataLoaded and RetrivedFiles as they were.
            form.ShowDialog(window);
        }

        public static void LoadData()
        {
            WindowInteropHelper wHelper = new WindowInteropHelper(new Window());
            NativeWindow window = new NativeWindow();
            // Cleared before the dialog so that a list from an earlier read is not taken for this
            // one.
            RetrivedFiles = null;
            Reader5.ReaderSettings settings = new Reader5.ReaderSettings
            {
                SearchType = Reader5.ReaderSettings.DetectionType.MODEL_LIST,
                SearchGroup = new List<Reader5.ReaderSettings.MeterGroup>
                {
                    Reader5.ReaderSettings.MeterGroup.MPI
                },
                SearchList = new List<Reader5.ReaderSettings.MeterModel>
                {
                    Reader5.ReaderSettings.MeterModel.G_EWA,
                    Reader5.ReaderSettings.MeterModel.G_GBG,
                    Reader5.ReaderSettings.MeterModel.G_REA_1,
                    Reader5.ReaderSettings.MeterModel.C_EWA,
                    Reader5.ReaderSettings.MeterModel.C_GBC,
                    Reader5.ReaderSettings.MeterModel.C_REA,
                    Reader5.ReaderSettings.MeterModel.A_EWA_3,
                    Reader5.ReaderSettings.MeterModel.A_GBA,
                    Reader5.ReaderSettings.MeterModel.A_REA_3,
                    Reader5.ReaderSettings.MeterModel.B_EWA_3,
                    Reader5.ReaderSettings.MeterModel.B_GBA_3,
                    Reader5.ReaderSettings.MeterModel.B_REA_3,
                    Reader5.ReaderSettings.MeterModel.M_INS,
                    Reader5.ReaderSettings.MeterModel.M_PAT,
                    Reader5.ReaderSettings.MeterModel.M_TST_1,
                    Reader5.ReaderSettings.MeterModel.S_CAE,
                    Reader5.ReaderSettings.MeterModel.S_CAT_WIN,
                    Reader5.ReaderSettings.MeterModel.S_RCD_055,
                    Reader5.ReaderSettings.MeterModel.S_RCD_200,
                },
                DefaultOutputDirectory = GetDefaultMeterOutputDirectory()
            };

            TelbetorReaderLang lang = new TelbetorReaderLang();
            var application = lang.GetLang();
            // The form receives GetPatPin as a callback and SetPatPin as a setter, so a PIN
            // entered for a meter is stored under that meter's serial number. TopMost keeps the
            // form above non-topmost windows.
            Reader5.OdczytZMiernika.frmReadFromMeter fReadFileForm =
            new Reader5.OdczytZMiernika.frmReadFromMeter(PrepareKryptonManager(), application, new Reader5.ReaderForm.CallbackDelegate(GetPatPin), null, settings)
            {
                SetPinDelegate = new Reader5.ReaderForm.SetterDelegate(SetPatPin),
                StartPosition = FormStartPosition.CenterScreen,
                TopMost = true
            };
            window.AssignHandle(wHelper.Handle);
            fReadFileForm.FormClosing += new FormClosingEventHandler(ReaderWindow_FormClosing);
            fReadFileForm.ShowDialog(window);
        }

        public static string GetPatPin(string sn)
        {
            // Keys are the enum name followed directly by the serial number, so serial "123" is
            // looked up as "PATPin123". If keys repeat, the first match wins; if none match, null
            // is returned.
            var setting = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings()
                .Where(s => s.Key == SETTING_TYPES.PATPin.ToString() + sn).FirstOrDefault();
            if (setting != null)
            {
                return setting.Value;
            }
            return null;
        }

        public static void SetPatPin(string sn, string pin)
        {

            // Updates the matching setting in place or adds a new one, so repeated calls for one
            // serial number do not add keys.
            var setting = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings()
                .Where(s => s.Key == SETTING_TYPES.PATPin.ToString() + sn).FirstOrDefault();

            if (setting != null)
            {
                setting.Value = pin;
                Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(setting);
            }
            else
            {
                Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(new Domain.Settings.Setting()
                {
                    Key = SETTING_TYPES.PATPin.ToString() + sn,
                    Value = pin
                });
            }
        }
        private static void ReaderWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {

            if (sender != null && sender is frmReadFromMeter)
            {
                RetrivedFiles = (sender as frmReadFromMeter).RetrievedFiles;

                // An empty list still replaces null in RetrivedFiles, so IsNewDataLoaded, not a
                // null check, tells whether the read produced files.
                if (!RetrivedFiles.Any())
                {
                    IsNewDataLoaded = false;
                    return;
                }
                IsNewDataLoaded = true;
            }
        }
    }
}
