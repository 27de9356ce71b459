/*
 * Settings dialog that copies four saved flags into check boxes: which dongle families to search
 * and which licence modes. Each change is written straight back to the in-memory settings object,
 * which the scanning code reads on its next run.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisionDongleFinder
{
	public class frmConfiguration : Form
	{
		private System.ComponentModel.IContainer components;
		private GroupBox gbxNetwork;
		private CheckBox cbxRemote;
		private CheckBox cbxLocal;
		private GroupBox gbxDongle;
		private CheckBox cbxHaspHL;
		private CheckBox cbxHardlock;
		private Button btnClose;

		public frmConfiguration()
		{
			InitializeComponent();
			// Must follow InitializeComponent: the designer checks every box, and the saved values
			// then overwrite that default.
			LoadSettings();
		}

		private void LoadSettings()
		{
			// Setting Checked here fires the CheckedChanged handlers, which only write back the
			// value just read, so loading leaves the settings unchanged.
			cbxHaspHL.Checked = VisionDongleFinder.Properties.Settings.Default.bHaspHL;
			cbxHardlock.Checked = VisionDongleFinder.Properties.Settings.Default.bHardlock;
			cbxLocal.Checked = VisionDongleFinder.Properties.Settings.Default.bLocal;
			cbxRemote.Checked = VisionDongleFinder.Properties.Settings.Default.bRemote;
		}

		private void cbxHaspHL_CheckedChanged( object sender, EventArgs e )
		{
			VisionDongleFinder.Properties.Settings.Default.bHaspHL = cbxHaspHL.Checked;
		}

		private void cbxHardlock_CheckedChanged( object sender, EventArgs e )
		{
			VisionDongleFinder.Properties.Settings.Default.bHardlock = cbxHardlock.Checked;
		}

		private void cbxLocal_CheckedChanged( object sender, EventArgs e )
		{
			VisionDongleFinder.Properties.Settings.Default.bLocal = cbxLocal.Checked;
		}

		private void cbxRemote_CheckedChanged( object sender, EventArgs e )
		{
			VisionDongleFinder.Properties.Settings.Default.bRemote = cbxRemote.Checked;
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
            this.gbxNetwork = new System.Windows.Forms.GroupBox();
            this.cbxRemote = new System.Windows.Forms.CheckBox();
            this.cbxLocal = new System.Windows.Forms.CheckBox();
            this.gbxDongle = new System.Windows.Forms.GroupBox();
            this.cbxHaspHL = new System.Windows.Forms.CheckBox();
            this.cbxHardlock = new System.Windows.Forms.CheckBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.gbxNetwork.SuspendLayout();
            this.gbxDongle.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxNetwork
            // 
            this.gbxNetwork.Controls.Add(this.cbxRemote);
            this.gbxNetwork.Controls.Add(this.cbxLocal);
            this.gbxNetwork.Location = new System.Drawing.Point(5, 85);
            this.gbxNetwork.Name = "gbxNetwork";
            this.gbxNetwork.Size = new System.Drawing.Size(275, 63);
            this.gbxNetwork.TabIndex = 12;
            this.gbxNetwork.TabStop = false;
            this.gbxNetwork.Text = "Licence";
            // 
            // cbxRemote
            // 
            this.cbxRemote.AutoSize = true;
            this.cbxRemote.Checked = true;
            this.cbxRemote.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxRemote.Location = new System.Drawing.Point(10, 42);
            this.cbxRemote.Name = "cbxRemote";
            this.cbxRemote.Size = new System.Drawing.Size(66, 17);
            this.cbxRemote.TabIndex = 9;
            this.cbxRemote.Text = "Network";
            this.cbxRemote.UseVisualStyleBackColor = true;
            this.cbxRemote.CheckedChanged += new System.EventHandler(this.cbxRemote_CheckedChanged);
            // 
            // cbxLocal
            // 
            this.cbxLocal.AutoSize = true;
            this.cbxLocal.Checked = true;
            this.cbxLocal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxLocal.Location = new System.Drawing.Point(10, 19);
            this.cbxLocal.Name = "cbxLocal";
            this.cbxLocal.Size = new System.Drawing.Size(78, 17);
            this.cbxLocal.TabIndex = 8;
            this.cbxLocal.Text = "Single-user";
            this.cbxLocal.UseVisualStyleBackColor = true;
            this.cbxLocal.CheckedChanged += new System.EventHandler(this.cbxLocal_CheckedChanged);
            // 
            // gbxDongle
            // 
            this.gbxDongle.Controls.Add(this.cbxHaspHL);
            this.gbxDongle.Controls.Add(this.cbxHardlock);
            this.gbxDongle.Location = new System.Drawing.Point(5, 12);
            this.gbxDongle.Name = "gbxDongle";
            this.gbxDongle.Size = new System.Drawing.Size(275, 67);
            this.gbxDongle.TabIndex = 11;
            this.gbxDongle.TabStop = false;
            this.gbxDongle.Text = "Guard";
            // 
            // cbxHaspHL
            // 
            this.cbxHaspHL.AutoSize = true;
            this.cbxHaspHL.Checked = true;
            this.cbxHaspHL.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxHaspHL.Location = new System.Drawing.Point(10, 18);
            this.cbxHaspHL.Name = "cbxHaspHL";
            this.cbxHaspHL.Size = new System.Drawing.Size(65, 17);
            this.cbxHaspHL.TabIndex = 6;
            this.cbxHaspHL.Text = "HaspHL";
            this.cbxHaspHL.UseVisualStyleBackColor = true;
            this.cbxHaspHL.CheckedChanged += new System.EventHandler(this.cbxHaspHL_CheckedChanged);
            // 
            // cbxHardlock
            // 
            this.cbxHardlock.AutoSize = true;
            this.cbxHardlock.Checked = true;
            this.cbxHardlock.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxHardlock.Location = new System.Drawing.Point(10, 41);
            this.cbxHardlock.Name = "cbxHardlock";
            this.cbxHardlock.Size = new System.Drawing.Size(69, 17);
            this.cbxHardlock.TabIndex = 5;
            this.cbxHardlock.Text = "Hardlock";
            this.cbxHardlock.UseVisualStyleBackColor = true;
            this.cbxHardlock.CheckedChanged += new System.EventHandler(this.cbxHardlock_CheckedChanged);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(205, 154);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 13;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 184);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.gbxNetwork);
            this.Controls.Add(this.gbxDongle);
            this.MaximizeBox = false;
            this.Name = "frmConfiguration";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Settings";
            this.gbxNetwork.ResumeLayout(false);
            this.gbxNetwork.PerformLayout();
            this.gbxDongle.ResumeLayout(false);
            this.gbxDongle.PerformLayout();
            this.ResumeLayout(false);

        }

	}
}
