using Database;
using Database.Controllers;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static DataTypes.Constants;
using static DataTypes.Enums.MESSAGE_POPUP_TYPES;
using static DataTypes.Enums.SETTING_TYPES;
using DataTypes.Enums;

namespace MVVM.SMTP
{
    /// <summary>
    /// Emails each inspector about tests on meters whose test date falls the configured number of
    /// days ahead.
    /// </summary>
    public class SendNotification
    {
        private Helpers.SMTP smtp;
        public SendNotification()
        {
            this.Init();
        }

        /// <summary>
        /// Initial set client email settings for the 'smtp' object
        /// </summary>
        private void Init()
        {
            // The client is built only when the address, port, server and password are all
            // non-empty; otherwise smtp stays null.
            List<Setting> settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();
            var mailAddress = settings.Where(x => x.Key == LOGIN_EMAIL.ToString()).FirstOrDefault()?.Value ?? string.Empty;
            // A missing port defaults to "0", which is non-empty and so passes the check below;
            // Convert.ToInt32 throws on text that is not a number.
            var port = settings.Where(x => x.Key == PORT_SERVER.ToString()).FirstOrDefault()?.Value ?? "0";
            var Gmailsmtpserver = settings.Where(x => x.Key == SERVER_EMAIL.ToString()).FirstOrDefault()?.Value ?? string.Empty;
            var Password = settings.Where(x => x.Key == PASSWORD_EMAIL.ToString()).FirstOrDefault()?.Value ?? string.Empty;

            if (!(new string[] { mailAddress, port, Gmailsmtpserver, Password }.Contains(string.Empty)))
            {
                this.smtp = new Helpers.SMTP(Gmailsmtpserver, mailAddress, Convert.ToInt32(port), Password);
            }
        }

        /// <summary>
        /// Always ends in true or false, never an exception, because failures are logged. GetClient
        /// catches its own errors, so this returns true even when sending failed.
        /// </summary>
        public async Task<bool> sendMail()
        {
            try
            {
                await GetClient();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }
        }

        private async Task<bool> GetClient()
        {
            // ClientIdName is global and selects which client file DatabaseConnection opens, so
            // the open client is saved here and put back afterwards.
            string currentClientIdName = ClientIdName;
            try
            {
                // Each top-level file in the client folder with the set extension is handled once;
                // ClientIdName is set before the connection opens, so the connection targets that
                // client.
                List<string> clientFiles = Directory.GetFiles(PathToPatAnalyzeClients, PatAnalyzeFileExtension, SearchOption.TopDirectoryOnly).ToList<string>();

                for (int i = 0; i < clientFiles.Count; i++)
                {
                    ClientIdName = new FileInfo(clientFiles[i]).Name;
                    using (DatabaseConnection db = new DatabaseConnection())
                    {
                        ClientControllerManager dbController = db.DbClient.ClientControllerManager;
                        await GetTestByMeter(dbController);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }
            finally
            {
                // The open client is put back even if the walk throws.
                ClientIdName = currentClientIdName;
            }
        }


        private async Task<bool> GetTestByMeter(ClientControllerManager dbController)
        {
            try
            {
                // The setting is read once per client, not once per run. An empty or missing value
                // means no reminders are sent.
                var daysBefore = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings().Where(x => x.Key == DAYS_BEFORE_REMINDER.ToString()).FirstOrDefault();
                if (daysBefore != null && daysBefore.Value != string.Empty)
                {
                    // Compared on the date part, e.g. 7 on March 1 selects meters with TestDate
                    // March 8.
                    var reminderDay = DateTime.Now.AddDays(Convert.ToInt16(daysBefore.Value)).Date;

                    var meters = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetAllMeters().Where(x => x.TestDate.Date == reminderDay).ToArray();

                    List<Person> inspectors = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons();
                    var tests = dbController.TestControllers.GetTests().ToArray();
                    // The reminder flags of the e-mail settings say who is mailed: the test's
                    // inspector, and the client at the e-mail of its client element.
                    var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
                    bool sendToUser = settings.GetSettingByType(SEND_MAIL_ON_USER)?.Value == true.ToString();
                    var client = dbController.TreeControllers.GetTrees().FirstOrDefault(x => x.Type == (int)TREE_TYPES.CLIENT);
                    var clientEmail = settings.GetSettingByType(SEND_MAIL_ON_CLIENT)?.Value == true.ToString() && client != null
                        ? dbController.TreeDetailsControllers.GetTreeDetails().FirstOrDefault(x => x.TreeId == client.Id && x.Key == TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString())?.Value : null;

                    for (int i = 0; i < meters.Length; i++)
                    {
                        for (int j = 0; j < tests.Length; j++)
                        {
                            // Looked up before the meter check, so the lookup runs for every pair.
                            // Tests whose inspector is not found are not sent to an inspector.
                            var inspector = inspectors.Where(x => x.Id == tests[j].InspectorId).FirstOrDefault();
                            if (tests[j].MeterId == meters[i].Id)
                            {
                                var mailContent = string.Empty;
                                mailContent = dbController.TreeControllers.GetTreeById(tests[j].TreeId).Name + " " + tests[j].TestDate;
                                if (inspector != null && sendToUser)
                                {
                                    // A null smtp, from incomplete settings, throws here; that is
                                    // caught below, and the remaining meters for this client are
                                    // skipped.
                                    await smtp.SendMail(inspector.Email, mailContent, Resource.SendNotifications, DisplaySMTPExceptionMessage);
                                }
                                if (!string.IsNullOrEmpty(clientEmail))
                                {
                                    await smtp.SendMail(clientEmail, mailContent, Resource.SendNotifications, DisplaySMTPExceptionMessage);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }
        }

        private void DisplaySMTPExceptionMessage(string message)
        {
            MessagePopupWindow messagePopup = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, message, OK);
            DispatcherUtill.UiInvoke(() => messagePopup.ShowDialog());
        }
    }
}
