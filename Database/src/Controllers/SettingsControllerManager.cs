using Database.Controllers.Settings;

namespace Database.Controllers
{
    /// <summary>
    /// The controllers of the configuration database, Configuration.db.
    /// </summary>
    public class SettingsControllerManager
    {
        public SettingControllers SettingControllers { get; } = new SettingControllers();
        public PersonControllers PersonControllers { get; } = new PersonControllers();
        public MeterControllers MeterControllers { get; } = new MeterControllers();
    }
}
