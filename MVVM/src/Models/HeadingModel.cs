/*
 * Loads the report heading settings into editable lists for binding and writes them back. The
 * constructor reads every setting once per list and builds fixed-order RaportName and
 * RaportNumbering entries: each pairs a localized label with the stored value, or an empty string
 * if the key is missing. It also reads the NumberingReports flag. Save maps each list position
 * back to its setting key, so list order and Save's indexes must match.
 */
using Database;
using Domain.Settings;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MVVM.Models
{
    public class HeadingModel : ObservableObject
    {
        #region Private Fields
        /// <summary>
        /// Five entries in this order: general, PAT, detailed, summary, PAT II. Save writes index 0
        /// to GeneralReportName through index 4 to PATReportName2.
        /// </summary>
        private ObservableCollection<RaportNameExtension> _raportName;
        /// <summary>
        /// Four entries in this order: general, summary, detail, PAT. This differs from
        /// RaportName's order, and Save's indexes follow it.
        /// </summary>
        private ObservableCollection<RaportNameExtension> _raportNumbering;
        /// <summary>
        /// Read from the NumberingReports setting; false when the setting is missing or the read
        /// fails.
        /// </summary>
        private bool _numberingRaports;
        #endregion Private Fields

        #region Public Constructors
        public HeadingModel()
        {
            InitRaportName();
            InitRaportNumbering();
        }
        #endregion Public Constructors

        #region Public Properties
        public bool NumberingRaports
        {
            get { return _numberingRaports; }
            set { SetProperty(ref _numberingRaports, value); }
        }
        public ObservableCollection<RaportNameExtension> RaportName
        {
            get { return _raportName; }
            set { SetProperty(ref _raportName, value); }
        }
        public ObservableCollection<RaportNameExtension> RaportNumbering
        {
            get { return _raportNumbering; }
            set { SetProperty(ref _raportNumbering, value); }
        }
        #endregion Public Properties

        #region Private Methods
        private void InitRaportName()
        {
            try
            {
                RaportName = new ObservableCollection<RaportNameExtension>();
                // If a key appears twice, FirstOrDefault takes the first match. An empty settings
                // list leaves every Value as an empty string.
                List<Setting> settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();

                RaportName.Add(new RaportNameExtension
                {
                    Name = Resource.GeneralReport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.GeneralReportName)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.GeneralReportName)).FirstOrDefault().Value : ""
                });
                RaportName.Add(new RaportNameExtension
                {
                    Name = Resource.PATReport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName)).FirstOrDefault().Value : ""
                });
                RaportName.Add(new RaportNameExtension
                {
                    Name = Resource.DetailedReport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.DetailReportName)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.DetailReportName)).FirstOrDefault().Value : ""
                });
                RaportName.Add(new RaportNameExtension
                {
                    Name = Resource.SummaryReport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.SummaryReportName)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.SummaryReportName)).FirstOrDefault().Value : ""
                });
                // Reuses the PAT label with " II" appended. Save stores it under PATReportName2 at
                // index 4.
                RaportName.Add(new RaportNameExtension
                {
                    Name = Resource.PATReport + " II",
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName2)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName2)).FirstOrDefault().Value : ""
                });
            }
            catch (Exception ex)
            {
                // A failure here leaves RaportName empty or partly filled. Save has no catch, so
                // it would then throw when it indexes a missing entry.
                Logger.LogError(ex);
            }
        }
        private void InitRaportNumbering()
        {
            try
            {
                RaportNumbering = new ObservableCollection<RaportNameExtension>();
                List<Setting> settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();

                // Each label is a localized Resource string, and only Value is saved back.
                RaportNumbering.Add(new RaportNameExtension
                {
                    Name = Resource.NumberGeneralRaport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberGeneralReport)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberGeneralReport)).FirstOrDefault().Value : ""
                });
                RaportNumbering.Add(new RaportNameExtension
                {
                    Name = Resource.NumberSummaryRaport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberSummaryReport)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberSummaryReport)).FirstOrDefault().Value : ""
                });
                RaportNumbering.Add(new RaportNameExtension
                {
                    Name = Resource.NumberDetailRaport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberDetailReport)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberDetailReport)).FirstOrDefault().Value : ""
                });
                RaportNumbering.Add(new RaportNameExtension
                {
                    Name = Resource.NumberPatRaport,
                    Value = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberPATReport)).FirstOrDefault() != null ? settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberPATReport)).FirstOrDefault().Value : ""
                });

                // The stored text goes through Convert.ToBoolean. Save writes bool.ToString(),
                // which gives "True" or "False", and both parse back. Text that does not parse
                // throws a FormatException, which is logged after the four numbering entries are
                // already added, so the flag stays false.
                NumberingRaports = settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberingReports)).FirstOrDefault() != null ? Convert.ToBoolean(settings.Where(x => x.Key == Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberingReports)).FirstOrDefault().Value) : false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }
        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Writes the five names and four numbering values by list index, then the flag, through a
        /// new SettingController. Nothing is caught here, so a missing entry or a failed write
        /// propagates to the caller.
        /// </summary>
        public void Save()
        {
            SettingController settingController = new SettingController();
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.GeneralReportName), Value = RaportName[0].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName), Value = RaportName[1].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.DetailReportName), Value = RaportName[2].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.SummaryReportName), Value = RaportName[3].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.PATReportName2), Value = RaportName[4].Value });

            // Stored as "True" or "False", the form that InitRaportNumbering parses back.
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberingReports), Value = NumberingRaports.ToString() });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberGeneralReport), Value = RaportNumbering[0].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberSummaryReport), Value = RaportNumbering[1].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberDetailReport), Value = RaportNumbering[2].Value });
            settingController.SaveUpdateSetting(new Setting { Key = Convert.ToString(DataTypes.Enums.SETTING_TYPES.NumberPATReport), Value = RaportNumbering[3].Value });
        }
        #endregion Public Methods
    }
}
