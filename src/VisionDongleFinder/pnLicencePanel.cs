/*
 * Licence panel that VisionManager.DisplayDongles builds for each found dongle: a picture, the
 * product name and one "caption: value" row per value shown. SetLayout hides the rows that a
 * dongle family does not fill, and the network licence counts show only when set (-1 hides them).
 * The details button opens frmDetails with the dongle that SetButtonTag put on its Tag; the rescan
 * button raises RescanRequired, which reruns the whole scan.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace VisionDongleFinder
{
	/// <summary>
	/// The row labels get no Location in InitializeComponent. UpdateRows places them, so every
	/// change to which rows show goes through it.
	/// </summary>
	public class pnLicencePanel : UserControl
	{
		private System.ComponentModel.IContainer components;
		private PictureBox pbxDongle;
		private Label lblLicenceName;
		private Label lblDongleType;
		private Label lblPort;
		private Label lblLicenceId;
		private Label lblHaspId;
		private Label lblVersion;
		private Label lblExpirationTime;
		private Label lblAnalyzer2Licences;
		private Label lblLoggedInLicences;
		private Label lblSummaryLicences;
		private Button btnDetails;
		private Button btnRescan;

		/// <summary>
		/// The three counts start at -1, so a new panel shows no network rows until a count is set.
		/// The flags start with the Hasp ID, version and expiry shown and the login counts hidden.
		/// </summary>
		private int m_nAnalyzer2Licences = -1;
		private int m_nLoggedInLicences = -1;
		private int m_nSummaryLicences = -1;
		private bool m_bShowHaspId = true;
		private bool m_bShowLoggedInLicences = false;
		private bool m_bShowVersionAndExpiration = true;

		public event EventHandler RescanRequired;

		public pnLicencePanel()
		{
			// UpdateRows must follow InitializeComponent to place the rows. With the defaults
			// there are six rows: five in the first column and Expires at the top of the second.
			InitializeComponent();
			UpdateRows();
		}

		public string Port { set { lblPort.Text = "Port: " + value; } }
		public string LicenceId { set { lblLicenceId.Text = "Licence ID: " + value; } }
		public string LicenceName { set { lblLicenceName.Text = value; } }
		public string DongleType { set { lblDongleType.Text = "Type: " + value; } }
		public string Version { set { lblVersion.Text = "Version: " + value; } }
		public string ExpirationTime { set { lblExpirationTime.Text = "Expires: " + value; } }
		public string HaspId { set { lblHaspId.Text = "Hasp ID: " + value; } }
		public Image Image { set { pbxDongle.Image = value; } }

		/// <summary>Network seats of Analyzer 2; -1 hides the row.</summary>
		public int Analyzer2Licences
		{
			// Writing -1 still sets the text, to "Analyzer 2 seats: -1", but UpdateRows then keeps
			// the label hidden.
			set { m_nAnalyzer2Licences = value; lblAnalyzer2Licences.Text = "Analyzer 2 seats: " + value; UpdateRows(); }
		}

		/// <summary>Users logged in on a network dongle; -1 hides the row.</summary>
		public int LoggedInLicences
		{
			set { m_nLoggedInLicences = value; lblLoggedInLicences.Text = "Logged in: " + value; UpdateRows(); }
		}

		/// <summary>All licences of a network dongle; -1 hides the row.</summary>
		public int SummaryLicences
		{
			// Like the logged-in count, this row also needs the login flag from SetLayout. A
			// summary count set on a layout without that flag stays hidden.
			set { m_nSummaryLicences = value; lblSummaryLicences.Text = "Licences: " + value; UpdateRows(); }
		}

		/// <summary>
		/// Shows or hides the rows that only some dongle families fill: the Hasp ID, the logged-in
		/// and summary licence counts, and the version and expiry.
		/// </summary>
		public void SetLayout(bool bShowHaspId, bool bShowLoggedInLicences, bool bShowVersionAndExpiration)
		{
			m_bShowHaspId = bShowHaspId;
			m_bShowLoggedInLicences = bShowLoggedInLicences;
			m_bShowVersionAndExpiration = bShowVersionAndExpiration;
			UpdateRows();
		}

		/// <summary>
		/// This must run before the details button is clicked, since btnDetails_Click casts this
		/// Tag back to a Dongle and reads from it.
		/// </summary>
		public void SetButtonTag(Dongle oDongle)
		{
			btnDetails.Tag = oDongle;
		}

		/// <summary>This panel's block of the export: the name, each row shown, and a HASP key's C2V data.</summary>
		public string GetPanelText(Dongle oDongle)
		{
			StringBuilder strText = new StringBuilder();
			strText.AppendLine("Licence: " + lblLicenceName.Text);
			// Going through ShownRows makes the export hold exactly the rows the panel shows, in
			// the same order.
			foreach (Label lblRow in ShownRows())
				strText.AppendLine(lblRow.Text);
			if (oDongle is HaspAbstract)
				strText.AppendLine("C2V: " + ((HaspAbstract)oDongle).DongleC2V);
			// TrimEnd drops the line break that the last AppendLine adds, so the text ends with
			// its last row.
			return strText.ToString().TrimEnd();
		}

		/// <summary>
		/// The order here is both the display order and the export order. At most nine rows can be
		/// listed: three always, then one, two and three optional.
		/// </summary>
		private List<Label> ShownRows()
		{
			List<Label> aRows = new List<Label>();
			aRows.Add(lblDongleType);
			aRows.Add(lblPort);
			aRows.Add(lblLicenceId);
			if (m_bShowHaspId)
				aRows.Add(lblHaspId);
			if (m_bShowVersionAndExpiration)
			{
				aRows.Add(lblVersion);
				aRows.Add(lblExpirationTime);
			}
			// The Analyzer 2 row depends only on its count, not on any SetLayout flag.
			if (m_nAnalyzer2Licences != -1)
				aRows.Add(lblAnalyzer2Licences);
			if (m_bShowLoggedInLicences && m_nLoggedInLicences != -1)
				aRows.Add(lblLoggedInLicences);
			if (m_bShowLoggedInLicences && m_nSummaryLicences != -1)
				aRows.Add(lblSummaryLicences);
			return aRows;
		}

		/// <summary>Stacks the rows shown in two columns beside the picture.</summary>
		private void UpdateRows()
		{
			List<Label> aRows = ShownRows();
			// Every label but the name is shown only if it is listed. The picture and the buttons
			// are not labels and keep their visibility.
			foreach (Control oControl in this.Controls)
				if (oControl is Label && oControl != lblLicenceName)
					oControl.Visible = aRows.Contains((Label)oControl);
			// The first five rows go at x 76 and the rest at x 206, each column starting at y 20
			// with 15 pixels per row. For example, index 6 lands at (206, 35); with at most nine
			// rows the second column holds four at most.
			for (int i = 0; i < aRows.Count; i++)
				aRows[i].Location = new Point(i < 5 ? 76 : 206, 20 + (i % 5) * 15);
		}

		private void btnDetails_Click(object sender, EventArgs e)
		{
			Dongle oDongle = (Dongle)btnDetails.Tag;
			DataTable oTable = new DataTable("Dongle");
			DataRow oRow = oTable.NewRow();
			oTable.Columns.Add("DongleType");
			oRow["DongleType"] = oDongle.DongleTypeAsString();
			// Only value-type and string properties found on Dongle itself, declared or inherited,
			// become columns, typed as the property. Properties that exist only on a subclass are
			// never read.
			foreach (PropertyInfo oProperty in typeof(Dongle).GetProperties())
			{
				if (!oProperty.PropertyType.IsValueType && oProperty.PropertyType != typeof(string))
					continue;
				oTable.Columns.Add(oProperty.Name, oProperty.PropertyType);
				oRow[oProperty.Name] = oProperty.GetValue(oDongle, null);
			}
			oTable.Rows.Add(oRow);

			Form frmDetails = new frmDetails(oTable);
			// The form opens just below the mouse pointer, and ShowDialog blocks until it is
			// closed.
			frmDetails.Location = new Point(Cursor.Position.X, Cursor.Position.Y + 10);
			frmDetails.ShowDialog();
		}

		private void btnRescan_Click(object sender, EventArgs e)
		{
			// With no handler attached the click does nothing. The panel itself is passed as
			// sender.
			if (RescanRequired != null)
				RescanRequired(this, e);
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
            this.pbxDongle = new System.Windows.Forms.PictureBox();
            this.lblLicenceName = new System.Windows.Forms.Label();
            this.lblDongleType = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblLicenceId = new System.Windows.Forms.Label();
            this.lblHaspId = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblExpirationTime = new System.Windows.Forms.Label();
            this.lblAnalyzer2Licences = new System.Windows.Forms.Label();
            this.lblLoggedInLicences = new System.Windows.Forms.Label();
            this.lblSummaryLicences = new System.Windows.Forms.Label();
            this.btnDetails = new System.Windows.Forms.Button();
            this.btnRescan = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbxDongle)).BeginInit();
            this.SuspendLayout();
            // 
            // pbxDongle
            // 
            this.pbxDongle.Location = new System.Drawing.Point(4, 4);
            this.pbxDongle.Name = "pbxDongle";
            this.pbxDongle.Size = new System.Drawing.Size(66, 46);
            this.pbxDongle.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxDongle.TabIndex = 0;
            this.pbxDongle.TabStop = false;
            // 
            // lblLicenceName
            // 
            this.lblLicenceName.AutoSize = true;
            this.lblLicenceName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblLicenceName.Location = new System.Drawing.Point(76, 4);
            this.lblLicenceName.Name = "lblLicenceName";
            this.lblLicenceName.TabIndex = 1;
            // 
            // lblDongleType
            // 
            this.lblDongleType.AutoSize = true;
            this.lblDongleType.Name = "lblDongleType";
            this.lblDongleType.TabIndex = 2;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Name = "lblPort";
            this.lblPort.TabIndex = 3;
            // 
            // lblLicenceId
            // 
            this.lblLicenceId.AutoSize = true;
            this.lblLicenceId.Name = "lblLicenceId";
            this.lblLicenceId.TabIndex = 4;
            // 
            // lblHaspId
            // 
            this.lblHaspId.AutoSize = true;
            this.lblHaspId.Name = "lblHaspId";
            this.lblHaspId.TabIndex = 5;
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.TabIndex = 6;
            // 
            // lblExpirationTime
            // 
            this.lblExpirationTime.AutoSize = true;
            this.lblExpirationTime.Name = "lblExpirationTime";
            this.lblExpirationTime.TabIndex = 7;
            // 
            // lblAnalyzer2Licences
            // 
            this.lblAnalyzer2Licences.AutoSize = true;
            this.lblAnalyzer2Licences.Name = "lblAnalyzer2Licences";
            this.lblAnalyzer2Licences.TabIndex = 8;
            // 
            // lblLoggedInLicences
            // 
            this.lblLoggedInLicences.AutoSize = true;
            this.lblLoggedInLicences.Name = "lblLoggedInLicences";
            this.lblLoggedInLicences.TabIndex = 9;
            // 
            // lblSummaryLicences
            // 
            this.lblSummaryLicences.AutoSize = true;
            this.lblSummaryLicences.Name = "lblSummaryLicences";
            this.lblSummaryLicences.TabIndex = 10;
            // 
            // btnDetails
            // 
            this.btnDetails.Location = new System.Drawing.Point(4, 52);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(66, 22);
            this.btnDetails.TabIndex = 11;
            this.btnDetails.Text = "Details";
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnRescan
            // 
            this.btnRescan.Location = new System.Drawing.Point(4, 75);
            this.btnRescan.Name = "btnRescan";
            this.btnRescan.Size = new System.Drawing.Size(66, 22);
            this.btnRescan.TabIndex = 12;
            this.btnRescan.Text = "Rescan";
            this.btnRescan.UseVisualStyleBackColor = true;
            this.btnRescan.Click += new System.EventHandler(this.btnRescan_Click);
            // 
            // pnLicencePanel
            // 
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pbxDongle);
            this.Controls.Add(this.lblLicenceName);
            this.Controls.Add(this.lblDongleType);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.lblLicenceId);
            this.Controls.Add(this.lblHaspId);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblExpirationTime);
            this.Controls.Add(this.lblAnalyzer2Licences);
            this.Controls.Add(this.lblLoggedInLicences);
            this.Controls.Add(this.lblSummaryLicences);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.btnRescan);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.Name = "pnLicencePanel";
            this.Size = new System.Drawing.Size(364, 100);
            ((System.ComponentModel.ISupportInitialize)(this.pbxDongle)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	}
}
