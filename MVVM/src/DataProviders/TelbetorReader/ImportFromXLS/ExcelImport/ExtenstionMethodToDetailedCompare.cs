/*
 * Compares two objects of the same type property by property. For each property whose name matches
 * a selected XLS trait and whose two values differ, it adds a Variance to the result. The first
 * object supplies the database values and the second supplies the XLS values. ClientId and
 * DeviceId are left out of the comparison.
 */
using DataTypes.Enums;
using Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS.ExcelImport
{
    public static class ExtenstionMethodToDetailedCompare
    {
        #region Public methods

        public static List<Variance> DetailedCompare<T>(this T valueOne, T valueTwo, Dictionary<XLSTypes, string> _traitWithSelectedXLSColumn)
        {
            try
            {
                List<Variance> variances = new List<Variance>();
                // A null first object gives an empty list without touching the second object.
                if (valueOne != null)
                {
                    // Non-public and static properties are listed as well. Enum.Parse throws for
                    // any property name that is not an XLSTypes member, and the catch logs that
                    // exception and rethrows it.
                    PropertyInfo[] publicProperties = valueOne.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    // Reassigns the parameter to a filtered copy, so the caller's dictionary keeps
                    // its identifier entries.
                    _traitWithSelectedXLSColumn = _traitWithSelectedXLSColumn.Where(k => k.Key != XLSTypes.ClientId && k.Key != XLSTypes.DeviceId).
                    ToDictionary(x => x.Key, x => x.Value);
                    foreach (PropertyInfo pi in publicProperties)
                    {
                        if (_traitWithSelectedXLSColumn.ContainsKey((XLSTypes)Enum.Parse(typeof(XLSTypes), pi.Name)))
                        {
                            Variance diff = new Variance();

                            diff.NameOfTrait = (XLSTypes)Enum.Parse(typeof(XLSTypes), pi.Name);
                            diff.ValueFromDataBase = pi.GetValue(valueOne);
                            diff.ValueFromXLS = pi.GetValue(valueTwo);
                            // Object.Equals compares the boxed values, so an int 5 and a string
                            // "5" count as a difference.
                            if (!Object.Equals(diff.ValueFromDataBase, diff.ValueFromXLS))
                            {
                                variances.Add(diff);
                            }
                        }
                    }
                }
                return variances;
            }
            catch (Exception ex)
            {

                Logger.LogError(ex);
                throw;
            }

        }
        #endregion
    }
}
