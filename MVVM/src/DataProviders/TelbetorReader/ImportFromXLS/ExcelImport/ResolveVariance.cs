/*
 * Plain data holders for merging spreadsheet values with stored ones. Variance pairs a trait's
 * spreadsheet and database values, and ResolveConflictDecision records the chosen merge type, the
 * value, and whether the choice applies to all later conflicts.
 */
using DataTypes;
using DataTypes.Enums;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS.ExcelImport
{
    public class ResolveConflictDecision
    {
        public XLSTypes NameOfTrait { get; set; }
        public XLS_MERGE_TYPES Decision { get; set; }
        public bool IsUsedInAllNextConflict { get; set; }
        public object Value { get; set; }
    }

    public class Variance
    {
        public XLSTypes NameOfTrait { get; set; }
        public object ValueFromXLS { get; set; }
        public object ValueFromDataBase { get; set; }
    }
}
