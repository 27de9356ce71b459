/*
 * Tests run the dongle managers directly against the key data loaded with Fixture.Use, checking
 * which dongles each scan finds and how they report product, licence, port and expiry.
 * HaspHLManager.GetDongles and HardlockManager.GetDongles take two flags, local then network, and
 * return dongles keyed by serial; the tests show each flag keeps only its own reach. VisionManager
 * ties the managers together: StartScan fills DongleList according to the settings, and
 * DisplayDongles turns that list into stacked pnLicencePanel controls and builds ExportText from
 * their texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VisionDongleFinder.Properties;
using Xunit;

namespace VisionDongleFinder.Tests
{
    public class ScanTests
    {
        [Fact]
        public void HaspScan_FindsEachKeyFamily()
        {
            Fixture.Use(Fixture.HaspKeys, "");
            // Both flags set, so all four HASP key families come back, keyed by serial.
            Dictionary<ulong, Dongle> aDongles = new HaspHLManager().GetDongles(true, true);

            Assert.Equal(new ulong[] { 1001, 1002, 1003, 1004 }, aDongles.Keys.OrderBy(k => k));

            // Key 1001 is an HL V3 whose expiry prints as "unlimited".
            Dongle oHL = aDongles[1001];
            Assert.IsType<HaspHLV3>(oHL);
            Assert.Equal((ushort)VisionManager.Product.ANALYZER_2_PROFESSIONAL, oHL.ProductId);
            Assert.Equal(4711, oHL.LicenceId);
            Assert.Equal("unlimited", oHL.GetExpirationTimeString());

            Dongle oV2 = aDongles[1002];
            Assert.IsType<HaspHLV2>(oV2);
            Assert.Equal(2.16f, oV2.Version);
            // The V2 expiry is seconds since 1970-01-01, so 2000000000 is turned into a date and
            // printed in the current culture's short date format.
            Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(2000000000).ToShortDateString(), oV2.GetExpirationTimeString());

            Dongle oNet = aDongles[1003];
            // Key 1003 sits behind a licence server, so it is not local and carries the server
            // name and a per-feature seat count, here 10 for Analyzer 2.
            Assert.False(oNet.LocalDongle);
            Assert.Equal("dongle-server", oNet.ServerIP);
            Assert.Equal(10, oNet.NetMaxUser[VisionManager.Feature.ANALYZER_2]);

            Dongle oSRM = aDongles[1004];
            Assert.Equal((ushort)VisionManager.Product.ANALYZER_SRM, oSRM.ProductId);
            Assert.Equal("Sentinel HASP", oSRM.DongleTypeAsString());
            Assert.Equal("Local / USB", oSRM.GetPort());
            // Key 1004's expiry prints as "unknown", distinct from the "unlimited" of 1001.
            Assert.Equal("unknown", oSRM.GetExpirationTimeString());
        }

        [Fact]
        public void HaspScan_KeepsOnlyTheChosenReach_AndShiftsAnalyzer2Once()
        {
            Fixture.Use(Fixture.HaspKeys, "");
            HaspHLManager oManager = new HaspHLManager();

            // Local only drops the network key 1003; network only keeps just 1003.
            Assert.Equal(new ulong[] { 1001, 1002, 1004 }, oManager.GetDongles(true, false).Keys.OrderBy(k => k));
            Dictionary<ulong, Dongle> aNetwork = oManager.GetDongles(false, true);
            Assert.Equal(new ulong[] { 1003 }, aNetwork.Keys);

            HaspAbstract oNet = (HaspAbstract)aNetwork[1003];
            // After UpdateAnalyzer2Products the network key reports ANALYZER_2_NETWORK as its
            // product id.
            oNet.UpdateAnalyzer2Products();
            Assert.Equal((ushort)VisionManager.Product.ANALYZER_2_NETWORK, oNet.ProductId);
        }

        [Fact]
        public void HaspExpiry_PastDateIsExpiredUnlessAFullLicenceIsHeld()
        {
            // Both keys expire at 86400 seconds, one day after 1970, so the date is long past; key
            // 1 with only prognum 1 is expired, while key 2's extra prognum 9 makes it count as
            // unlimited.
            Fixture.Use("<hasp_keys>" +
                "<hasp id='1' type='HASP' expirationdate='86400'><prognum id='1' /></hasp>" +
                "<hasp id='2' type='HASP' expirationdate='86400'><prognum id='2' /><prognum id='9' /></hasp>" +
                "</hasp_keys>", "");
            Dictionary<ulong, Dongle> aDongles = new HaspHLManager().GetDongles(true, true);

            Assert.Equal("expired", aDongles[1].GetExpirationTimeString());
            Assert.Equal("unlimited", aDongles[2].GetExpirationTimeString());
        }

        [Fact]
        public void CheckDriver_NeedsALocalLicenceManagerOf14OrLater()
        {
            Fixture.Use(Fixture.HaspKeys, "");
            Assert.True(HaspHLManager.CheckDriver());

            // The standard key data passes the check, but a manager entry with an ip attribute
            // fails it even at version 16.2.
            Fixture.Use("<hasp_keys><license_manager ip='10.0.0.7' version='16.2' /></hasp_keys>", "");
            Assert.False(HaspHLManager.CheckDriver());
        }

        [Fact]
        public void HardlockScan_KeepsTheKeysThatAnswer()
        {
            Fixture.Use("<hasp_keys/>", Fixture.Hardlocks);
            Dictionary<ulong, Dongle> aDongles = new HardlockManager().GetDongles(true, true);

            // The Hardlock scan yields exactly 22475 and 22477; the first is local on USB with
            // licence 3001, the second is not local and reports port 0x0378.
            Assert.Equal(new ulong[] { 22475, 22477 }, aDongles.Keys.OrderBy(k => k));
            Dongle oLocal = aDongles[22475];
            Assert.Equal((ushort)VisionManager.Product.ANALYZER_PROFESSIONAL, oLocal.ProductId);
            Assert.Equal("USB", oLocal.GetPort());
            Assert.Equal(3001, oLocal.LicenceId);
            Assert.True(oLocal.LocalDongle);

            Dongle oServer = aDongles[22477];
            Assert.Equal((ushort)VisionManager.Product.ANALYZER_NETWORK, oServer.ProductId);
            Assert.Equal("0x0378", oServer.GetPort());
            Assert.False(oServer.LocalDongle);
        }

        [Fact]
        public void HardlockScan_AccessModeFollowsTheSettings()
        {
            Fixture.Use("<hasp_keys/>", Fixture.Hardlocks);
            // The settings flags bRemote and bLocal are changed between the two scans, and each
            // scan is expected to return only the key of its own reach.
            Settings.Default.bRemote = false;
            Assert.Equal(new ulong[] { 22475 }, new HardlockManager().GetDongles(true, false).Keys);

            Settings.Default.bRemote = true;
            Settings.Default.bLocal = false;
            Assert.Equal(new ulong[] { 22477 }, new HardlockManager().GetDongles(false, true).Keys);
        }

        [Fact]
        public void Settings_ABoxIsWrittenBack_AndSteersTheNextScan()
        {
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            using (frmConfiguration frm = new frmConfiguration())
            {
                CheckBox cbxHaspHL = Fixture.Find<CheckBox>(frm, "cbxHaspHL");
                Assert.True(cbxHaspHL.Checked);
                // Unchecking the box is written into Settings.Default by the time the form is
                // disposed.
                cbxHaspHL.Checked = false;
            }
            Assert.False(Settings.Default.bHaspHL);

            VisionManager oManager = new VisionManager();
            oManager.StartScan();
            // After two scans with HASP turned off, DongleList holds just the two Hardlocks, so
            // the setting skips the HASP keys on every scan.
            oManager.StartScan();
            Assert.Equal(new ulong[] { 22475, 22477 }, oManager.DongleList.Keys.OrderBy(k => k));
        }

        [Fact]
        public void Settings_AllOfAGroupOff_GivesTheNoticeAndNoScan()
        {
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            // With both scan types off, StartScan shows one information notice and leaves
            // DongleList empty.
            Settings.Default.bHaspHL = Settings.Default.bHardlock = false;
            VisionManager oManager = new VisionManager();

            List<string> aDialogs = Fixture.CloseDialogs(oManager.StartScan);

            Assert.Equal(new[] { "Information" }, aDialogs);
            Assert.Empty(oManager.DongleList);
        }

        [Fact]
        public void DisplayDongles_StacksThePanels_AndNumbersTheirTextsForTheExport()
        {
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            VisionManager oManager = new VisionManager();
            oManager.StartScan();
            Panel pnMain = new Panel();
            object oRescanSender = null;

            // The handler passed here is wired to each panel's rescan button; clicking it passes
            // the panel itself as sender.
            oManager.DisplayDongles(pnMain, (s, e) => oRescanSender = s);

            List<pnLicencePanel> aPanels = pnMain.Controls.OfType<pnLicencePanel>().ToList();
            Assert.Equal(new[] { 2, 104 }, aPanels.Take(2).Select(p => p.Top));
            List<Dongle> aDongles = oManager.DongleList.Values.ToList();
            // ExportText is each panel's text in DongleList order, preceded by its 1-based number
            // on its own line and followed by an empty line.
            string strExpected = string.Concat(aPanels.Select((p, i) =>
                (i + 1) + Environment.NewLine + p.GetPanelText(aDongles[i]) + Environment.NewLine + Environment.NewLine));
            Assert.Equal(strExpected, oManager.ExportText);

            // The network key's text names the licence, its seat count and an embedded C2V XML
            // block.
            string strNetwork = aPanels.Single(p => p.Name == "1003").GetPanelText(oManager.DongleList[1003]);
            Assert.Contains("Licence: Analyzer 2 Network", strNetwork);
            Assert.Contains("Analyzer 2 seats: 10", strNetwork);
            Assert.Contains("C2V: <?xml", strNetwork);
            string strHardlock = aPanels.Single(p => p.Name == "22475").GetPanelText(oManager.DongleList[22475]);
            // A Hardlock's text is exactly four lines: licence, type, port and licence ID.
            Assert.Equal("Licence: Analyzer Professional\r\nType: Hardlock\r\nPort: USB\r\nLicence ID: 3001".Replace("\r\n", Environment.NewLine), strHardlock);
            // Key 1004 prints "not applicable" for its licence ID.
            Assert.Contains("Licence ID: not applicable", aPanels.Single(p => p.Name == "1004").GetPanelText(oManager.DongleList[1004]));

            Fixture.Find<Button>(aPanels[0], "btnRescan").PerformClick();
            Assert.Same(aPanels[0], oRescanSender);
        }
    }
}
