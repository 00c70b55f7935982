/*
 * Checks the lookup tables that map languages, person types and tree detail keys to names, labels
 * and cultures, together with what each returns for a value it does not know. Unknown input gives
 * an empty string, DEFAUT_NAN or null, as asserted, rather than an exception.
 */
using DataTypes.Enums;
using LangDictionary.Properties;
using MVVM.Dictionary;
using Xunit;

namespace Tests.Foundation
{
    public class DictionaryTests
    {
        [Fact]
        public void LanguagesMapBetweenTypeNameAndCulture()
        {
            Assert.Equal("Deutsch", LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.DEUTSCH));
            // The name lookup is expected to accept lower case: "polish" still maps to POLISH.
            Assert.Equal(LANGUAGE_TYPES.POLISH, LanguageDictionary.GetLanguageType("polish"));
            Assert.Equal(DataTypes.Constants.CultureInfoNL, LanguageDictionary.GetCultureInfo(LANGUAGE_TYPES.NL));

            // The unknown cases: DEFAUT_NAN has an empty name, an unknown name maps back to
            // DEFAUT_NAN, and FRENCH has no culture entry, so it gives an empty string.
            Assert.Equal("", LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.DEFAUT_NAN));
            Assert.Equal(LANGUAGE_TYPES.DEFAUT_NAN, LanguageDictionary.GetLanguageType("Klingon"));
            Assert.Equal(string.Empty, LanguageDictionary.GetCultureInfo(LANGUAGE_TYPES.FRENCH));
        }

        [Fact]
        public void PersonTypesHaveTheirNames()
        {
            Assert.Equal(Resource.Inspector, PersonTypesDictionary.GetPersonTypeName(PERSON_TYPES.INSPECTOR));
            // SELLER has no localized label and comes back as its enum name. BOTH_USERS has no
            // entry at all and gives null.
            Assert.Equal("SELLER", PersonTypesDictionary.GetPersonTypeName(PERSON_TYPES.SELLER));
            Assert.Null(PersonTypesDictionary.GetPersonTypeName(PERSON_TYPES.BOTH_USERS));
        }

        [Fact]
        public void TreeDetailsMapBetweenKeyAndLabel()
        {
            // Labels depend on the tree type passed in. Devices use device keys, while objects and
            // clients share the localization keys.
            Assert.Equal(Resource.SerialNumber, TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString()));
            Assert.Equal(Resource.PostalCode, TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.OBJECT, TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE.ToString()));
            Assert.Equal(Resource.City, TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.CLIENT, TREE_DETAILS_LOCALIZATION_TYPES.CITY.ToString()));
            // A round trip: the TestNextDate label is turned back into its key, then into the
            // label again.
            Assert.Equal(Resource.TestNextDate, TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(Resource.TestNextDate)));
            Assert.Equal(TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString(), TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(Resource.NominalI));
            Assert.Equal(TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER.ToString(), TreeDetailsDictionary.TreeDetailsStrToEnumDictionary(Resource.Telephone));

            // An unknown key, a null key and an unknown label each give an empty string.
            Assert.Equal("", TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, "NO_SUCH_KEY"));
            Assert.Equal("", TreeDetailsDictionary.GetTreeDetailName((int)TREE_TYPES.DEVICE, null));
            Assert.Equal("", TreeDetailsDictionary.TreeDetailsStrToEnumDictionary("no such label"));
        }
    }
}
