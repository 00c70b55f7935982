namespace DataTypes
{
    /// <summary>
    /// Which side of a difference between an imported sheet and the database is kept.
    /// </summary>
    public enum XLS_MERGE_TYPES
    {
        NO,
        DATABASE,
        XLS
    }
}
