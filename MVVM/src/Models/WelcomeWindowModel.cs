using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;

namespace MVVM.Models
{
    /// <summary>
    /// The welcome window of the start; its tick box decides whether it comes again
    /// (SHOULD_USE_WELCOME_WINDOW).
    /// </summary>
    public class WelcomeWindowModel : ObservableObject
    {
        private bool _showAtStart = true;

        public bool ShowAtStart
        {
            get => _showAtStart;
            set => SetProperty(ref _showAtStart, value);
        }

        public void Close()
        {
            new SettingController().SaveUpdateSetting(new Setting { Key = SETTING_TYPES.SHOULD_USE_WELCOME_WINDOW.ToString(), Value = ShowAtStart.ToString() });
            OnClosedWindow();
        }
    }
}
