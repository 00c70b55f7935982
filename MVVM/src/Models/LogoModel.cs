/*
 * Loads, replaces, stores and removes the logo image kept as a base64 string in the settings
 * table, plus a flag for printing it on reports. The constructor reads both settings at once.
 * LoadImage puts a picked file into the bindable Image, and SaveImage writes Image and the flag
 * back. DeleteImage removes the stored logo and reloads, so Image falls back to the stored IMAGE
 * default.
 */
using Database;
using DataTypes.Enums;
using Domain.Settings;
using Helpers;
using MVVM.CustomControls;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

namespace MVVM.Models
{
    public class LogoModel : ObservableObject
    {
        public LogoModel()
        {
            // One instance does the conversions both ways, bytes to BitmapImage and back.
            imageProcessing = new ImageProcessing(256, 256);
            // Reads the database during construction, so the settings connection must already be
            // usable.
            InitValue();
        }

        private BitmapImage _image;
        private ImageProcessing imageProcessing;
        private bool _printLogoOnReports;

        public BitmapImage Image { get => _image; set => SetProperty(ref _image, value); }

        public bool PrintLogoOnReports { get =>  _printLogoOnReports; set { SetProperty(ref _printLogoOnReports, value); } }

        public void SaveImage()
        {
            // With no image, the report flag is not saved either.
            if (Image == null)
                return;
            // Setting values are strings, so the image is turned back into bytes and
            // base64-encoded; LoadImageFromDB decodes the same form.
            var imageStr = Convert.ToBase64String(imageProcessing.BitMapImageToByteArray(Image));
            var settingController = new SettingController();
            //Save image parameter
            settingController.SaveUpdateSetting(new Setting()
            {
                Key = SETTING_TYPES.LOGO.ToString(),
                Value = imageStr
            });
            //Print on reports
            settingController.SaveUpdateSetting(new Setting()
            {
                Key = SETTING_TYPES.PRINT_ON_REPORTS_LOGO.ToString(),
                Value = PrintLogoOnReports.ToString()
            });
        }

        public BitmapImage DeleteImage()
        {
            List<Setting> settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();
            DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.RemoveSetting(settings
                .Where(x => x.Key == SETTING_TYPES.LOGO.ToString())
                .FirstOrDefault());
            // Settings are read again after removal so that LoadImageFromDB no longer finds LOGO
            // and loads IMAGE instead.
            settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();
            LoadImageFromDB(settings);
            MessagePopupWindow mpw = new MessagePopupWindow(LangDictionary.Properties.Resource.Update, LangDictionary.Properties.Resource.CorrectUpdate, MESSAGE_POPUP_TYPES.SUCCESS);
            // ShowDialog is modal, so the fallback image is returned only after the popup is
            // dismissed.
            mpw.ShowDialog();
            return Image;
        }

        public BitmapImage LoadImage()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.bmp, *.png) | *.jpg; *.jpeg; *.jpe; *.bmp; *.png";
            // On cancel, Image is left as it was and returned unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                using (var iDraw = System.Drawing.Image.FromFile(dialog.FileName))
                using (var temp = new System.Drawing.Bitmap(iDraw.Width, iDraw.Height))
                {
                    // DrawImageUnscaled sizes by physical resolution, so matching the source DPI
                    // keeps the copy pixel-for-pixel the same size as the file.
                    temp.SetResolution(iDraw.HorizontalResolution, iDraw.VerticalResolution);
                    using (var g = System.Drawing.Graphics.FromImage(temp))
                    {
                        // The white fill flattens transparent areas, for example from a PNG, onto
                        // white.
                        g.Clear(System.Drawing.Color.White);
                        g.DrawImageUnscaled(iDraw, 0, 0);
                        byte[] rgb = imageProcessing.ImageToByteArray(temp);
                        // The redrawn bitmap is converted to bytes and then to a BitmapImage that
                        // WPF can bind to.
                        Image = imageProcessing.ConvertImageToBitMapImage(rgb);
                    }
                }
            }
            return Image;
        }

        private void InitValue()
        {
            List<Setting> settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();
            Setting setting = settings
                .Where(x => x.Key == SETTING_TYPES.PRINT_ON_REPORTS_LOGO.ToString())
                .FirstOrDefault();
            // Without the setting the flag stays false; SaveImage writes it with bool.ToString,
            // which Convert.ToBoolean reads back.
            if (setting != null)
                PrintLogoOnReports = Convert.ToBoolean(setting.Value);
            LoadImageFromDB(settings);
        }

        /// <summary>
        /// The stored LOGO setting takes priority over IMAGE, the default that the start stores; it must exist when no
        /// logo is stored.
        /// </summary>
        private void LoadImageFromDB(List<Setting> settings)
        {
            Setting setting = settings
                .Where(x => x.Key == SETTING_TYPES.LOGO.ToString())
                .FirstOrDefault();
            if (setting != null)
            {
                Image = imageProcessing.ConvertImageToBitMapImage(Convert.FromBase64String(setting.Value));
            }
            else
            {
                setting = settings
               .Where(x => x.Key == SETTING_TYPES.IMAGE.ToString())
               .FirstOrDefault();
                Image = imageProcessing.ConvertImageToBitMapImage(Convert.FromBase64String(setting.Value));
            }
        }
    }
}
