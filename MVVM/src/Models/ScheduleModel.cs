/*
 * Builds the schedule for the client named by Constants.ClientIdName and keeps its two settings.
 * The constructor reads the days and the warning switch from the settings database, then calls
 * Refresh. Refresh opens the client database and keeps each NextTestDate detail that belongs to a
 * device and parses as a date on or before today plus Days. It then replaces Devices with those
 * items sorted by date. Save writes both settings back and closes the window through
 * OnClosedWindow.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Models
{
    /// <summary>
    /// The schedule: the current client's devices whose next test (their NextTestDate detail) falls
    /// due within END_SERTIFICATE_IN days, overdue ones included, soonest first. IS_CLIENT_WARNINGS
    /// is the switch for warning about them, kept beside the days.
    /// </summary>
    public class ScheduleModel : ObservableObject
    {
        private ObservableCollection<ScheduleItem> _devices;
        private string _days;
        private bool _isClientWarnings;

        public ScheduleModel()
        {
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers;
            Days = settings.GetSettingByType(SETTING_TYPES.END_SERTIFICATE_IN)?.Value ?? "0";
            IsClientWarnings = Convert.ToBoolean(settings.GetSettingByType(SETTING_TYPES.IS_CLIENT_WARNINGS)?.Value ?? "False");
            Refresh();
        }

        public ObservableCollection<ScheduleItem> Devices { get => _devices; set => SetProperty(ref _devices, value); }
        public string Days { get => _days; set => SetProperty(ref _days, value); }
        public bool IsClientWarnings { get => _isClientWarnings; set => SetProperty(ref _isClientWarnings, value); }

        public void Refresh()
        {
            var devices = new List<ScheduleItem>();
            try
            {
                // A Days value that is not a whole number counts as 0, so only devices due today
                // or overdue are listed. With "30", dates up to 30 days from today are kept.
                int.TryParse(Days, out int days);
                DateTime lastDay = DateTime.Now.Date.AddDays(days);
                // With no client open, the list stays empty.
                if (Constants.ClientIdName != string.Empty)
                {
                    using (DatabaseConnection db = new DatabaseConnection())
                    {
                        var trees = db.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.Type == (int)TREE_TYPES.DEVICE).ToList();
                        var nextTestDates = db.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails()
                            .Where(x => x.Key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString()).ToList();
                        foreach (var detail in nextTestDates)
                        {
                            // Details whose tree is not a device find no match and are skipped,
                            // and so are values that DateTime.TryParse rejects.
                            var device = trees.FirstOrDefault(x => x.Id == detail.TreeId);
                            if (device != null && DateTime.TryParse(detail.Value, out DateTime date) && date.Date <= lastDay)
                            {
                                devices.Add(new ScheduleItem { Device = device, NextTestDate = date });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            // This also runs after an error, so Devices shows whatever was collected before it.
            // The new collection raises the change for the view.
            Devices = new ObservableCollection<ScheduleItem>(devices.OrderBy(x => x.NextTestDate));
        }

        public void Save()
        {
            SettingController settingController = new SettingController();
            // Both values are stored as text under the enum names that the constructor reads back.
            settingController.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.END_SERTIFICATE_IN.ToString(), Value = Days });
            settingController.SaveUpdateSetting(new Setting { Key = SETTING_TYPES.IS_CLIENT_WARNINGS.ToString(), Value = IsClientWarnings.ToString() });
            Close();
        }

        public void Close()
        {
            OnClosedWindow();
        }
    }
}
