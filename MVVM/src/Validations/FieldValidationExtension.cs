using DataTypes;
using MVVM.WindowService;
using System.Linq;
using System.Windows;

namespace MVVM.Validations
{
   /// <summary>
   /// Base for the device and location validators: a shared popup helper and length checks. Every
   /// Examine method returns true when the input is invalid.
   /// </summary>
   public class FieldValidationExtension
    {
        /// <summary>
        /// Shows a modal OK popup and blocks until it is closed.
        /// </summary>
        protected void Message(string title, string content)
        {
            MessagePopupWindow popupWindow = new MessagePopupWindow(title,content, DataTypes.Enums.MESSAGE_POPUP_TYPES.OK);
            popupWindow.ShowDialog();
        }

        /// <summary>
        /// Ispitnuje da li je broj karaktera kod ID polja (Short Name) između max i min broja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineShortName(int length)
        {

            // Both bounds are inclusive; true means the ID length lies outside [min, max].
            if (length <= FieldValidationConstants.MaxDeviceIdCharactersLenght
                && (length) >= FieldValidationConstants.MinDeviceIdCharactersLength)

                return false;
            return true;
        }

        /// <summary>
        /// Ispitnuje da li je broj karaktera kod naziva između max i min broja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineLocalizationShortName(int length)
        {

            if (length <= FieldValidationConstants.MaxLocalizationNameCharactersLength &&
                (length) >= FieldValidationConstants.MinLocalizationNameCharactersLength)
                return false;
            return true;
        }


        /// <summary>
        /// Ispituje da li je označen određeni karakter
        /// </summary>
        /// <param name="shortName"></param>
        public bool ExamineNotAllowedCharacter(string shortName)
        {
            // True when the name contains a forward slash or a backslash; a null argument throws.
            if (!shortName.Contains('/') && !shortName.Contains('\\'))
                return false;
            return true;
        }

        /// <summary>
        /// Ispitnuje da li je naziv (Name) polja manji od datog broja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineName(int length)
        {
            if (length <= FieldValidationConstants.MaxDeviceNameCharactersLenght)
            {
                return false;
            }
            return true;
        }

       
    }
}
