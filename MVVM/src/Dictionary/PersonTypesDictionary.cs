/*
 * Turns a person type into the label shown for it. The selection prompt gets a "---" placeholder,
 * most types get localized resource text, and any type without a case gets null.
 */
using DataTypes.Enums;

namespace MVVM.Dictionary
{
    public static class PersonTypesDictionary
    {
        public static string GetPersonTypeName(PERSON_TYPES personType)
        {
            switch (personType)
            {
                case PERSON_TYPES.SELECT_PERSON_TYPE: return "---";
                // Not localized: this returns the enum member name "SELLER" in every language.
                case PERSON_TYPES.SELLER: return PERSON_TYPES.SELLER.ToString();
                    case PERSON_TYPES.USER: return LangDictionary.Properties.Resource.User;
                    case PERSON_TYPES.SACHVERSTAENDIGE: return LangDictionary.Properties.Resource.Administrator;
                    case PERSON_TYPES.INSPECTOR: return LangDictionary.Properties.Resource.Inspector;
                    case PERSON_TYPES.CONTACT_PERSON: return LangDictionary.Properties.Resource.ContactPerson;
                default:
                    return null;
            }
        }
    }
}
