/*
 * Edits the list of meters kept in the settings database. The constructor loads every meter not
 * marked deleted into MeterList. AddMeter and DeleteMeter write to the database at once, while
 * edits made to list items are written only by Save, which first checks serial numbers for
 * duplicates. Each database step logs its exceptions instead of passing them on.
 */
using DataTypes;
using DataTypes.Enums;
using Helpers;
using LangDictionary.Properties;
using MVVM.Managers;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Linq;
using Database;
using Database.Controllers;
using Domain.Settings;
using System.Data.Entity;
using MVVM.ViewModels;
using Test = Domain.Client.Test;
using System.Collections.ObjectModel;

namespace MVVM.Models
{
    public class MeterModel : ObservableObject
    {
        ObservableCollection<Meter> _meterList;
        Meter _selectedItem;

        #region Properties

        public ObservableCollection<Meter> MeterList
        {
            get { return _meterList; }
            set { SetProperty(ref _meterList, value); }
        }

        public Meter SelectedItem
        {
            get { return _selectedItem; }
            set { SetProperty(ref _selectedItem, value); }
        }

        #endregion

        public MeterModel()
        {
            MeterList = new ObservableCollection<Meter>();
            GetMetersFromDatabase();
        }

        private void GetMetersFromDatabase()
        {
            try
            {
                // Deleted meters stay in the table with Status DELETED and are filtered out here.
                List<Meter> sachverstaendige = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetAllMeters().Where(x => x.Status != (int)STATUS_TYPES.DELETED).ToList();
                
                for (int i = 0; i < sachverstaendige.Count; i++)
                {
                    if (sachverstaendige.Any())
                    {
                        // A meter whose TestDate was never set holds the default DateTime and is
                        // shown as fourteen days from now. The new date exists only in memory
                        // until Save writes the item.
                        if(sachverstaendige[i].TestDate == new DateTime())
                        {
                            sachverstaendige[i].TestDate = DateTime.Now.AddDays(14);
                        }
                        MeterList.Add(sachverstaendige[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #region Buttons

        /// <summary>
        /// Soft delete: the row stays in the table with Status DELETED and is removed from the
        /// list. Nothing happens when no meter is selected.
        /// </summary>
        public void DeleteMeter()
        {
            try
            {
                if(SelectedItem != null)
                {
                    SelectedItem.Status = (int)STATUS_TYPES.DELETED;
                    DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.UpdateMeter(SelectedItem);
                    MeterList.Remove(SelectedItem);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// The database returns the new Id, which is stored on the item so later updates reach the
        /// same row. The new meter is dated now, so the fourteen-day default does not apply to it.
        /// </summary>
        public void AddMeter()
        {
            try
            {
                Meter temp = new Meter() { Name = Resource.New, TestDate = DateTime.Now };
                temp.Id = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.AddMeter(temp);
                MeterList.Add(temp);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        #endregion

        #region Commands

        public void Close()
        {
            OnClosedWindow();
        }

        /// <summary>
        /// Compares each listed meter by SerialNo with every stored meter, deleted ones included.
        /// At the first clash it shows the serial and returns, so meters earlier in the list are
        /// already written and the window stays open. If nothing clashes, every meter is updated,
        /// the window closes and a success message follows.
        /// </summary>
        public void Save()
        {
            try
            {
                SettingsControllerManager settingsCM = new SettingsControllerManager();
                List<Meter> allMeters = settingsCM.MeterControllers.GetAllMeters();
                bool isIncorrectValue = false;
                for (int i = 0; i < MeterList.Count; i++)
                {
                    Meter inList = allMeters.Where(x=>x.Id != MeterList[i].Id && x.SerialNo == MeterList[i].SerialNo).FirstOrDefault();
                    if (inList != null)
                    {
                        isIncorrectValue = true;
                        MessagePopupWindow messageNameExistWindow = new MessagePopupWindow(Resource.Update, Resource.FailUpdate + "\n" + Resource.SerialNumber + ": " + inList.SerialNo, MESSAGE_POPUP_TYPES.INFO);
                        messageNameExistWindow.ShowDialog();
                        return;
                    }
                    else
                    {
                        settingsCM.MeterControllers.UpdateMeter(MeterList[i]);
                    }
                }
                if(!isIncorrectValue)
                {
                    Close();
                    MessagePopupWindow correctWindow = new MessagePopupWindow(Resource.Update, Resource.CorrectUpdate, MESSAGE_POPUP_TYPES.INFO);
                    correctWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// Starts a window move when the header is pressed.
        /// </summary>
        public void Header_MouseDown()
        {
            OnMoveWindow();
        }

        #endregion


    }

}
