/*
 * Backs a message popup that shows a header and content and returns a yes or no answer in Result.
 * Ok sets Result to true, starts a notification mail when SendNotification is set, and closes the
 * window. Cancel sets Result to false and closes the window.
 */
using Helpers;
using MVVM.SMTP;
using System;
using System.Threading.Tasks;
using DataTypes.Enums;

namespace MVVM.Models
{
    public class MessagePopupWindowModel : ObservableObject
    {
        string _header;
        string _content;
        bool _result, _sendNotification;
        VISIBILITY_TYPES _notificationsVisibility;

        #region Properties

        public string Header
        {
            get { return _header; }
            set { SetProperty(ref _header, value); }
        }

        public string Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value);
                OnPropertyChanged(nameof(Content));
            }
        }

        public bool Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }

        public bool SendNotification
        {
            get { return _sendNotification; }
            set { SetProperty(ref _sendNotification, value); }
        }

        public VISIBILITY_TYPES NotificationsVisibility
        {
            get { return _notificationsVisibility; }
            set { SetProperty(ref _notificationsVisibility, value); }
        }
        #endregion
        public MessagePopupWindowModel()
        {

        }


        /// <summary>
        /// The mail is sent on a thread-pool task that is not awaited. Ok therefore returns and the
        /// window closes without waiting for the mail, and a failure inside sendMail does not reach
        /// this method.
        /// </summary>
        private void SendNotifications()
        {
            if (SendNotification)
            {
                SendNotification sendNotification = new SendNotification();
                Task.Run(async () => { await sendNotification.sendMail(); });
            }
        }

        #region Commands

        public void Ok()
        {
            // Result is set before the window closes, so a caller that reads it after the close
            // gets the answer.
            Result = true;
            SendNotifications();
            OnClosedWindow();
        }

        public void Cancel()
        {
            Result = false;
            OnClosedWindow();
        }

        #endregion
    }
}
