/*
 * Lists the stored details of one measured value as alternately shaded label/value rows for a
 * modal details window. A caller sets ValueExtended and then calls InitDetails, which reads every
 * detail whose ValueId matches ValueExtended.Id and rebuilds Details. SpecialFail entries expand
 * into one row per encoded pair, and Verdict entries become a labelled verdict row. Every other
 * entry is formatted together with a Verdict entry.
 */
using DataTypes;
using DataTypes.Enums;
using Database;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace MVVM.Models
{
    public class ValueDetailsModel : ObservableObject
    {
        private ObservableCollection<KeyValuePair> _details;
        private ValueExtended _valueExtended;

        public ValueDetailsModel()
        {
        }

        /// <summary>
        /// Must be set before InitDetails, because its Id selects the details to list.
        /// </summary>
        public ValueExtended ValueExtended
        {
            get { return _valueExtended; }
            set { SetProperty(ref _valueExtended, value, nameof(ValueExtended)); }
        }

        public ObservableCollection<KeyValuePair> Details
        {
            get { return _details; }
            set { SetProperty(ref _details, value, nameof(Details)); }
        }

        public void InitDetails()
        {
            try
            {
                // Any failure, such as an unparsable number or enum name, is logged and ends the
                // listing. Rows already added remain in Details.
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    var valueDetails = db.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == ValueExtended.Id).ToArray();
                    int i = 0;
                    // A fresh collection on each call, so calling InitDetails again does not
                    // append to earlier rows. If the query above fails, the previous Details stays
                    // in place.
                    Details = new ObservableCollection<KeyValuePair>();
                    // Each row flips both colors before it is added. The first row therefore gets
                    // a white key on a light-gray value, and the next row the reverse. SpecialFail
                    // rows take part in the same alternation.
                    var backcolorKey = Brushes.LightGray;
                    var backcolorValue = Brushes.White;
                    for (int j = 0; j < valueDetails.Length; j++)
                    {
                        if (valueDetails[j].Key == VALUE_DETAILS_TYPES.SpecialFail.ToString())
                        {
                            // Existing newlines become NUL characters so that they no longer
                            // split. Characters 1 and 2 both become separators, and the parts are
                            // read as name, code, name, code. Example: "P1", char 1, "5", char 2,
                            // "P2", char 1, "6", char 2 splits into P1, 5, P2, 6 plus a trailing
                            // empty part, which gives two rows.
                            var spetialFail = valueDetails[j].Value.Replace('\n', '\0').Replace((char)1, '\n').Replace((char)2, '\n').Split('\n');
                            // Stopping below Count - 1 keeps k + 1 in range and drops an unpaired
                            // trailing part.
                            for (int k = 0; k < spetialFail.Count() - 1; k = k + 2)
                            {
                                backcolorKey = backcolorKey == Brushes.White ? Brushes.LightGray : Brushes.White;
                                backcolorValue = backcolorKey == Brushes.White ? Brushes.LightGray : Brushes.White;
                                // The pair's name goes into Basis with an empty Subscript, and its
                                // code is shown through VerdictDictionary. Key is left unset.
                                Details.Add(new KeyValuePair()
                                {
                                    Value = VerdictDictionary.GetValueName((EVALUATION)Convert.ToInt16(spetialFail[k + 1])),
                                    BackColorKey = backcolorKey,
                                    BackColorValue = backcolorValue,
                                    Basis = spetialFail[k],
                                    Subscript = ""
                                });
                            }
                        }
                        else
                        {
                            backcolorKey = backcolorKey == Brushes.White ? Brushes.LightGray : Brushes.White;
                            backcolorValue = backcolorKey == Brushes.White ? Brushes.LightGray : Brushes.White;
                            if (valueDetails[j].Key == VALUE_DETAILS_TYPES.Verdict.ToString()) //Verdict
                            {
                                // Only Verdict rows set Key; the other rows carry their label
                                // through Basis and Subscript alone.
                                Details.Add(new KeyValuePair()
                                {
                                    Key = ValueDetailsDictionary.GetValueDetailsName((VALUE_DETAILS_TYPES)Enum.Parse(typeof(VALUE_DETAILS_TYPES), valueDetails[j].Key)),
                                    Value = VerdictDictionary.GetValueName((EVALUATION)Convert.ToInt16(valueDetails[j].Value)),
                                    BackColorKey = backcolorKey,
                                    BackColorValue = backcolorValue,
                                    Basis = ValueDictionary.GetBasis(ValueDetailsDictionary.GetValueDetailsNameWithIndex(EnumTools.ParseEnum<VALUE_DETAILS_TYPES>(valueDetails[j].Key))),
                                    Subscript = ValueDictionary.GetSubscript(ValueDetailsDictionary.GetValueDetailsNameWithIndex(EnumTools.ParseEnum<VALUE_DETAILS_TYPES>(valueDetails[j].Key)))
                                });
                            }
                            else
                            {
                                // The i-th Verdict entry is handed to the formatter together
                                // with this detail. Reading it throws if fewer than i+1
                                // Verdict entries exist, and the catch then ends the whole
                                // listing.
                                Details.Add(new KeyValuePair()
                                {
                                    Value = ValueDetailsDictionary.ValueDetalisDictionary(valueDetails[j], //Value
                                    valueDetails.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).ToList()[i])
                                    ,
                                    BackColorKey = backcolorKey,
                                    BackColorValue = backcolorValue,
                                    Basis = ValueDictionary.GetBasis(ValueDetailsDictionary.GetValueDetailsNameWithIndex(EnumTools.ParseEnum<VALUE_DETAILS_TYPES>(valueDetails[j].Key))),
                                    Subscript = ValueDictionary.GetSubscript(ValueDetailsDictionary.GetValueDetailsNameWithIndex(EnumTools.ParseEnum<VALUE_DETAILS_TYPES>(valueDetails[j].Key)))
                                }); ;
                                // Never true here, because Verdict keys take the branch above,
                                // so i stays at 0 and the first Verdict entry is always used.
                                if (valueDetails[j].Key == VALUE_DETAILS_TYPES.Verdict.ToString())
                                {
                                    i++;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        /// <summary>
        /// ValueModel.ShowDetails connects ClosedWindow to the modal window before showing it.
        /// </summary>
        public void Close()
        {
            OnClosedWindow();
        }
    }
}
