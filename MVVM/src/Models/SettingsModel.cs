/*
 * Backs a window that groups several child view models and saves them together. Ok saves the SMTP,
 * heading and logo parts in that order, requests the close and reports the outcome in a popup,
 * while Close only requests the close without saving. Every child view model is null after
 * construction and must be assigned before Ok can succeed.
 */
using Helpers;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;

namespace MVVM.Models
{
    public class SettingsModel : ObservableObject
    {
        private HeadingViewModel _headingView;
        private LogoViewModel _logoView;
        private AboutProgramViewModel _aboutProgramView;
        private SMTPViewModel _smtpView;
        private AdminCardViewModel _adminCardView;

        private bool _isAboutProgramSelected;

        public SettingsModel()
        {
           
        }

        public bool IsAboutProgramSelected
        {
            get { return _isAboutProgramSelected; }
            set { SetProperty(ref _isAboutProgramSelected, value, nameof(IsAboutProgramSelected)); }
        }        
       
        /// <summary>
        /// This setter assigns the field directly instead of going through SetProperty like the
        /// other views. Ok does not use this view.
        /// </summary>
        public AdminCardViewModel AdminCardView 
        { 
            get { return _adminCardView; } 
            set { _adminCardView = value; } 
        }
      
        public SMTPViewModel SMTPView
        {
            get { return _smtpView; }
            set { SetProperty(ref _smtpView, value, nameof(SMTPView)); }
        }
        public HeadingViewModel HeadingView
        {
            get { return _headingView; }
            set { SetProperty(ref _headingView, value, nameof(HeadingView)); }
        }

        public LogoViewModel LogoView
        {
            get { return _logoView; }
            set { SetProperty(ref _logoView, value, nameof(LogoView)); }
        }

        public AboutProgramViewModel AboutProgramView
        {
            get { return _aboutProgramView; }
            set { SetProperty(ref _aboutProgramView, value, nameof(AboutProgramView)); }
        }

        public void Close()
        {
           OnClosedWindow();          
        }

        public void Ok()
        {
            MessagePopupWindow messagePopupWindow = null;
            try
            {
                // A throw at any step skips the remaining saves and the close, so earlier steps
                // stay saved and the window stays open. An unassigned child view throws here too
                // and takes the same path.
                SMTPView._smptModel.Ok();
                HeadingView._headingModel.Save();
                LogoView._logoModel.SaveImage();
                OnClosedWindow();
                 messagePopupWindow = new MessagePopupWindow(LangDictionary.Properties.Resource.Update, LangDictionary.Properties.Resource.CorrectUpdate, DataTypes.Enums.MESSAGE_POPUP_TYPES.ONLY_ONE_OPTION);
            }

            catch (Exception e)
            {
                Logger.LogError(e, string.Empty, true);
                messagePopupWindow = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.FailUpdate, DataTypes.Enums.MESSAGE_POPUP_TYPES.ONLY_ONE_OPTION);
            }

            finally
            {
                // Both paths assign the popup before this runs, so it shows the success message
                // after a close, or the warning after a logged failure.
                messagePopupWindow.ShowDialog();
            }           
        }
    }
}
