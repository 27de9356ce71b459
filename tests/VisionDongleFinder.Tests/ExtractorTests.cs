/*
 * Tests the packed extractor in three ways: extracting the built program files into a chosen
 * folder through the extractor program's Main, unpacking a hand-made archive through
 * ExtractContent.ExtractFileContent, and running the extractor as its own process. In that last
 * mode it unpacks into the temporary folder, writes a hash file, starts the program and removes
 * the folder after the program ends. Extracted files are compared with the copies in the test
 * output folder by a Base64 SHA-256 hash, the same form the manifest and hash file carry.
 * Fixture.CloseDialogs closes every dialog a run opens and returns the titles, so each case
 * asserts which messages appeared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ZensaLor.CompiledExtractor;
using Xunit;

namespace VisionDongleFinder.Tests
{
    public class ExtractorTests
    {
        /// <summary>
        /// The test run's output folder, whose built files the first test compares with what was
        /// extracted.
        /// </summary>
        private static readonly string m_strBin = AppDomain.CurrentDomain.BaseDirectory;

        private static string Sha256(string strFile)
        {
            using (SHA256 oHash = SHA256.Create())
                return Convert.ToBase64String(oHash.ComputeHash(File.ReadAllBytes(strFile)));
        }

        /// <summary>
        /// This only builds a unique path; nothing here creates it, so the extractor must create
        /// the target itself.
        /// </summary>
        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "VisionDongleFinder.Tests", Guid.NewGuid().ToString());
        }

        /// <summary>An archive held in memory, for the extractor's error paths.</summary>
        private class MemoryArchive : Assembly
        {
            public Dictionary<string, byte[]> Resources = new Dictionary<string, byte[]>();

            /// <summary>
            /// A missing name gives null, which is how the empty archive in the second test becomes
            /// unreadable.
            /// </summary>
            public override Stream GetManifestResourceStream(string strName)
            {
                return Resources.ContainsKey(strName) ? new MemoryStream(Resources[strName]) : null;
            }
        }

        [Fact]
        public void Extract_UnpacksEveryPackedFileWithItsHashAndTime_AndStartsNothing()
        {
            string strTarget = NewFolder();
            List<string> aDialogs = Fixture.CloseDialogs(() => ZensaLor.CompiledExtractor.Program.Main(new[] { "-archive:extract", strTarget, "-archive:quiet" }));

            Assert.Empty(aDialogs);
            string[] aNames = Directory.GetFiles(strTarget).Select(Path.GetFileName).ToArray();
            Assert.Contains("VisionDongleFinder.exe", aNames);
            Assert.Contains("VisionDongleFinder.exe.config", aNames);
            Assert.Contains("hasp_net_windows.dll", aNames);
            Assert.Contains("hlvdd.dll", aNames);
            Assert.DoesNotContain("VisionDongleFinder.exe.hash", aNames);
            // Each extracted file that also exists in the output folder, except .config files,
            // must match it by hash and keep its last write time to within one millisecond.
            foreach (string strName in aNames.Where(n => File.Exists(Path.Combine(m_strBin, n)) && !n.EndsWith(".config")))
            {
                Assert.Equal(Sha256(Path.Combine(m_strBin, strName)), Sha256(Path.Combine(strTarget, strName)));
                TimeSpan oDifference = File.GetLastWriteTime(Path.Combine(m_strBin, strName)) - File.GetLastWriteTime(Path.Combine(strTarget, strName));
                Assert.True(Math.Abs(oDifference.TotalMilliseconds) < 1);
            }

            // Without -archive:quiet the same extract opens two dialogs with the same caption.
            aDialogs = Fixture.CloseDialogs(() => ZensaLor.CompiledExtractor.Program.Main(new[] { "-archive:extract", NewFolder() }));
            Assert.Equal(new[] { "ZensaLor Dongle Finder", "ZensaLor Dongle Finder" }, aDialogs);
        }

        [Fact]
        public void Extract_CreatesTheSubfolders_DeletesAFileWhoseHashDoesNotMatch_AndAnUnreadableArchiveFails()
        {
            MemoryArchive oArchive = new MemoryArchive();
            // Each text resource holds its own name, so the returned value shows which resource
            // was read.
            foreach (string strName in new[] { "DialogCaption", "DialogMessageIntro", "DialogMessageSuccess", "ExecuteFile" })
                oArchive.Resources[strName] = Encoding.UTF8.GetBytes(strName);
            string strHash;
            using (SHA256 oHash = SHA256.Create())
                strHash = Convert.ToBase64String(oHash.ComputeHash(Encoding.UTF8.GetBytes("hello")));
            // This is one manifest entry of five lines: the relative path, the length of "hello",
            // another number, the ticks of the file time and the Base64 hash. The path sub/a.txt
            // makes the extractor create the subfolder.
            oArchive.Resources["FileResourceMaster"] = Encoding.UTF8.GetBytes("sub/a.txt\n5\n25\n" + new DateTime(2020, 1, 1).Ticks + "\n" + strHash + "\n");
            MemoryStream oPacked = new MemoryStream();
            // The GZipStream is disposed before ToArray so the compressed data in the buffer is
            // complete.
            using (GZipStream oZip = new GZipStream(oPacked, CompressionMode.Compress))
                oZip.Write(Encoding.UTF8.GetBytes("hello"), 0, 5);
            oArchive.Resources["FileResource0"] = oPacked.ToArray();
            string strTarget = NewFolder();
            string strHashInfo = null, strResult = null;

            List<string> aDialogs = Fixture.CloseDialogs(() => strResult = ExtractContent.ExtractFileContent(oArchive, true, strTarget, out strHashInfo));
            Assert.Empty(aDialogs);
            Assert.Equal("ExecuteFile", strResult);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(strTarget, "sub", "a.txt")));

            // The content is the same but the hash line no longer matches, so the unpacked file is
            // deleted, the result is empty and two error dialogs appear.
            oArchive.Resources["FileResourceMaster"] = Encoding.UTF8.GetBytes("a.txt\n5\n25\n" + new DateTime(2020, 1, 1).Ticks + "\nnot the hash\n");
            strTarget = NewFolder();
            aDialogs = Fixture.CloseDialogs(() => strResult = ExtractContent.ExtractFileContent(oArchive, true, strTarget, out strHashInfo));

            Assert.Equal("", strResult);
            Assert.False(File.Exists(Path.Combine(strTarget, "a.txt")));
            Assert.Equal(new[] { "Processing Error", "Processing Error" }, aDialogs);

            aDialogs = Fixture.CloseDialogs(() => strResult = ExtractContent.ExtractFileContent(new MemoryArchive(), true, NewFolder(), out strHashInfo));
            Assert.Equal("", strResult);
            Assert.Equal(new[] { "Processing Error" }, aDialogs);
        }

        [Fact]
        public void Start_UnpacksIntoTemp_WritesTheHashFile_RunsTheProgram_ThenDeletesTheFolder()
        {
            // Use runs before the ProcessStartInfo is built. Its environment is copied from this
            // process, so the child sees the key file variables.
            Fixture.Use(Fixture.HaspKeys, Fixture.Hardlocks);
            string strTemp = NewFolder();
            Directory.CreateDirectory(strTemp);
            ProcessStartInfo oStart = new ProcessStartInfo("mono", "\"" + Path.Combine(m_strBin, "ZensaLor.CompiledExtractor.exe") + "\" -archive:quiet --for-the-program");
            oStart.UseShellExecute = false;
            // Pointing TMPDIR at a fresh folder puts the child's temporary folder where the test
            // can find it and later see it removed.
            oStart.EnvironmentVariables["TMPDIR"] = strTemp;

            using (Process oExtractor = Process.Start(oStart))
            {
                string strHashFile = null;
                // Polls up to 600 times at 100 ms, about 60 seconds. The sleep sits in the loop
                // step, so the first check runs at once.
                for (int i = 0; i < 600 && strHashFile == null; i++, Thread.Sleep(100))
                    strHashFile = Directory.GetFiles(strTemp, "VisionDongleFinder.exe.hash", SearchOption.AllDirectories).FirstOrDefault();
                Assert.NotNull(strHashFile);
                string strFolder = Path.GetDirectoryName(strHashFile);
                Assert.StartsWith("ZensaLorExtractor_", Path.GetFileName(strFolder));
                string[] aLines = File.ReadAllLines(strHashFile);
                Assert.Contains(Path.Combine(strFolder, "VisionDongleFinder.exe"), aLines);
                // The hash file alternates a full path and its Base64 hash, and each pair is
                // checked against the file on disk.
                for (int i = 0; i < aLines.Length; i += 2)
                    Assert.Equal(Sha256(aLines[i]), aLines[i + 1]);

                Thread.Sleep(2000);
                Assert.False(oExtractor.HasExited);
                // pkill returns 0 only when a process matched, here the program started from the
                // extracted folder. Once it ends, the extractor must exit within 30 seconds and
                // delete that folder.
                Process oKill = Process.Start("pkill", "-f \"" + strFolder + "/VisionDongleFinder.exe --for-the-program\"");
                oKill.WaitForExit();
                Assert.Equal(0, oKill.ExitCode);
                Assert.True(oExtractor.WaitForExit(30000));
                Assert.False(Directory.Exists(strFolder));
            }
        }
    }
}
