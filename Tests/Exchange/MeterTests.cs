/*
 * Sends a client exported from the database to the meter folder through the sender window, then
 * reads it back through the reader window, checking that the bytes come back unchanged. The
 * constructor clears ReaderSettings.MeterFolder so that the file found there can only come from
 * this run. ShowAndConfirm drives each dialog by pressing its accept button as soon as it is
 * shown. The reader window's closing handler is hooked up by reflection, so that
 * TelbetorReaderLoader's static results are filled as they would be in the program.
 */
using ComponentFactory.Krypton.Toolkit;
using MVVM.DataProviders.TelbetorReader;
using Reader5;
using Reader5.OdczytZMiernika;
using Reader5.SendStructure;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Tests.Exchange
{
    /// <summary>
    /// SendData and LoadData own their dialogs through a hidden WPF window, which Mono lacks; the
    /// tests build the same dialogs as they do and press OK.
    /// </summary>
    public class MeterTests
    {
        public MeterTests()
        {
            TestFolder.Reset();
            if (Directory.Exists(ReaderSettings.MeterFolder))
                Directory.Delete(ReaderSettings.MeterFolder, true);
        }

        /// <summary>
        /// The Shown handler clicks the AcceptButton, so ShowDialog returns without a user. A form
        /// without an AcceptButton throws a NullReferenceException here.
        /// </summary>
        private static void ShowAndConfirm(Form form)
        {
            form.Shown += (s, e) => form.AcceptButton.PerformClick();
            form.ShowDialog();
        }

        [Fact]
        public void AStructureSentLandsInTheMeterAndIsReadBack()
        {
            ExchangeData.CreateClient();
            Directory.CreateDirectory(TestFolder.Root);
            // The name "ACME_1" is given to SenderForm as the target name below, and the same name
            // is expected both in the meter folder and in the read output.
            string sent = Path.Combine(TestFolder.Root, "ACME_1.client");
            var export = new ExportDataFromDatabaseToClient();
            Assert.True(export.ExportClient(sent));
            var language = new TelbetorReaderLang().GetLang();

            ShowAndConfirm(new SenderForm(new KryptonManager(), language, new Dictionary<string, string> { { sent, "ACME_1" } },
                new ReaderSettings { DefaultOutputDirectory = Path.GetTempPath() }));
            // The sender is expected to write the file into the meter folder under its target name
            // plus ".client". The format check proves that the file arrived whole.
            string inMeter = Path.Combine(ReaderSettings.MeterFolder, "ACME_1.client");
            Assert.True(new CorrectClientFormatImport(inMeter).CheckIsDbFormatCorrect());

            string output = Path.Combine(TestFolder.Root, "read");
            Directory.CreateDirectory(output);
            // The pin getter and setter are TelbetorReaderLoader's own, so the read runs with the
            // same pin as the program would use.
            var read = new frmReadFromMeter(new KryptonManager(), language, TelbetorReaderLoader.GetPatPin, null, new ReaderSettings { DefaultOutputDirectory = output })
            {
                SetPinDelegate = TelbetorReaderLoader.SetPatPin
            };
            // ReaderWindow_FormClosing is private and static, so it is looked up by name. If it is
            // renamed, GetMethod returns null and the next line throws.
            var closing = typeof(TelbetorReaderLoader).GetMethod("ReaderWindow_FormClosing", BindingFlags.NonPublic | BindingFlags.Static);
            read.FormClosing += (FormClosingEventHandler)closing.CreateDelegate(typeof(FormClosingEventHandler));
            ShowAndConfirm(read);

            // These static results are set by the closing handler hooked up above; without it,
            // they would not reflect this read.
            Assert.True(TelbetorReaderLoader.IsNewDataLoaded);
            Assert.Equal(new[] { Path.Combine(output, "ACME_1.client") }, TelbetorReaderLoader.RetrivedFiles);
            // A byte-for-byte comparison of the sent file and the retrieved file proves the round
            // trip through the meter folder.
            Assert.Equal(File.ReadAllBytes(sent), File.ReadAllBytes(TelbetorReaderLoader.RetrivedFiles[0]));
        }
    }
}
