/*
 * A modal picker that runs a caller-supplied SELECT, shows the result in a DataGridEx and returns
 * the chosen rows through the public selected list. RefreshView rebuilds the query from sql, an
 * optional prefix filter on filtercol and the orderby/desc fields. It reruns on every keystroke in
 * the filter box. OK copies grid.Selected into selected, and Cancel closes with selected still
 * empty.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Syvetix;
using Syvetix.ProPTO;


namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for DGLookup.
	/// </summary>
	public class DGLookup : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtFilter;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Label labInst;
		private Syvetix.ProPTO.DataGridEx grid;
		private System.Windows.Forms.Button btnSelectAll;
		private System.Windows.Forms.Button btnSelectNone;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The query runs here, so data is loaded before ShowDialog; a SelectionMode set afterwards
		/// only changes how the grid selects.
		/// </summary>
		public DGLookup(string sql, string filtercol, bool sqlHasWhere)
		{
			InitializeComponent();
			selected = new ArrayList();
			this.filtercol = filtercol;
			this.sql = sql;
			this.sqlHasWhere = sqlHasWhere;
			RefreshView();
		}

		public string sql;
		public string orderby;
		public bool desc;
		public string filtercol;
		public bool sqlHasWhere;
		public ArrayList selected;
		public SelectionMode SelectionMode
		{
			get
			{
				return grid.GridSelectionMode;
			}
			set
			{
				grid.GridSelectionMode = value;
			}
		}

		private void RefreshView()
		{
			Cursor = Cursors.WaitCursor;
			string localsql = string.Empty;
			try
			{
				localsql = sql;
				if (txtFilter.Text.Trim() != string.Empty)
				{
					if (sqlHasWhere)
					{
						localsql += " and ";
					}
					else
					{
						localsql += " where ";
					}
					localsql += filtercol + " like @filter";
				}

				if (orderby != null && orderby != string.Empty)
				{
					localsql += " order by " + orderby;
				}
				if (desc)
				{
					localsql += " desc";
				}

				 SqlDataAdapter da = new SqlDataAdapter(localsql, MainForm.Connection1);
				if (txtFilter.Text.Trim() != string.Empty)
				{
					da.SelectCommand.Parameters.AddWithValue("@filter", txtFilter.Text + "%");
				}
				DataTable dt = new DataTable();
				da.Fill(dt);
				grid.DataSource = dt;
				// On the first load orderby is null, so it becomes the first result column and the
				// query reruns once, sorted. After that orderby is set, so no further recursion
				// happens.
				if (orderby == null)
				{
					orderby = dt.Columns[0].ColumnName;
					RefreshView();//then sort
				}
			}
			catch(Exception e)
			{
				// On failure the built SQL is logged, the grid keeps its previous contents and the
				// cursor is still reset below.
				GSUtils.Logger.WriteToLog(e, "Coludn't refresh emp filetr. SQL:\"" + localsql + "\"");
			}
			Cursor = Cursors.Default;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.grid = new Syvetix.ProPTO.DataGridEx();
			this.txtFilter = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.labInst = new System.Windows.Forms.Label();
			this.btnSelectAll = new System.Windows.Forms.Button();
			this.btnSelectNone = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AlternatingBackColor = System.Drawing.Color.WhiteSmoke;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grid.BackgroundColor = System.Drawing.Color.AliceBlue;
			this.grid.CaptionBackColor = System.Drawing.Color.Yellow;
			this.grid.CaptionVisible = false;
			this.grid.DataMember = "";
			this.grid.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
			this.grid.GridSelectionMode = Syvetix.ProPTO.SelectionMode.SingleSelect;
			this.grid.HeaderBackColor = System.Drawing.Color.Gainsboro;
			this.grid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.grid.Location = new System.Drawing.Point(8, 56);
			this.grid.Name = "grid";
			this.grid.ParentRowsVisible = false;
			this.grid.PreferredColumnWidth = 90;
			this.grid.ReadOnly = true;
			this.grid.RowHeadersVisible = false;
			this.grid.Size = new System.Drawing.Size(304, 288);
			this.grid.TabIndex = 0;
			this.grid.RowDoubleClicked += new System.EventHandler(this.grid_RowDoubleClicked);
			// 
			// txtFilter
			// 
			this.txtFilter.Location = new System.Drawing.Point(46, 28);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(110, 20);
			this.txtFilter.TabIndex = 1;
			this.txtFilter.Text = "";
			this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 28);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Filter:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bOK
			// 
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(168, 27);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(64, 23);
			this.bOK.TabIndex = 3;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.button1_Click);
			// 
			// bCancel
			// 
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCancel.Location = new System.Drawing.Point(240, 27);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(72, 23);
			this.bCancel.TabIndex = 4;
			this.bCancel.Text = "Cancel";
			this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
			// 
			// labInst
			// 
			this.labInst.Location = new System.Drawing.Point(10, 8);
			this.labInst.Name = "labInst";
			this.labInst.Size = new System.Drawing.Size(312, 16);
			this.labInst.TabIndex = 5;
			this.labInst.Text = "Select an item below and press \'OK\'.";
			// 
			// btnSelectAll
			// 
			this.btnSelectAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelectAll.Location = new System.Drawing.Point(8, 347);
			this.btnSelectAll.Name = "btnSelectAll";
			this.btnSelectAll.Size = new System.Drawing.Size(72, 23);
			this.btnSelectAll.TabIndex = 6;
			this.btnSelectAll.Text = "Select All";
			this.btnSelectAll.Click += new System.EventHandler(this.btnSelectAll_Click);
			// 
			// btnSelectNone
			// 
			this.btnSelectNone.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSelectNone.Location = new System.Drawing.Point(88, 347);
			this.btnSelectNone.Name = "btnSelectNone";
			this.btnSelectNone.Size = new System.Drawing.Size(72, 23);
			this.btnSelectNone.TabIndex = 7;
			this.btnSelectNone.Text = "Select None";
			this.btnSelectNone.Click += new System.EventHandler(this.btnSelectNone_Click);
			// 
			// DGLookup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(320, 373);
			this.ControlBox = false;
			this.Controls.Add(this.btnSelectNone);
			this.Controls.Add(this.btnSelectAll);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.labInst);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.txtFilter);
			this.Controls.Add(this.label1);
			this.Name = "DGLookup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Professional PTO Lookup Window";
			this.Load += new System.EventHandler(this.DGLookup_Load);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void txtFilter_TextChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			selected = grid.Selected;
			Close();
		}

		private void bCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void DGLookup_Load(object sender, System.EventArgs e)
		{
            // The mode is set by the caller after construction, so the instruction text is chosen
            // at load rather than in the constructor.
            if (SelectionMode == SelectionMode.SingleSelect)
            {
                labInst.Text = "Select an item below and press \'OK\'.";
            }
            else
            {
                labInst.Text = "Select all the items you wish to add and press \'OK\'.";
            }
			grid.SetNoCurrentCell();
		}

		private void grid_RowDoubleClicked(object sender, System.EventArgs e)
		{
			// Adds the event's sender to selected and closes immediately, without reading
			// grid.Selected.
			selected.Add(sender);
			Close();
		}

		private void btnSelectAll_Click(object sender, System.EventArgs e)
		{
			grid.SelectAll();
		}

		private void btnSelectNone_Click(object sender, System.EventArgs e)
		{
			grid.SelectNone();
		}


	}
}
