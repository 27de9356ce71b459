/*
 * UI tests drive the main window, the details dialog and the about box through their controls,
 * finding controls by name with Fixture.Find and reading the visible text, the log file and the
 * dialogs shown. Each test first loads scan data with Fixture.Use, whose first string is HASP key
 * XML and whose second is the Hardlock data, so the window sees a known set of dongles. Dialogs
 * the window opens are closed by running the action inside Fixture.CloseDialogs, which returns a
 * list naming what was shown so the tests can assert on it.
 */
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VisionDongleFinder.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Creates the window inside CloseDialogs because the constructor can pop up notices (the
        /// start test expects two), then shows it before any menu is clicked.
        /// </summary>
        private static frmMain Open()
        {
            frmMain frm = null;
            Fixture.CloseDialogs(() => frm = new frmMain());
            frm.Show();
            return frm;
        }

        private static void Click(frmMain frm, string strMenu, string strItem)
        {
            // Single throws if the menu or item text is missing or appears twice, so a renamed
            // menu entry fails the test here instead of clicking nothing.
            ToolStripMenuItem tsiMenu = (ToolStripMenuItem)frm.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == strMenu);
            tsiMenu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == strItem).PerformClick();
        }

        private static string Status(frmMain frm)
        {
            // The first item of the status strip carries the scan result text, e.g. "6 Dongles
            // found".
            return Fixture.Find<StatusStrip>(frm, "statusStrip1").Items[0].Text;
        }

        [Fact]
        public void Start_BeginsTheLogWithTheVersion_NamesMissingLibraries_AndWarnsOfAnOldDriver()
        {
            // Lowering the licence manager version from 16.2 to 13.9 makes the driver check fail,
            // which adds the outdated-driver line at the end of the log.
            Fixture.Use(Fixture.HaspKeys.Replace("version='16.2'", "version='13.9'"), Fixture.Hardlocks);
            // Writes an entry before the window exists so the test can prove the constructor
            // starts a fresh log rather than appending.
            HelpHandler.WriteToLogfile("an earlier run");

            List<string> aDialogs = Fixture.CloseDialogs(() => new frmMain().Dispose());

            string[] aLog = File.ReadAllLines(Fixture.LogFile);
            // The expected version comes from the built assembly's ProductVersion, so the test
            // follows whatever version the build stamps.
            string strVersion = FileVersionInfo.GetVersionInfo(typeof(frmMain).Assembly.Location).ProductVersion;
            Assert.EndsWith("Vision Dongle Finder Version " + strVersion, aLog[0]);
            Assert.DoesNotContain(aLog, l => l.Contains("an earlier run"));
            // Each library must be reported as not found exactly when it is absent from the
            // startup folder; a present DLL must produce no such line.
            foreach (string strDll in new[] { "msvcr71.dll", "hasp_net_windows.dll", "hasp_windows_67635.dll", "hlvdd.dll" })
                Assert.Equal(!File.Exists(Path.Combine(Application.StartupPath, strDll)), aLog.Any(l => l.EndsWith(strDll + " not found.")));
            Assert.EndsWith("Driver possibly outdated.", aLog.Last());
            // Two information notices are expected during construction; their wording is not
            // checked.
            Assert.Equal(new[] { "Information", "Information" }, aDialogs);
        }

        [Fact]
        public void Scan_StacksOnePanelPerDongle_CountsThem_AndEnablesExport()
        {
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            using (frmMain frm = Open())
            {
                Click(frm, "Menu", "Scan for Dongle");

                Assert.Equal("6 Dongles found", Status(frm));
                List<pnLicencePanel> aPanels = Fixture.Find<Panel>(frm, "pnDongle").Controls.OfType<pnLicencePanel>().ToList();
                Assert.Equal(6, aPanels.Count);
                // Panels are stacked 102 pixels apart starting at 2, so the sixth sits at 2 + 5 ×
                // 102 = 512.
                Assert.Equal(new[] { 2, 104, 206, 308, 410, 512 }, aPanels.Select(p => p.Top));
                // The second top-level menu item, the export menu per the test name, is enabled
                // once dongles were found.
                Assert.True(frm.MainMenuStrip.Items[1].Enabled);
                Assert.Contains("Scan HaspHL V2/3 End", File.ReadAllText(Fixture.LogFile));

                // An empty key list and no Hardlocks make the same command report no dongles and
                // disable that item again.
                Fixture.Use("<hasp_keys/>", "");
                Click(frm, "Menu", "Scan for Dongle");
                Assert.Equal("No dongles found", Status(frm));
                Assert.False(frm.MainMenuStrip.Items[1].Enabled);
            }
        }

        [Fact]
        public void PanelRescan_RunsTheWholeScanAgain()
        {
            // The first scan sees only the HASP keys; Hardlocks are added afterwards, so six
            // dongles can only appear if the rescan runs the full scan.
            Fixture.Use(Fixture.HaspKeys, "");
            using (frmMain frm = Open())
            {
                Click(frm, "Menu", "Scan for Dongle");
                Panel pnDongle = Fixture.Find<Panel>(frm, "pnDongle");
                pnLicencePanel oOld = pnDongle.Controls.OfType<pnLicencePanel>().First();

                Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
                Fixture.Find<Button>(oOld, "btnRescan").PerformClick();

                Assert.Equal("6 Dongles found", Status(frm));
                // The old panel object is gone and the container holds exactly six controls, so a
                // rescan replaces the panels instead of adding to them.
                Assert.DoesNotContain(oOld, pnDongle.Controls.Cast<Control>());
                Assert.Equal(6, pnDongle.Controls.Count);
            }
        }

        [Fact]
        public void PanelDetails_OpensTheGridWithThatDonglesData()
        {
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            using (frmMain frm = Open())
            {
                Click(frm, "Menu", "Scan for Dongle");
                // Panels are named after the dongle serial, so "22477" picks the Hardlock whose
                // LocalDongle is false.
                pnLicencePanel oPanel = Fixture.Find<pnLicencePanel>(frm, "22477");
                DataTable oTable = null;

                // The second callback receives the opened form before it is closed, so the grid's
                // DataSource can be captured while still bound.
                List<string> aDialogs = Fixture.CloseDialogs(() => Fixture.Find<Button>(oPanel, "btnDetails").PerformClick(),
                    f => oTable = (DataTable)Fixture.Find<DataGridView>(f, "dgvDongleDetails").DataSource);

                Assert.Equal(new[] { "frmDetails" }, aDialogs);
                // Row 0 holds this dongle's data; a non-local Hardlock shows "n.a." as its server
                // address.
                Assert.Equal("Hardlock", oTable.Rows[0]["DongleType"]);
                Assert.Equal(3002, oTable.Rows[0]["LicenceId"]);
                Assert.Equal(false, oTable.Rows[0]["LocalDongle"]);
                Assert.Equal("n.a.", oTable.Rows[0]["ServerIP"]);
            }
        }

        [Fact]
        public void About_ShowsTheLogoAndTheBuiltVersion()
        {
            using (frmAbout frm = new frmAbout())
            {
                string strVersion = FileVersionInfo.GetVersionInfo(typeof(frmMain).Assembly.Location).ProductVersion;
                // The about box must show the same ProductVersion as the main assembly and carry a
                // background image on panel1.
                Assert.Equal(strVersion, Fixture.Find<Label>(frm, "lblVersionText").Text);
                Assert.NotNull(Fixture.Find<Panel>(frm, "panel1").BackgroundImage);
            }
        }
    }
}
