/*
 * Main window that drives the tool. At start it prepares the log, checks for the native libraries
 * and the driver version. On each scan it asks the shared VisionManager to search and lay out the
 * found dongles in the panel, and later saves that manager's export text. Settings and About open
 * as modal dialogs placed just below the window's corner. The Export menu stays disabled until a
 * scan returns at least one dongle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace VisionDongleFinder
{
	public class frmMain : Form
	{
		private System.ComponentModel.IContainer components;
		private MenuStrip Menü;
		private ToolStripMenuItem scanToolStripMenuItem;
		private ToolStripMenuItem tsiStartScan;
		private ToolStripMenuItem tsiConfig;
		private Panel pnDongle;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel tsslStatusBar;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem exportToolStripMenuItem;
		private ToolStripMenuItem saveInfoToFileToolStripMenuItem;

		/// <summary>
		/// One manager for the form's lifetime; its DongleList is cleared before each scan, so it
		/// holds only the latest results.
		/// </summary>
		VisionManager oMainControl = new VisionManager();

		public frmMain()
		{
            Assembly excecutingassembly = Assembly.GetExecutingAssembly();
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(excecutingassembly.Location);

			InitializeComponent();
			HelpHandler.CheckLogfileFolder();
			HelpHandler.WriteToLogfile("Vision Dongle Finder Version " + version.ProductVersion, true);
			CheckFiles();
            // A failed driver check only warns; the form still opens and scanning stays available.
            if (!HaspHLManager.CheckDriver())
            {
                HelpHandler.WriteToLogfile("Driver possibly outdated.");
                UserMessages.DisplayInfo("Your dongle driver is possibly outdated. Older drivers may not support all features of the Vision Dongle Finder." + Environment.NewLine + "Please download and install the current version of the dongle driver from www.taltania.com. If you are sure that the dongle driver is up to date, you can safely ignore this warning.");
            }

		}

		/// <summary>
		/// Checks if all nessesary dlls are in the current folder.
		/// </summary>
		private void CheckFiles()
		{
			HelpHandler.WriteToLogfile("Check files started...");
			// The first three libraries serve the HaspHL family and the fourth serves Hardlock,
			// which decides which family names the warning lists.
			string strDll1 = Path.Combine( Application.StartupPath, "msvcr71.dll" );
			string strDll2 = Path.Combine( Application.StartupPath, "hasp_net_windows.dll" );
			string strDll3 = Path.Combine( Application.StartupPath, "hasp_windows_67635.dll" );
			string strDll4 = Path.Combine( Application.StartupPath, "hlvdd.dll" );
			List<string> dllerrorlist = new List<string>();
			bool bHaspErrors = false;
			bool bHardlockErrors = false;
			if( !File.Exists( strDll1 ) )
			{
				dllerrorlist.Add( strDll1 ); 
				bHaspErrors = true;
			}
			if( !File.Exists( strDll3 ) )
			{
				dllerrorlist.Add( strDll3 );
				bHaspErrors = true;
			}
			if( !File.Exists( strDll2 ) )
			{
				dllerrorlist.Add( strDll2 );
				bHaspErrors = true;
			}
			if( !File.Exists( strDll4 ) )
			{
				dllerrorlist.Add( strDll4 );
				bHardlockErrors = true;
			}

			// Example: if only the fourth file is missing, the message names Hardlock alone and
			// lists that one path, which is also logged; nothing is shown when all four exist.
			if( dllerrorlist.Count > 0 )
			{
                string strMessage = "Some dlls are not found. Errors by this dongle possible: \n";
                strMessage += bHaspErrors ? "\t- HaspHL\n" : string.Empty;
                strMessage += bHardlockErrors ? "\t- Hardlock\n" : string.Empty;
                strMessage += "\n This dlls are not in main folder:";
				foreach( string file in dllerrorlist )
				{
					strMessage += "\n\t- " + file;
					HelpHandler.WriteToLogfile( file + " not found." );
				}
				UserMessages.DisplayInfo( strMessage );
			}

			HelpHandler.WriteToLogfile("Check files End");
		}

		private void tsiStartScan_Click( object sender, EventArgs e )
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
				// Old results and their controls are cleared first, so a scan that throws leaves
				// an empty panel rather than stale dongles.
				oMainControl.DongleList.Clear();
				pnDongle.Controls.Clear();
				oMainControl.StartScan();
				if( oMainControl.DongleList.Count > 0 )
				{
					// Plural by count: 1 gives "1 Dongle found", 3 gives "3 Dongles found".
					string strFoundText = " Dongle" + ( oMainControl.DongleList.Count > 1 ? "s" : string.Empty );
					strFoundText += " found";
					tsslStatusBar.Text = oMainControl.DongleList.Count + strFoundText;
                    // This scan handler itself is passed in, so any control DisplayDongles wires
                    // it to reruns this whole method, clearing and rebuilding the panel.
                    oMainControl.DisplayDongles(pnDongle, new EventHandler(tsiStartScan_Click));
				}
				else
				{
					tsslStatusBar.Text = "No dongles found";
				}
				// Export stays available only while the latest scan found at least one dongle.
				exportToolStripMenuItem.Enabled = oMainControl.DongleList.Count > 0;
				saveInfoToFileToolStripMenuItem.Enabled = oMainControl.DongleList.Count > 0;
			}
			catch( Exception ex )
			{
				// Any scan error is logged and shown in full, export is turned off since the list
				// was cleared, and the finally block restores the cursor either way.
				exportToolStripMenuItem.Enabled = false;
				saveInfoToFileToolStripMenuItem.Enabled = false;
				HelpHandler.WriteToLogfile( "Error: " + ex.ToString() );
				UserMessages.DisplayError( ex.ToString() );
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		private void tsiConfig_Click( object sender, EventArgs e )
		{
			Form frmConfig = new frmConfiguration();
			// The dialogs use a manual start position, so they open 10 px right of and 50 px below
			// the main window's top-left corner.
			frmConfig.Location = new Point( this.Location.X + 10, this.Location.Y + 50 );
			frmConfig.ShowDialog();
		}

        private void aboutToolStripMenuItem_Click( object sender, EventArgs e )
		{
			Form frmAbout = new frmAbout();
			frmAbout.Location = new Point( this.Location.X + 10, this.Location.Y + 50 );
			frmAbout.ShowDialog();
		}

		private void saveInfoToFileToolStripMenuItem_Click( object sender, EventArgs e )
		{
			// An empty export text stops here with a failure status before any dialog opens.
			if( oMainControl.ExportText == string.Empty )
			{
				tsslStatusBar.Text = "Export failed!";
				HelpHandler.WriteToLogfile( "Cannot create the export text. Export to file failed" );
				return;
			}

			try
			{
				SaveFileDialog oSaveFile = new SaveFileDialog();
				oSaveFile.FileName = "VisionDongleFinder Export " + DateTime.Now.ToShortDateString() + ".txt";
				oSaveFile.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";   
				
				StreamWriter oToFile;
				if( oSaveFile.ShowDialog() == DialogResult.OK )
				{
					// Overwrites an existing file of that name; cancelling the dialog writes
					// nothing and leaves the status bar as it was.
					oToFile = new StreamWriter( oSaveFile.FileName );
					oToFile.Write( oMainControl.ExportText );
					oToFile.Close();
					tsslStatusBar.Text = "Export successful!";
				}

			}
			catch( Exception ex )
			{
				HelpHandler.WriteToLogfile( "Cannot save the export text to file. Error: " + ex.Message );
				tsslStatusBar.Text = "Export failed!";
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.Menü = new System.Windows.Forms.MenuStrip();
            this.scanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsiStartScan = new System.Windows.Forms.ToolStripMenuItem();
            this.tsiConfig = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveInfoToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnDongle = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslStatusBar = new System.Windows.Forms.ToolStripStatusLabel();
            this.Menü.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Menü
            // 
            this.Menü.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Menü.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scanToolStripMenuItem,
            this.exportToolStripMenuItem});
            this.Menü.Location = new System.Drawing.Point(0, 0);
            this.Menü.Name = "Menü";
            this.Menü.Size = new System.Drawing.Size(368, 24);
            this.Menü.TabIndex = 8;
            this.Menü.Text = "menMenu";
            // 
            // scanToolStripMenuItem
            // 
            this.scanToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsiStartScan,
            this.tsiConfig,
            this.aboutToolStripMenuItem});
            this.scanToolStripMenuItem.Name = "scanToolStripMenuItem";
            this.scanToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.scanToolStripMenuItem.Text = "Menu";
            // 
            // tsiStartScan
            // 
            this.tsiStartScan.Name = "tsiStartScan";
            this.tsiStartScan.Size = new System.Drawing.Size(158, 22);
            this.tsiStartScan.Text = "Scan for Dongle";
            this.tsiStartScan.Click += new System.EventHandler(this.tsiStartScan_Click);
            // 
            // tsiConfig
            // 
            this.tsiConfig.Name = "tsiConfig";
            this.tsiConfig.Size = new System.Drawing.Size(158, 22);
            this.tsiConfig.Text = "Settings";
            this.tsiConfig.Click += new System.EventHandler(this.tsiConfig_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(158, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveInfoToFileToolStripMenuItem});
            this.exportToolStripMenuItem.Enabled = false;
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(52, 20);
            this.exportToolStripMenuItem.Text = "Export";
            // 
            // saveInfoToFileToolStripMenuItem
            // 
            this.saveInfoToFileToolStripMenuItem.Enabled = false;
            this.saveInfoToFileToolStripMenuItem.Name = "saveInfoToFileToolStripMenuItem";
            this.saveInfoToFileToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
            this.saveInfoToFileToolStripMenuItem.Text = "Save Info to File";
            this.saveInfoToFileToolStripMenuItem.Click += new System.EventHandler(this.saveInfoToFileToolStripMenuItem_Click);
            // 
            // pnDongle
            // 
            this.pnDongle.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnDongle.AutoScroll = true;
            this.pnDongle.Location = new System.Drawing.Point(0, 24);
            this.pnDongle.Name = "pnDongle";
            this.pnDongle.Size = new System.Drawing.Size(368, 312);
            this.pnDongle.TabIndex = 9;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatusBar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 337);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStrip1.Size = new System.Drawing.Size(368, 22);
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslStatusBar
            // 
            this.tsslStatusBar.Name = "tsslStatusBar";
            this.tsslStatusBar.Size = new System.Drawing.Size(0, 17);
            this.tsslStatusBar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(368, 359);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.pnDongle);
            this.Controls.Add(this.Menü);
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.Menü;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ZensaLor Dongle Finder ";
            this.Menü.ResumeLayout(false);
            this.Menü.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
