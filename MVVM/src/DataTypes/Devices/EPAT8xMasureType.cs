namespace DataTypes.Devices
{
    /// <summary>
    /// The "measureType" of a measurement in a meter's procedure report; MeasureGenerator parses
    /// the text by member name, so the names are the report's own words.
    /// </summary>
    public enum EPAT8xMasureType
    {
        PEARTH,
        RISO,
        RISOLWN,
        RISOWPE,
        RCD,
        PRCD,
        IdeltaX,
        ISUB,
        IP,
        IPE,
        IEC,
        IL,
        VISUAL,
        POWER,
        PELV,
        It,
        UPEAK,
        URMS,
        ICLAMP
    }
}
