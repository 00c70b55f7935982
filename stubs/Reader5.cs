// Stand-in for Reader5, the meter reader library, which no package registry serves. The meter is
// a folder: the appSettings key "MeterFolder" names it (by default Reader5/Meter in the local
// application data). Reading offers the files in that folder and copies the chosen ones to the
// output folder; sending copies the given files into it.
using ComponentFactory.Krypton.Toolkit;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Reader5
{
    public class ReaderSettings
    {
        public enum DetectionType { MODEL_LIST, MODEL_AND_GROUP_LIST }

        public enum MeterGroup { PAT, MPI }

        public enum MeterModel
        {
            G_EWA, G_GBG, G_REA_1, C_EWA, C_GBC, C_REA, A_EWA_3, A_GBA, A_REA_3, B_EWA_3, B_GBA_3, B_REA_3,
            M_MIC_mk3, M_MIC_Basic, M_MIC_Pro, M_PAT_2, M_PAT_1, M_INS, M_PAT, M_TST_1, S_CAE, S_CAT_WIN, S_RCD_055, S_RCD_200
        }

        public DetectionType SearchType { get; set; }
        public List<MeterGroup> SearchGroup { get; set; }
        public List<MeterModel> SearchList { get; set; }
        public string DefaultOutputDirectory { get; set; }

        /// <summary>
        /// The folder that stands for the meter.
        /// </summary>
        public static string MeterFolder
        {
            get
            {
                return ConfigurationManager.AppSettings["MeterFolder"]
                    ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Reader5", "Meter");
            }
        }
    }

    /// <summary>
    /// A dialog with the list of files, the meter's PIN and OK / Cancel.
    /// </summary>
    public class ReaderForm : Form
    {
        public delegate string CallbackDelegate(string serialNumber);
        public delegate void SetterDelegate(string serialNumber, string pin);

        protected readonly ReaderSettings Settings;
        protected readonly CheckedListBox FileList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly TextBox _pin = new TextBox { Dock = DockStyle.Bottom };

        protected ReaderForm(KryptonManager manager, ReaderSettings settings, string title)
        {
            Settings = settings;
            Text = title;
            Width = 420;
            Height = 320;
            var ok = new Button { Text = manager.GlobalStrings.OK, Dock = DockStyle.Right, DialogResult = DialogResult.OK };
            var cancel = new Button { Text = manager.GlobalStrings.Cancel, Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(FileList);
            Controls.Add(_pin);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (s, e) => _pin.Text = GetPinDelegate?.Invoke(SerialNumber) ?? string.Empty;
        }

        public CallbackDelegate GetPinDelegate { get; set; }
        public SetterDelegate SetPinDelegate { get; set; }

        /// <summary>
        /// The meter's serial number: the name of its folder.
        /// </summary>
        protected string SerialNumber => new DirectoryInfo(ReaderSettings.MeterFolder).Name;

        /// <summary>
        /// OK transfers the files before the closing is reported to the form's owner.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
                Transfer();
            base.OnFormClosing(e);
        }

        private void Transfer()
        {
            Directory.CreateDirectory(ReaderSettings.MeterFolder);
            if (_pin.Text != string.Empty)
                SetPinDelegate?.Invoke(SerialNumber, _pin.Text);
            OnTransfer();
        }

        protected virtual void OnTransfer()
        {
        }
    }
}

namespace Reader5.OdczytZMiernika
{
    /// <summary>
    /// Reads files from the meter: all of them are checked at first.
    /// </summary>
    public class frmReadFromMeter : ReaderForm
    {
        public frmReadFromMeter(KryptonManager manager, string language, CallbackDelegate getPin, string[] extensions, ReaderSettings settings)
            : base(manager, settings, "Meter " + language)
        {
            GetPinDelegate = getPin;
            if (Directory.Exists(ReaderSettings.MeterFolder))
            {
                foreach (string file in Directory.GetFiles(ReaderSettings.MeterFolder).OrderBy(x => x))
                {
                    if (extensions == null || extensions.Any(x => file.EndsWith(x)))
                        FileList.Items.Add(Path.GetFileName(file), true);
                }
            }
        }

        /// <summary>
        /// Paths of the files copied from the meter; empty until OK is pressed.
        /// </summary>
        public List<string> RetrievedFiles { get; private set; } = new List<string>();

        protected override void OnTransfer()
        {
            string output = Settings.DefaultOutputDirectory ?? Path.GetTempPath();
            foreach (string name in FileList.CheckedItems)
            {
                string target = Path.Combine(output, name);
                File.Copy(Path.Combine(ReaderSettings.MeterFolder, name), target, true);
                RetrievedFiles.Add(target);
            }
        }
    }
}

namespace Reader5.SendStructure
{
    /// <summary>
    /// Sends files to the meter: each key is a file's path, its value the name it gets there.
    /// </summary>
    public class SenderForm : ReaderForm
    {
        private readonly Dictionary<string, string> _files;

        public SenderForm(KryptonManager manager, string language, Dictionary<string, string> files, ReaderSettings settings)
            : base(manager, settings, "Meter " + language)
        {
            _files = files;
            foreach (var file in files)
                FileList.Items.Add(file.Value, true);
        }

        protected override void OnTransfer()
        {
            foreach (var file in _files.Where(x => FileList.CheckedItems.Contains(x.Value)))
                File.Copy(file.Key, Path.Combine(ReaderSettings.MeterFolder, file.Value + Path.GetExtension(file.Key)), true);
        }
    }
}
