/*
 * Checks a client's ID and then its name from a details list, and shows a warning for the first
 * rule that fails. IsFieldsValidated returns false right after that message and true only when
 * both checks pass. The client limits replace those of the base class.
 */
using MVVM.CustomControls;
using System.Collections.ObjectModel;
using Resource = LangDictionary.Properties.Resource;

namespace MVVM.Validations
{
    /// <summary>
    /// Validates a client: index 0 is its ID, index 1 its name. Its address fields follow the
    /// localization's rules. Every Examine method returns true when the input is invalid.
    /// </summary>
    public class ClientFieldValidation : LocalizationFieldValidation
    {
        public new bool IsFieldsValidated(ObservableCollection<Detail> detailList)
        {
            // A null value counts as empty, which then fails the minimum length of 1.
            string id = detailList[0].Value ?? string.Empty;
            // A bad length and a character rejected by the base class's ExamineNotAllowedCharacter
            // both lead to the same between-1-and-maximum message.
            if (ExamineShortName(id.Length) || ExamineNotAllowedCharacter(id))
            {
                Message(Resource.Warning, Resource.ClientID + " " + Resource.MustContainsBetween + " 1 " + Resource.ValidationAnd + " "
                    + FieldValidationConstants.MaxClientIdCharactersLenght + " " + Resource.Characters);
                return false;
            }
            if (ExamineName((detailList[1].Value ?? string.Empty).Length))
            {
                Message(Resource.Warning, Resource.ClientName + " " + Resource.MustHaveLessThan + " "
                    + FieldValidationConstants.MaxClientNameCharactersLength + " " + Resource.Characters);
                return false;
            }
            return true;
        }

        /// <summary>
        /// These methods are declared with new, so they hide the base versions only when called
        /// through a ClientFieldValidation reference. A call through the base type still uses the
        /// base limits.
        /// </summary>
        public new bool ExamineShortName(int length)
        {
            // A length of 0, or one above MaxClientIdCharactersLenght, is invalid; every length
            // from 1 up to that maximum passes.
            return length < 1 || length > FieldValidationConstants.MaxClientIdCharactersLenght;
        }

        public new bool ExamineName(int length)
        {
            // There is no lower bound here, so an empty name passes.
            return length > FieldValidationConstants.MaxClientNameCharactersLength;
        }
    }
}
