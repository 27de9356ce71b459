/*
 * Read-only grid window that displays whatever DataTable the caller passes; rows cannot be added,
 * deleted or edited.
 */
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VisionDongleFinder
{
	public class frmDetails : Form
	{
		private System.ComponentModel.IContainer components;
		private DataGridView dgvDongleDetails;

        public frmDetails(DataTable oDataTable)
		{
			InitializeComponent();
			dgvDongleDetails.DataSource = oDataTable;
			// Set after InitializeComponent, so this size overrides the designer's client size;
			// with AutoSize on, the form can still grow to fit its contents.
			this.Height = 135;
			this.Width = 720;
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

        /// <summary>
        /// This method is used by the Windows Forms designer. 
        /// It is not recommended that this code is modified manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDetails));
            this.dgvDongleDetails = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDongleDetails)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvDongleDetails
            // 
            this.dgvDongleDetails.AllowUserToAddRows = false;
            this.dgvDongleDetails.AllowUserToDeleteRows = false;
            this.dgvDongleDetails.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvDongleDetails.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDongleDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvDongleDetails.Location = new System.Drawing.Point(0, 0);
            this.dgvDongleDetails.Name = "dgvDongleDetails";
            this.dgvDongleDetails.ReadOnly = true;
            this.dgvDongleDetails.Size = new System.Drawing.Size(609, 89);
            this.dgvDongleDetails.TabIndex = 0;
            // 
            // frmDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(609, 89);
            this.Controls.Add(this.dgvDongleDetails);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDetails";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmDetails";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDongleDetails)).EndInit();
            this.ResumeLayout(false);

        }

		
		#endregion
    }
}
