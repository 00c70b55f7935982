namespace DataTypes.MeterDatabaseSchemaTypes
{
    /// <summary>
    /// Columns of the Tree table in the meter's client file.
    /// </summary>
    public enum METER_TREE_TYPES
    {
        TREk_1_ID,
        TRE_ParentID,
        TRE_ShortName,
        TRE_ElementType,
        TRE_Index,
        TRE_Name,
        TRE_State
    }
}
