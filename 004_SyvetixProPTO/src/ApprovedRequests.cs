/*
 * Lists approved time-off requests in a read-only, single-select grid and lets the user mark one
 * of them complete. Loading the form fills the grid from a stored procedure on
 * MainForm.Connection1. The Complete button runs a second procedure for the selected row, passing
 * that row's PTORequestID, the current user name and today's date, and then reloads the grid with
 * the same query.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using Syvetix.ProPTOUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for ApprovedRequests.
	/// </summary>
	public class ApprovedRequests : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
        private Syvetix.GSUtils.DataGridEx gridApproved;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ApprovedRequests()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApprovedRequests));
            this.label1 = new System.Windows.Forms.Label();
            this.gridApproved = new Syvetix.GSUtils.DataGridEx();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.gridApproved)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(640, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "The following time-off requests are approved and ready to be processed.  To compl" +
                "ete them, select one of the rows, add an appropriate transaction to your payroll" +
                " batch, and then click \'Complete\'.";
            // 
            // gridApproved
            // 
            this.gridApproved.DataMember = "";
            this.gridApproved.GridSelectionMode = Syvetix.GSUtils.SelectionMode.SingleSelect;
            this.gridApproved.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.gridApproved.Location = new System.Drawing.Point(16, 48);
            this.gridApproved.Name = "gridApproved";
            this.gridApproved.ReadOnly = true;
            this.gridApproved.Size = new System.Drawing.Size(640, 304);
            this.gridApproved.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button1.Location = new System.Drawing.Point(576, 360);
            this.button1.Name = "button1";
            this.button1.TabIndex = 2;
            this.button1.Text = "Complete";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ApprovedRequests
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(664, 390);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.gridApproved);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ApprovedRequests";
            this.Text = "Approved Time-Off Requests";
            this.Load += new System.EventHandler(this.ApprovedRequests_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridApproved)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		private void ApprovedRequests_Load(object sender, System.EventArgs e)
		{
			FillDataGrid();
		}

		private void FillDataGrid()
		{
            this.gridApproved.GridSelectionMode = Syvetix.GSUtils.SelectionMode.SingleSelect;
			DataTable dt = new DataTable(); 
			// The command text is only a procedure name, sent with the adapter's default text
			// command type; SQL Server runs a batch that starts with a bare procedure name as a
			// call to that procedure.
			SqlDataAdapter da = new SqlDataAdapter("ptogetapprovedrequests", MainForm.Connection1);
			da.Fill(dt);
			// Each reload binds a new DataTable, so earlier rows and selections are dropped.
			gridApproved.DataSource = dt;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// Without a selected row there is no request ID to send, so the click stops here.
			if(gridApproved.Selected.Count == 0)
			{
				VisualUtils.ShowInfo("You must select a row to complete before clicking the Complete button.", "No Row Selected");
				return;
			}
			try
			{
                // If the selected item is not a DataRow, dr is null and the indexer below throws,
                // which the catch reports.
                DataRow dr = this.gridApproved.Selected[0] as DataRow;
				using(SqlCommand sqc = new SqlCommand())
				{
					sqc.Connection = MainForm.Connection1;
					sqc.CommandType = CommandType.StoredProcedure;
					sqc.CommandText = "ptocompleteptorequest";
					sqc.Parameters.AddWithValue("@requestid", dr["PTORequestID"]);
					sqc.Parameters.AddWithValue("@includedby",MainForm.UserName);
					// Date cuts the time to midnight, so only the local calendar day is stored.
					sqc.Parameters.AddWithValue("@includedate", DateTime.Now.Date);
					sqc.ExecuteNonQuery();
				}
				// The reload runs only on success, so after an error the grid still shows the old
				// rows.
				FillDataGrid();
			}
			catch(Exception ex)
			{
				VisualUtils.ShowError("There was an error completing the selected PTO request.  Close Professional PTO and try again.", "Erro Occured");
				Logger.WriteToLog(ex, "Error completing PTO request");
			}
		}
	}
}
