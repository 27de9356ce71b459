/*
 * About dialog that shows the running executable's product version beside a logo and a fixed
 * notice. Closing it by button or title bar ends the modal ShowDialog call from the main form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace VisionDongleFinder
{
	public class frmAbout : Form
	{
		private System.ComponentModel.IContainer components;
		private Label lblVersion;
		private Label lblVersionText;
		private Label lblTaltaNia;
		private Button btnClose;
		private Panel panel1;

		public frmAbout()
		{
			InitializeComponent();
			Assembly excecutingassembly = Assembly.GetExecutingAssembly();
			// Reads the file's version resource, so the label shows the built executable's
			// ProductVersion rather than its assembly version attribute.
			FileVersionInfo version = FileVersionInfo.GetVersionInfo(excecutingassembly.Location);
			lblVersionText.Text = version.ProductVersion;
		}


		private void btnClose_Click( object sender, EventArgs e )
		{
			this.Close();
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
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblVersionText = new System.Windows.Forms.Label();
            this.lblTaltaNia = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(21, 79);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(46, 13);
            this.lblVersion.TabIndex = 0;
            this.lblVersion.Text = "Version:";
            // 
            // lblVersionText
            // 
            this.lblVersionText.AutoSize = true;
            this.lblVersionText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersionText.Location = new System.Drawing.Point(80, 79);
            this.lblVersionText.Name = "lblVersionText";
            this.lblVersionText.Size = new System.Drawing.Size(0, 13);
            this.lblVersionText.TabIndex = 1;
            // 
            // lblTaltaNia
            // 
            this.lblTaltaNia.AutoSize = true;
            this.lblTaltaNia.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblTaltaNia.Location = new System.Drawing.Point(21, 104);
            this.lblTaltaNia.Name = "lblTaltaNia";
            this.lblTaltaNia.Size = new System.Drawing.Size(165, 13);
            this.lblTaltaNia.TabIndex = 2;
            this.lblTaltaNia.Text = "© 2010 - 2011 by TaltaNia";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(170, 123);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(76, 21);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::VisionDongleFinder.Properties.Resources.Logo;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.panel1.Location = new System.Drawing.Point(9, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(241, 51);
            this.panel1.TabIndex = 4;
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(293, 156);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblTaltaNia);
            this.Controls.Add(this.lblVersionText);
            this.Controls.Add(this.lblVersion);
            this.MaximizeBox = false;
            this.Name = "frmAbout";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "About ZensaLor Dongle Finder";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

	}
}
