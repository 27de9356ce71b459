/*
 * Shared setup for the tests: key data for the HASP and hardlock libraries, a call that points
 * both at it and turns all settings on, the log file path, and a helper that runs a job while
 * closing each modal window it opens. The assembly attribute below runs tests one at a time, since
 * they share process-wide environment variables, the settings, the temporary folder and the log
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VisionDongleFinder.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisionDongleFinder.Tests
{
    /// <summary>Key files for the stand-ins, the settings, the log and the dialogs that a job opens.</summary>
    internal static class Fixture
    {
        /// <summary>
        /// Four keys and one licence manager. There is a local key with two program numbers and
        /// memory values, a local key with an expiry date, a network key whose program numbers
        /// carry login counts, and a key with only features and no memory.
        /// </summary>
        public const string HaspKeys = @"<hasp_keys>
  <license_manager id='1' ip='127.0.0.1' version='16.2' />
  <hasp id='1001' type='HASP-HL' version='3.25' key_model='Pro' nethasptype='0'>
    <memory at='256' ushort='1' /><memory at='260' int='4711' /><prognum id='5' /><prognum id='12' />
  </hasp>
  <hasp id='1002' type='HASP' version='2.16' key_model='Time' nethasptype='0' expirationdate='2000000000'>
    <memory at='256' ushort='2' /><prognum id='2' />
  </hasp>
  <hasp id='1003' type='HASP-HL' version='3.25' key_model='Net10' nethasptype='1' serveraddress='dongle-server'>
    <memory at='256' ushort='9' /><prognum id='5' maxlogins='10' currentlogins='2' /><prognum id='12' maxlogins='10' currentlogins='2' />
  </hasp>
  <hasp id='1004' type='HASP-HL' version='4.25' key_model='Basic' nethasptype='0'>
    <feature id='0' /><feature id='100' /><feature id='200' />
  </hasp>
</hasp_keys>";

        /// <summary>
        /// Two hardlock lines, one local and one server, written to the file that HLVDD_KEY_FILE
        /// names.
        /// </summary>
        public const string Hardlocks = "22475 local 0 3001\n22477 server 0x378 3002\n";

        private static readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "VisionDongleFinder.Tests");

        /// <summary>Attaches these keys to the stand-ins and turns every setting on.</summary>
        public static void Use(string strHaspKeys, string strHardlocks)
        {
            // Every call rewrites the same two files and variables, so the last call decides which
            // keys are attached.
            Directory.CreateDirectory(m_strFolder);
            File.WriteAllText(Path.Combine(m_strFolder, "keys.xml"), strHaspKeys);
            File.WriteAllText(Path.Combine(m_strFolder, "hardlocks.txt"), strHardlocks);
            Environment.SetEnvironmentVariable("HASP_KEY_FILE", Path.Combine(m_strFolder, "keys.xml"));
            Environment.SetEnvironmentVariable("HLVDD_KEY_FILE", Path.Combine(m_strFolder, "hardlocks.txt"));
            Settings.Default.bHaspHL = Settings.Default.bHardlock = Settings.Default.bLocal = Settings.Default.bRemote = true;
            // Creates the log folder, so log writes during a test have a folder to go to.
            HelpHandler.CheckLogfileFolder();
        }

        public static string LogFile
        {
            // The path is built the same way as in HelpHandler, so a test reads the file that
            // WriteToLogfile wrote.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Settings.Default.LogFolder, Settings.Default.Logfile); }
        }

        /// <summary>Runs the action, hands each modal window that it opens to inspect, closes it, and returns their titles.</summary>
        public static List<string> CloseDialogs(Action action, Action<Form> inspect = null)
        {
            List<string> aTitles = new List<string>();
            // A Windows Forms timer ticks through the message loop that ShowDialog runs, so it
            // fires while the action is blocked in a modal window. Each Close ends that ShowDialog
            // and lets the action continue.
            Timer oTimer = new Timer { Interval = 100 };
            oTimer.Tick += delegate
            {
                // The list is copied first because closing a form changes Application.OpenForms
                // while it is being enumerated.
                foreach (Form oForm in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    aTitles.Add(oForm.Text);
                    if (inspect != null)
                        inspect(oForm);
                    oForm.Close();
                }
            };
            oTimer.Start();
            try
            {
                action();
            }
            finally
            {
                // The timer is disposed even when the action throws, so it cannot close windows in
                // a later test.
                oTimer.Dispose();
            }
            return aTitles;
        }

        public static T Find<T>(Control oParent, string strName) where T : Control
        {
            // Searches all nested controls; Single throws unless exactly one control has the name.
            return (T)oParent.Controls.Find(strName, true).Single();
        }
    }
}
