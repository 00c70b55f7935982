/*
 * Checks the detail entries of a localization before they are saved. IsFieldsValidated holds the
 * first entry, the name, to a minimum and maximum length, then passes each later entry by its key
 * to IsFieldsValidated1, which limits the length of address, city, postal code, phone number,
 * e-mail and description. Only character counts are checked, never the format of the text. The
 * first failing entry shows one modal warning and makes the call return false.
 */
using System.Linq;
using DataTypes;
using MVVM.Dictionary;
using MVVM.CustomControls;
using System.Collections.ObjectModel;
using Helpers;
using MVVM.WindowService;
using DataTypes.Enums;

namespace MVVM.Validations
{
    /// <summary>
    /// Inherits Message and the ID and name checks from FieldValidationExtension, but shows its
    /// warnings through its own popup field.
    /// </summary>
    public class LocalizationFieldValidation : FieldValidationExtension
    {
        /// <summary>
        /// Keeps the last warning window; each failure builds a new one and blocks in ShowDialog
        /// until the user closes it.
        /// </summary>
        private MessagePopupWindow msg;

        #region FieldsValidated
        /// <summary>
        /// Proverava da li je sva polja u saobraćaju validirano
        /// </summary>
        /// <param name="detailList"></param>
        /// <returns>Da/Ne</returns>
        public bool IsFieldsValidated(ObservableCollection<Detail> detailList)
        {


            // The name is the first entry and its Value must be non-null; both bounds are
            // inclusive, so a name of exactly the minimum or maximum length passes. It applies the
            // same range as ExamineLocalizationShortName in the base class.
            if (detailList[0].Value.Count() > FieldValidationConstants.MaxLocalizationNameCharactersLength
                || detailList[0].Value.Count() < FieldValidationConstants.MinLocalizationNameCharactersLength)
            {
                msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Name +" "+ LangDictionary.Properties.Resource.MustContainsBetween+ 
                    " "+FieldValidationConstants.MinLocalizationNameCharactersLength+" "+LangDictionary.Properties.Resource.ValidationAnd+ 
                    " "+FieldValidationConstants.MaxLocalizationNameCharactersLength+" "+LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                msg.ShowDialog();
                return false;
            }


            // Starts true so that a list holding only the name counts as valid.
            bool IsDetailListValiadated = true;
            // Entries from the second onward are checked in order, and the first failure ends the
            // loop so no later warnings appear.
            for (int i = 1; i < detailList.Count; i++)
            {
                IsDetailListValiadated = IsFieldsValidated1(detailList[i].Key, detailList[i].Value);
                if (IsDetailListValiadated == false)
                {
                    return false;
                }
            }
            return IsDetailListValiadated;
        }

        #region IsDetailListValidated
        /// <summary>
        /// Proverava da li je content u taoutcControl validiran prema zadatom pravilu
        /// </summary>
        /// <param name="detailListKey"></param>
        /// <param name="detailListValue"></param>
        /// <returns>True/False</returns>
        private bool IsFieldsValidated1(string detailListKey, string detailListValue)
        {
            // The key is turned into a localization detail type through the tree-details
            // dictionary; that type picks the case below.
            TREE_DETAILS_LOCALIZATION_TYPES treeDetailsLocalizationEnumType = EnumTools.TryParseEnum<TREE_DETAILS_LOCALIZATION_TYPES>(TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(detailListKey));

            // Keys without a case are accepted unchecked and fall through to return true.
            switch (treeDetailsLocalizationEnumType)
            {

                case TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS:
                    // Each Examine method returns true when the count exceeds its maximum, so that
                    // is the failing branch; a count equal to the maximum passes.
                    if (ExamineAddress(detailListValue.Count()))
                    {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Address +" "+ 
                        LangDictionary.Properties.Resource.MustHaveLessThan + " " + FieldValidationConstants.MaxLocalizationAdressCharactersLength +" "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                    }  
                    break;

                case TREE_DETAILS_LOCALIZATION_TYPES.CITY:
                     if (ExamineCity(detailListValue.Count()))
                     {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.City+" "+
                        LangDictionary.Properties.Resource.MustHaveLessThan+" "+FieldValidationConstants.MaxLocalizationCityCharactersLength+" "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                     }

                    break;

                // A postal code is limited by length only, so letters and spaces are allowed as
                // long as the count fits.
                case TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE:

                     if (ExamineZipCode(detailListValue.Count()))
                     {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.PostalCode+" "+
                        LangDictionary.Properties.Resource.MustHaveLessThan+" "+FieldValidationConstants.MaxLocalizationPostalCodeCharactersLength+" "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                     }
                    break;

                case TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER:

                     if (ExaminePhoneNumber(detailListValue.Count()))
                     {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.PhoneNumber+" "+
                        LangDictionary.Properties.Resource.MustHaveLessThan+" "+FieldValidationConstants.MaxLocalizationPhoneNumberCharactersLength+" "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                     }
                    break;

                case TREE_DETAILS_LOCALIZATION_TYPES.EMAIL:

                     // Only the length of the e-mail is limited; text without an at sign still
                     // passes.
                     if (ExamineEmail(detailListValue.Count()))
                     {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.Email+" "+
                        LangDictionary.Properties.Resource.MustHaveLessThan+" "+FieldValidationConstants.MaxLocalizationEmailNumberCharactersLength+" "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                     }

                    break;
                case TREE_DETAILS_LOCALIZATION_TYPES.description:

                    // Description has no Examine method; the length is compared inline with the
                    // same rule, and more than the maximum fails.
                    if (detailListValue.Count() > FieldValidationConstants.MaxLocalizationDescriptionCharactersLength)
                    {
                        msg = new MessagePopupWindow(LangDictionary.Properties.Resource.Warning, LangDictionary.Properties.Resource.DescriptionValidation +" "+
                        FieldValidationConstants.MaxLocalizationDescriptionCharactersLength + " "+ LangDictionary.Properties.Resource.Characters, MESSAGE_POPUP_TYPES.OK);
                        msg.ShowDialog();
                        return false;
                    }

                    break;
            }

            // Reached when the value is within its limit or its key has no case.
            return true;
        }
        #endregion

        #endregion

        #region Examine methods

        /// <summary>
        /// Proverava karakteristike adresnog polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineAddress(int length)
        {
            // The count comes from LINQ Count over the string, which counts UTF-16 characters, so
            // a character outside the basic plane counts as two.
            if (length <= FieldValidationConstants.MaxLocalizationAdressCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike gradskog polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineCity(int length)
        {
            if (length <= FieldValidationConstants.MaxLocalizationCityCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike zipCode polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineZipCode(int length)
        {
            if (length <= FieldValidationConstants.MaxLocalizationPostalCodeCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike phoneNumber polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExaminePhoneNumber(int length)
        {
            // Digits, spaces and signs all count toward the length, since only the count is passed
            // in.
            if (length <= FieldValidationConstants.MaxLocalizationPhoneNumberCharactersLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Proverava karakteristike Email polja
        /// </summary>
        /// <param name="length"></param>
        /// <returns>Da/Ne</returns>
        public bool ExamineEmail(int length)
        {
            if (length <= FieldValidationConstants.MaxLocalizationEmailNumberCharactersLength)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
