/*
 * Translates measurement-tree detail keys into localized column names and back again.
 * GetTreeDetailName picks the device or the location key set from the tree type, parses the key
 * string into that enum and reads the matching resource string. TreeDetailsStrToEnumDictionary
 * compares a name with the resource strings and returns the matching enum member's ToString text
 * as the key. Every member with a case in GetTreeDetailName has a branch in the reverse method, so
 * a returned name maps back to its key as long as no two resource texts are equal. Because keys
 * are member names, renaming a member changes the key. Because names come from the resources, a
 * name produced under one culture may not match after the culture changes.
 */
using DataTypes.Enums;
using Helpers;

namespace MVVM.Dictionary
{
    /// <summary>
    /// Słownik do poprawnego i szybkiego mapowania nazw w drzewie pomiarów
    /// </summary>
    public static  class TreeDetailsDictionary
    {
        /// <summary>
        /// Funkcja zwracająca nazwę na podstawie ścieżki enuma
        /// </summary>
        /// <returns>Nazwę skojarzoną z ścieżką</returns>
        public static string GetTreeDetailName(int treeType, string datailListKey)
        {
            // Stays empty for tree types other than device, location and root. It also stays empty
            // for keys whose member has no case below.
            string detailName = "";
            if (treeType == (int)TREE_VIEW_TYPES.DEVICE)
            {
                // A null or empty key falls back to the Default member's name. Default has no case
                // below, so the result stays empty. The reassignment changes only the local
                // parameter.
                if (datailListKey == null || datailListKey == "")
                {
                    datailListKey = TREE_DETAILS_DEVICE_TYPES.Default.ToString();
                }
                // Keys written by TreeDetailsStrToEnumDictionary are member names. For example,
                // "MODEL" comes from MODEL.ToString(), and its case sets Resource.Model in the
                // current resource culture.
                switch (EnumTools.TryParseEnum<TREE_DETAILS_DEVICE_TYPES>(datailListKey))
                {
                    case TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER:                  detailName = LangDictionary.Properties.Resource.SerialNumber;         break;
                    case TREE_DETAILS_DEVICE_TYPES.MANUFACTURER:                   detailName = LangDictionary.Properties.Resource.Manufacturer;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.MODEL:                          detailName = LangDictionary.Properties.Resource.Model;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.CLASS:                          detailName = LangDictionary.Properties.Resource.Class;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE:            detailName = LangDictionary.Properties.Resource.YearOfManufacture;    break;
                    case TREE_DETAILS_DEVICE_TYPES.CYCLE:                          detailName = LangDictionary.Properties.Resource.Cycle;              break;
                    case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION:                    detailName = LangDictionary.Properties.Resource.Description;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1:                   detailName = LangDictionary.Properties.Resource.Description1;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2:                   detailName = LangDictionary.Properties.Resource.Description2;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3:                   detailName = LangDictionary.Properties.Resource.Description3;                break;
                    case TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME:             detailName = LangDictionary.Properties.Resource.Autoprocedure;          break;
                    case TREE_DETAILS_DEVICE_TYPES.TEST_DATE:                      detailName = LangDictionary.Properties.Resource.Date;              break;
                    // The member NextTestDate is shown as the TestNextDate text, and the reverse
                    // method maps that text back to NextTestDate.
                    case TREE_DETAILS_DEVICE_TYPES.NextTestDate:                   detailName = LangDictionary.Properties.Resource.TestNextDate;      break;
                    // The names with units are returned here for NOMINAL_I, POWER and VOLTAGE. The
                    // reverse method also accepts the plain texts without units, so either form
                    // maps back to the same key.
                    case TREE_DETAILS_DEVICE_TYPES.NOMINAL_I:                      detailName = LangDictionary.Properties.Resource.NominalIWithUnit;             break;
                    case TREE_DETAILS_DEVICE_TYPES.POWER:                          detailName = LangDictionary.Properties.Resource.PowerWithUnit;             break;
                    case TREE_DETAILS_DEVICE_TYPES.VOLTAGE:                        detailName = LangDictionary.Properties.Resource.VoltageWithUnit;                 break;
                    case TREE_DETAILS_DEVICE_TYPES.LastTestResult:                 detailName = LangDictionary.Properties.Resource.LastTestResult;       break;
                    case TREE_DETAILS_DEVICE_TYPES.AllowableDeviation:             detailName = LangDictionary.Properties.Resource.AllowableDeviation;   break;
                    case TREE_DETAILS_DEVICE_TYPES.ActualVoltageMin:               detailName = LangDictionary.Properties.Resource.ActualVoltageMin;     break;
                    case TREE_DETAILS_DEVICE_TYPES.ActualVoltageMax:               detailName = LangDictionary.Properties.Resource.ActualVoltageMax;     break;
                    case TREE_DETAILS_DEVICE_TYPES.CurrentCalibrate:               detailName = LangDictionary.Properties.Resource.CurrentCalibrate;     break;
                    case TREE_DETAILS_DEVICE_TYPES.PowerCalibrate:                 detailName = LangDictionary.Properties.Resource.PowerCalibrate;       break;
                    case TREE_DETAILS_DEVICE_TYPES.PlugDepth:                      detailName = LangDictionary.Properties.Resource.PlugDepth;            break;
                // Default, and any device member without a case, leaves detailName empty.
                default:
                    break;
                }
            }
            // Root nodes use the same location key set as location nodes, so a location key gives
            // the same name under either tree type.
            if (treeType == (int)TREE_VIEW_TYPES.LOCALIZATION || treeType == (int)TREE_VIEW_TYPES.ROOT)
            {
                // This is the same fallback as the device branch, using the location enum's
                // Default member, which also has no case and gives an empty name.
                if (datailListKey == null || datailListKey == "")
                {
                    datailListKey = TREE_DETAILS_LOCALIZATION_TYPES.Default.ToString();
                }
                switch (EnumTools.TryParseEnum<TREE_DETAILS_LOCALIZATION_TYPES>(datailListKey))
                {
                    case TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS:                   detailName = LangDictionary.Properties.Resource.Address;         break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.CITY:                      detailName = LangDictionary.Properties.Resource.City;             break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE:               detailName = LangDictionary.Properties.Resource.PostalCode;     break;
                    // PHONE_NUMBER is shown with the Telephone text. The reverse method accepts
                    // both the PhoneNumber and the Telephone texts, so the round trip still
                    // returns PHONE_NUMBER.
                    case TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER:              detailName = LangDictionary.Properties.Resource.Telephone;         break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.EMAIL:                     detailName = LangDictionary.Properties.Resource.Email;             break;
                    // This is the same ContactPerson resource that PersonTypesDictionary returns
                    // for CONTACT_PERSON, so both show identical text.
                    case TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON:            detailName = LangDictionary.Properties.Resource.ContactPerson;            break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.DatePerformed:             detailName = LangDictionary.Properties.Resource.DatePerformed;             break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.Operator:                  detailName = LangDictionary.Properties.Resource.Operator;                  break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.Realizer:                  detailName = LangDictionary.Properties.Resource.Realizer;                  break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.Examination:               detailName = LangDictionary.Properties.Resource.Examination;               break;
                    case TREE_DETAILS_LOCALIZATION_TYPES.Protection:                detailName = LangDictionary.Properties.Resource.Protection;                break;
                    default:
                        break;
                }
            }
            return detailName;
        }
        
        
        /// <summary>
        /// Funkcja zwracająca ścieżkę skojarzoną z nazwą
        /// </summary>
        /// <param name="name">Nazwa kolumny</param>
        /// <returns>Ścieżkę do enuma skojarzone z nazwą</returns>
        public static string TreeDetailsStrToEnumDictionary(string name)
        {
            // Stays empty when the name equals none of the resource strings, so callers get an
            // empty key rather than null for unknown names.
            string detailKey = "";
            // Branches are tested from top to bottom, and the first equal resource text wins. If
            // two resources share the same text in some language, the earlier branch decides. The
            // == comparison is ordinal and case-sensitive, so text that differs only in letter
            // case finds no key.
            if (name == LangDictionary.Properties.Resource.SerialNumber)
            {
                // The key is the member name from ToString: SERIAL_NUMBER gives "SERIAL_NUMBER",
                // which GetTreeDetailName parses back when called with the device tree type.
                detailKey = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Manufacturer)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Model)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.MODEL.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.YearOfManufacture)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Cycle)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Class)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.CLASS.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.NominalIWithUnit || name == LangDictionary.Properties.Resource.NominalI)
            {
                // Both the unit-bearing and the plain resource texts map to this key. The power
                // and voltage branches below use the same pairing.
                detailKey = TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.PowerWithUnit || name == LangDictionary.Properties.Resource.Power)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.POWER.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.VoltageWithUnit || name == LangDictionary.Properties.Resource.Voltage)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Date)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.TEST_DATE.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Autoprocedure)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Description)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Description1)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Description2)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Description3)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Address)
            {
                // Location keys start here. The returned string does not record which enum it came
                // from, so the tree type passed to GetTreeDetailName decides which enum parses it;
                // a location key sent with the device tree type finds no device case.
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.ADDRESS.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.PostalCode)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.POSTAL_CODE.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.City)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.CITY.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.PhoneNumber || name == LangDictionary.Properties.Resource.Telephone)
            {
                // Either phone text gives PHONE_NUMBER, which matches how GetTreeDetailName shows
                // this key as the Telephone text.
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.PHONE_NUMBER.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.ContactPerson)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.CONTACT_PERSON.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Email)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.EMAIL.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.TestNextDate)
            {
                // This is a device key, even though it comes after location branches. Branch order
                // only matters when resource texts are equal.
                detailKey = TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.LastTestResult)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.LastTestResult.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.AllowableDeviation)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.AllowableDeviation.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.ActualVoltageMin)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.ActualVoltageMin.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.ActualVoltageMax)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.ActualVoltageMax.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.CurrentCalibrate)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.CurrentCalibrate.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.PowerCalibrate)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.PowerCalibrate.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.PlugDepth)
            {
                detailKey = TREE_DETAILS_DEVICE_TYPES.PlugDepth.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.DatePerformed)
            {
                // Location keys again. In GetTreeDetailName these five names come back only for
                // location or root trees.
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.DatePerformed.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Operator)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.Operator.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Realizer)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.Realizer.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Examination)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.Examination.ToString();
            }
            else if (name == LangDictionary.Properties.Resource.Protection)
            {
                detailKey = TREE_DETAILS_LOCALIZATION_TYPES.Protection.ToString();
            }
            return detailKey;
        }
    }
}
