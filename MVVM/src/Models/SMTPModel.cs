/*
 * Loads the SMTP server settings and two mail flags from the stored settings into bindable
 * properties, sends a test mail with the values being edited, and writes everything back when the
 * user confirms. The constructor fills ServerSetting in a fixed order (host, port, login,
 * password), and both SendTestingMail and Ok read it by position, so that order is the contract
 * between the three methods. Missing settings become empty strings or false rather than errors.
 * Failures while sending are logged, and SMTP errors reported through the callback are shown in a
 * popup.
 */
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.WindowService;
using System.Collections.ObjectModel;
using static System.Convert;
using System.Linq;

namespace MVVM.Models
{
    public class SMTPModel : ObservableObject
    {
        /// <summary>
        /// Each entry pairs a localized label with an editable value, and the list is bound by
        /// index elsewhere in this class: 0 is host, 1 is port, 2 is login and 3 is password.
        /// </summary>
        private ObservableCollection<KeyValuePair> _serverSetting;
        private bool _sendToUser;
        private bool _sendToClient;
        private string _daysBeforeReminder;

        public bool SendToUser
        {
            get { return _sendToUser; }
            set { SetProperty(ref _sendToUser, value); }
        }

        public bool SendToClient
        {
            get { return _sendToClient; }
            set { SetProperty(ref _sendToClient, value); }
        }

        public string DaysBeforeReminder
        {
            get { return _daysBeforeReminder; }
            set { SetProperty(ref _daysBeforeReminder, value); }
        }

        public ObservableCollection<KeyValuePair> ServerSetting
        {
            get { return _serverSetting; }
            set { SetProperty(ref _serverSetting, value); }
        }

        public SMTPModel()
        {
            ServerSetting = new ObservableCollection<KeyValuePair>();
            InitSetting();
        }

        private void InitSetting()
        {
            // The settings are read once here, so edits made elsewhere after construction are not
            // seen until a new model is created.
            var allSettings = Database.DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();

            // Each lookup falls back to an empty string when the key is absent, so the four rows
            // always exist and the index-based reads later cannot go out of range.
            ServerSetting.Add(new KeyValuePair
            {
                Key = Resource.ServerEmial,
                Value = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SERVER_EMAIL.ToString()) != null ? allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SERVER_EMAIL.ToString()).Value : string.Empty
            });

            ServerSetting.Add(new KeyValuePair
            {
                Key = Resource.PortServer,
                Value = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.PORT_SERVER.ToString()) != null ? allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.PORT_SERVER.ToString()).Value : string.Empty
            });


            ServerSetting.Add(new KeyValuePair
            {
                Key = Resource.LoginEmail,
                Value = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.LOGIN_EMAIL.ToString()) != null ? allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.LOGIN_EMAIL.ToString()).Value : string.Empty
            });

            ServerSetting.Add(new KeyValuePair
            {
                Key = Resource.PasswordEmail,
                Value = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.PASSWORD_EMAIL.ToString()) != null ? allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.PASSWORD_EMAIL.ToString()).Value : string.Empty
            });

            // Convert.ToBoolean accepts "True" or "False" in any case, and Ok stores
            // bool.ToString(), so a saved "True" reads back as true. A stored value such as "yes"
            // throws a FormatException, and nothing in InitSetting catches it.
            SendToUser = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SEND_MAIL_ON_USER.ToString()) != null ? ToBoolean(allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SEND_MAIL_ON_USER.ToString()).Value) : false;
            SendToClient = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SEND_MAIL_ON_CLIENT.ToString()) != null ? ToBoolean(allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.SEND_MAIL_ON_CLIENT.ToString()).Value) : false;
            // This is kept as text, so a non-numeric value passes through unchanged and is saved
            // back as typed.
            DaysBeforeReminder = allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.DAYS_BEFORE_REMINDER.ToString()) != null ? allSettings.FirstOrDefault(x => x.Key == SETTING_TYPES.DAYS_BEFORE_REMINDER.ToString()).Value : string.Empty;
        }

        public async void SendTestingMail()
        {
            try
            {
                // This only warns: the mail is still sent after the dialog closes. A null host
                // throws here and is caught and logged below.
                CheckIfHostBelongsToGoogleDomena(ServerSetting[0].Value);

                var smptHost = ServerSetting[0].Value;
                var smtpPort = ServerSetting[1].Value;
                var smtpLogin = ServerSetting[2].Value;
                var smtpPassword = ServerSetting[3].Value;
                // The test message is addressed to the login account itself, so a successful send
                // can be checked in that mailbox.
                var smtpTestMail = ServerSetting[2].Value;

                int port;
                // The return value is ignored, so an empty or non-numeric port becomes 0 rather
                // than stopping the send.
                int.TryParse(smtpPort, out port);
                var sender = new Helpers.SMTP(smptHost, smtpLogin, port, smtpPassword);
                // Errors reported by the sender come back through this callback as a message and
                // are shown as a warning. Exceptions thrown before or during the await land in the
                // catch below.
                await sender.SendMail(smtpTestMail, "Test", "Test", (x) => { DisplaySMTPExceptionMessage(x); });
            }
            catch (System.Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        private void DisplaySMTPExceptionMessage(string message)
        {
            MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, message, MESSAGE_POPUP_TYPES.OK);
            messagePopupWindow.ShowDialog();
        }

        private void CheckIfHostBelongsToGoogleDomena(string host)
        {
            if (host.Contains("gmail"))
            {
                MessagePopupWindow messagePopupWindow = new MessagePopupWindow(Resource.Warning, Resource.WarningGoogleMail, MESSAGE_POPUP_TYPES.OK);
                messagePopupWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Keys are the same SETTING_TYPES names that InitSetting reads, and the booleans are
        /// stored as "True"/"False" so they parse again on the next load.
        /// </summary>
        public void Ok()
        {
            SettingController sc = new SettingController();
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SERVER_EMAIL.ToString(), Value = ServerSetting[0].Value });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.PORT_SERVER.ToString(), Value = ServerSetting[1].Value });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.LOGIN_EMAIL.ToString(), Value = ServerSetting[2].Value });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.PASSWORD_EMAIL.ToString(), Value = ServerSetting[3].Value });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SEND_MAIL_ON_CLIENT.ToString(), Value = SendToClient.ToString() });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SEND_MAIL_ON_USER.ToString(), Value = SendToUser.ToString() });
            sc.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.DAYS_BEFORE_REMINDER.ToString(), Value = DaysBeforeReminder });
        }
    }
}
