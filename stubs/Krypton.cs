// Stand-in for the few classes of the Krypton toolkit (ComponentFactory.Krypton.Toolkit) that the
// meter reader's forms take; the toolkit is not served by a package registry. It carries the
// palette choice and the button texts that the Reader5 stand-in shows.
using System.ComponentModel;

namespace ComponentFactory.Krypton.Toolkit
{
    public enum PaletteModeManager
    {
        Office2010Black
    }

    public class KryptonManager : Component
    {
        public PaletteModeManager GlobalPaletteMode { get; set; }

        public GlobalStrings GlobalStrings { get; } = new GlobalStrings();
    }

    /// <summary>
    /// Texts of the standard buttons.
    /// </summary>
    public class GlobalStrings
    {
        public string Abort { get; set; } = "Abort";
        public string OK { get; set; } = "OK";
        public string Cancel { get; set; } = "Cancel";
        public string Retry { get; set; } = "Retry";
        public string Yes { get; set; } = "Yes";
        public string No { get; set; } = "No";
        public string Today { get; set; } = "Today";
    }
}
