using System;
using System.Collections.Generic;
using System.Reflection;      // For our assembly start
using System.Windows.Forms;   // For MessageBox and Assembly Resource Extraction
using System.IO;              // For File and Directory and Path information
using System.IO.Compression;  // For GZIP decompression
using System.Runtime;         // For settings
using System.Security;        // For checking user permissions
using System.Diagnostics;     // For kick-off process
using System.Security.Cryptography; // for SHA-256 calculator
using System.Text;  // For UTF-8 encoding

namespace ZensaLor.CompiledExtractor
{

    public static class Program 
    {

        #region Private Member Data


        #endregion




        [STAThread]
        public static void Main(string[] arguments)
        {


            // The temp folder is deleted on exit only when no target directory was given, since
            // only then does the folder belong to this run.
            bool bRemoveOnExit = true;
            bool bQuiet;
            string sTargetDirectory;
            Assembly asm = Assembly.GetExecutingAssembly();
            
            // If it is zero, this probably came from a double-click e.g. they didn't add the /exe_args... let's make it something they won't see
            if (arguments.Length == 0) arguments = "-archive:quiet".Split(' ');

            // Convert from SFX format to standard .NET application format arguments (minus file)
            string sCommandLine = CookArguments(ref arguments, out bQuiet, out sTargetDirectory);

            // if we didn't get extra arguments, make sure we stil have a string    
            if (sCommandLine.Length == 0) sCommandLine = "";

            // if they didn't give is us a target directory, we use a temp directory.
            if (string.IsNullOrEmpty(sTargetDirectory))
                sTargetDirectory = Path.Combine(System.IO.Path.GetTempPath(), "ZensaLorExtractor_" + System.Guid.NewGuid().ToString());
            else
                bRemoveOnExit = false; // We are told were to put the files, we should not delete them on exit.
            try
            {
                // Execute the extraction
                string sHashInfo = "";
                // An empty result means extraction failed or was reported already, so nothing is
                // run.
                string sFileToExecute = ExtractContent.ExtractFileContent(asm, bQuiet, sTargetDirectory, out sHashInfo);

                if (sFileToExecute != "")
                {
                    if (bRemoveOnExit)
                    {
                        // Create a security file for the exe that lists the SHA-256 hashes of the extracted files.
                        HashAlgorithm hash = new SHA256Managed();
                        hash.ComputeHash(Encoding.UTF8.GetBytes(sHashInfo));
                        // The hash file holds one full path and one Base64 SHA-256 line per
                        // extracted file, in archive order.
                        File.WriteAllText(Path.Combine(sTargetDirectory, sFileToExecute) + ".hash", sHashInfo);

                        Process process = new Process();
                        // The packaged program runs only from a temporary folder. An explicit
                        // target directory leaves the files in place without starting anything.
                        process.StartInfo = new ProcessStartInfo(Path.Combine(sTargetDirectory, sFileToExecute), sCommandLine);
                        process.StartInfo.UseShellExecute = true;
                        process.StartInfo.WorkingDirectory = sTargetDirectory;
                        process.Start();
                        // Waiting matters because the finally block deletes the folder; deleting
                        // while the program runs would pull files out from under it.
                        process.WaitForExit();
                        

                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                MessageBox.Show(e.StackTrace);
            }
            finally
            {
                // This runs after success, failure or an exception, so a temporary folder is
                // always cleaned up.
                if (bRemoveOnExit)
                    SafelyDeleteDirectory(sTargetDirectory);
            }

        }


        /// <summary>
        /// Errors are swallowed, for example files still locked by a child process. The folder may
        /// then be left behind.
        /// </summary>
        private static void SafelyDeleteDirectory(string sDirectory)
		{
			try
			{
				Directory.Delete(sDirectory, true);
            }
            catch
            {
            
            }

		}



		#region Command Line Parsing

        /// <summary>
        /// "-archive:extract &lt;dir&gt;" and "-archive:quiet" (or the "/" forms) are removed.
        /// Every other argument is kept and quoted if it contains a space.
        /// </summary>
        private static string CookArguments(ref string[] arguments, out bool bQuiet, out string sTargetDirectory)
		{
            sTargetDirectory = "";
			bQuiet = false;
			List<string> cooked = new List<string>(arguments);
			
			int n = cooked.IndexOf("-archive:extract");
			if (n < 0) n = cooked.IndexOf("/archive:extract");
			// If the extract switch is the last argument, it has no path and stays in the list
			// untouched.
			if (n >= 0 && n + 1 < cooked.Count)
			{
				sTargetDirectory = cooked[n + 1];
				// Removing at the same index twice drops the switch and then its path, which
				// shifts down into that slot.
				cooked.RemoveAt(n);
				cooked.RemoveAt(n);
			}

			if (cooked.Contains("-archive:quiet"))
			{
				bQuiet = true;
				// Remove drops only the first occurrence; repeats stay in the list.
				cooked.Remove("-archive:quiet");
			}
			if (cooked.Contains("/archive:quiet"))
			{
				bQuiet = true;
				cooked.Remove("/archive:quiet");
			}

			for (n = 0; n < cooked.Count; ++n)
				cooked[n] = ProtectPath(cooked[n]);

			return string.Join(" ", cooked.ToArray());
		}

		/// <summary>
		/// A path with spaces is wrapped in quotes, so My Files becomes "My Files" and stays one
		/// argument when joined.
		/// </summary>
		private static string ProtectPath(string sPathArgument)
		{
			if (sPathArgument.Contains(" "))
				return "\"" + sPathArgument + "\"";
			return sPathArgument;
		}

		#endregion

	}
}
