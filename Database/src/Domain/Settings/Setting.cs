namespace Domain.Settings
{
    /// <summary>
    /// A setting of the program; Key is the name of a SETTING_TYPES member.
    /// </summary>
    public class Setting
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
