/*
 * Unpacks files embedded as manifest resources of the given assembly into a target directory and
 * returns the name of the file to run afterwards. ExtractFileContent first reads the
 * FileResourceMaster resource as UTF-8 lines, taken in groups of five per file, plus four text
 * resources holding the dialog texts and the executable name. Each file i is then gunzipped from
 * resource FileResource{i} to disk while StreamCopy feeds the same bytes into SHA-256, and the
 * digest is compared in Base64 with the stored value. Any failure shows an error box and returns
 * an empty string, which Program.Main treats as nothing to run.
 */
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

namespace ZensaLor.CompiledExtractor
{
    class ExtractContent
    {

        #region Private Member Data

        /// <summary>
        /// Fixed texts for the error boxes; unlike the other dialog texts they are not read from
        /// resources, so they still work when resource loading fails.
        /// </summary>
        private static string m_sFailureCaption = "Processing Error";
        private static string m_sFailureText = "Failed to extract files from the archive.";
        private static string m_sFailureInitText = "Failed to load and initialize the archive file.";
        #endregion


        #region Archive Extraction


        /// <summary>
        /// Returns the ExecuteFile text on success or an empty string on any failure; sHashInfo
        /// gets one path line and one Base64 hash line per extracted file, and keeps the lines
        /// gathered so far if a later file fails.
        /// </summary>
        internal static string ExtractFileContent(Assembly asm, bool bQuiet, string sTargetDirectory, out string sHashInfo)
        {
            sHashInfo = "";

            List<string> file_info = new List<string>();
            string caption, intro, success, exe_file;

            try
            {
                // extract file information
                Directory.CreateDirectory(sTargetDirectory);
                file_info = new List<string>();
                using (Stream sin = asm.GetManifestResourceStream("FileResourceMaster"))
                {
                    using (TextReader rd = new StreamReader(sin, System.Text.Encoding.UTF8))
                    {
                        string sLine;
                        while ((sLine = rd.ReadLine()) != null)
                            file_info.Add(sLine);
                    }
                }

                caption = GetResourceString(asm, "DialogCaption");
                intro = GetResourceString(asm, "DialogMessageIntro");
                success = GetResourceString(asm, "DialogMessageSuccess");
                exe_file = GetResourceString(asm, "ExecuteFile");


            }
            catch
            {
                MessageBox.Show(m_sFailureInitText, m_sFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }

            if (!bQuiet)
                MessageBox.Show(intro, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);  // Open Message

            // Extract every file in the set
            try
            {
                // Expand files, ensure each files integrity with the SHA-256 
                for (int i = 0; i < file_info.Count / 5; i++)
                {
                    string sFilePath = Path.Combine(sTargetDirectory, file_info[i * 5]);
                    // Creates any subfolders named in the relative path before the file is opened.
                    Directory.CreateDirectory(Path.GetDirectoryName(sFilePath));
                    byte[] accHash;
                    // Resources are numbered from zero in the same order as the groups in the
                    // master list.
                    using (Stream sin = asm.GetManifestResourceStream("FileResource" + i))
                    {
                        using (FileStream fout = new FileStream(sFilePath, FileMode.Create, FileAccess.Write))
                        {
                            using (GZipStream srGZip = new GZipStream(sin, CompressionMode.Decompress,false))
                            {
                                HashAlgorithm hash = new SHA256Managed();
                                accHash = StreamCopy(srGZip, fout, hash);
                                fout.Flush();
                            }
                        }
                    }

                    // A non-numeric tick value makes Convert throw, which lands in the catch
                    // below.
                    File.SetLastWriteTime(sFilePath, new DateTime(Convert.ToInt64(file_info[(i * 5) + 3])));


                    // The hash covers the decompressed bytes, not the compressed resource. On a
                    // mismatch only this file is deleted, and files written earlier stay on disk.
                    if (Convert.ToBase64String(accHash) != file_info[(i * 5) + 4])
                    {
                        File.Delete(sFilePath);
                        MessageBox.Show(string.Format("File Hash Mismatch for {0} -- Archive Integrity Compromised. Exiting.", file_info[i * 5]), m_sFailureCaption);
                        // Rethrowing sends control to the catch below, so the user sees a second,
                        // generic error box after the mismatch box.
                        throw new Exception();
                    }

                    sHashInfo += sFilePath + System.Environment.NewLine + Convert.ToBase64String(accHash) + System.Environment.NewLine;
                   
                }

                
                

            }
            catch
            {
                MessageBox.Show(m_sFailureText, m_sFailureCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return "";
            }
  
            

            if (!bQuiet)
                MessageBox.Show(success, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

            return exe_file;
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0, hashing each chunk right after it is
        /// written. The empty TransformFinalBlock closes the hash so Hash can be read; with no hash
        /// it returns null.
        /// </summary>
        private static byte[] StreamCopy(Stream streamFrom, Stream streamTo, HashAlgorithm hash)
        {
            byte[] data = new byte[4096];
            while(true)
            {
                int n = streamFrom.Read(data, 0, data.Length);
                if (n == 0)
                    break;

                streamTo.Write(data, 0, n);
                if (hash != null)
                    hash.TransformBlock(data, 0, n, data, 0);
            }
            if (hash != null)
            {
                hash.TransformFinalBlock(data,0,0);
                return hash.Hash;
            }
            return null;
        }

        /// <summary>
        /// A missing resource gives a null stream, so the StreamReader throws and the caller's
        /// first catch reports the archive as unloadable.
        /// </summary>
        private static string GetResourceString(Assembly asm, string sName)
        {
            using (Stream sin = asm.GetManifestResourceStream(sName))
            {
                using (TextReader rd = new StreamReader(sin, System.Text.Encoding.UTF8))
                {
                    return rd.ReadToEnd();
                }
            }
        }

		#endregion

    }
}
