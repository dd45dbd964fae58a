/*
 * Shows a pick list of employees or employee classes read from the database and returns the IDs
 * the user selects. The constructor fixes the lookup type and the instructions. The Load handler
 * then picks the base query for that type. RefreshLookup reruns that query with the current filter
 * text, on load and on each keystroke. Clicking the button copies the ID column of every selected
 * row into a list and closes the form, after which the caller reads SelectedItems.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for Lookup.
	/// </summary>
	public class Lookup : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bAddChecked;
		private System.Windows.Forms.TextBox txtFilter;
		/// <summary>
		/// Set once in the constructor; it decides both the query and the column the filter text
		/// applies to.
		/// </summary>
		LookupTypes thistype;
		private System.Windows.Forms.ListBox dgLookup;
		/// <summary>
		/// Holds ID strings copied at button click; empty until then.
		/// </summary>
		ArrayList selectedItems;

		/// <summary>
		/// Query without where or order by clauses; set in the Load handler and extended by
		/// RefreshLookup on every refresh.
		/// </summary>
		string basesql;

		public Lookup(LookupTypes lookupType)
		{
			InitializeComponent();
			this.thistype = lookupType;
			this.Text = this.thistype.ToString() + " Lookup";
			this.labInstructions.Text = "Check one or more of the " 
				+ ((this.thistype == LookupTypes.Employee)?"employees":"employee classes")
				+ " below and click 'Add Checked'.  You may type beginning of a "
				+ ((this.thistype == LookupTypes.Employee)?"Employee ID":"Class ID")
				+ " to filter the list below.";
			this.selectedItems = new ArrayList();
		}

		public string[] SelectedItems
		{
			get
			{
				// Copies the list into a new string array; with nothing selected this is an empty
				// array.
				return (string[])selectedItems.ToArray(typeof(string));
			}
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
			this.labInstructions = new System.Windows.Forms.Label();
			this.bAddChecked = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.txtFilter = new System.Windows.Forms.TextBox();
			this.dgLookup = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// labInstructions
			// 
			this.labInstructions.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labInstructions.Location = new System.Drawing.Point(8, 8);
			this.labInstructions.Name = "labInstructions";
			this.labInstructions.Size = new System.Drawing.Size(264, 40);
			this.labInstructions.TabIndex = 0;
			this.labInstructions.Text = "label1";
			// 
			// bAddChecked
			// 
			this.bAddChecked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.bAddChecked.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bAddChecked.Location = new System.Drawing.Point(200, 320);
			this.bAddChecked.Name = "bAddChecked";
			this.bAddChecked.Size = new System.Drawing.Size(80, 23);
			this.bAddChecked.TabIndex = 2;
			this.bAddChecked.Text = "Add Selected";
			this.bAddChecked.Click += new System.EventHandler(this.bAddChecked_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(67, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Filter Text:";
			// 
			// txtFilter
			// 
			this.txtFilter.Location = new System.Drawing.Point(72, 56);
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(96, 20);
			this.txtFilter.TabIndex = 4;
			this.txtFilter.Text = "";
			this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
			// 
			// dgLookup
			// 
			this.dgLookup.Location = new System.Drawing.Point(8, 80);
			this.dgLookup.Name = "dgLookup";
			this.dgLookup.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.dgLookup.Size = new System.Drawing.Size(272, 238);
			this.dgLookup.TabIndex = 5;
			// 
			// Lookup
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(292, 350);
			this.ControlBox = false;
			this.Controls.Add(this.dgLookup);
			this.Controls.Add(this.txtFilter);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bAddChecked);
			this.Controls.Add(this.labInstructions);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Lookup";
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Lookup";
			this.Load += new System.EventHandler(this.Lookup_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void bAddChecked_Click(object sender, System.EventArgs e)
		{
			// Cleared first so the result reflects only the current selection.
			this.selectedItems.Clear();
			// Items are DataRowView objects because the list is bound to a DataView in
			// RefreshLookup.
			foreach(DataRowView row in this.dgLookup.SelectedItems)
			{
				this.selectedItems.Add(row["ID"].ToString());
			}
			this.Close();
		}

		private void txtFilter_TextChanged(object sender, System.EventArgs e)
		{
			this.RefreshLookup();
		}

		public System.Windows.Forms.SelectionMode selectionMode
		{
			set
			{
				// Any value other than One, including MultiExtended or None, switches the list to
				// MultiSimple, where each click toggles an item.
				if (value == System.Windows.Forms.SelectionMode.One)
				{
					this.dgLookup.SelectionMode = System.Windows.Forms.SelectionMode.One;
				}
				else
				{
					this.dgLookup.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
				}
			}
		}

		private void Lookup_Load(object sender, System.EventArgs e)
		{
			basesql = "select EMPLOYID AS ID, ltrim(rtrim(LASTNAME)) + ', ' + ltrim(rtrim(FRSTNAME)) AS NAME, RTRIM(LTRIM(EMPLOYID)) + ' - ' + ltrim(rtrim(LASTNAME)) + ', ' + ltrim(rtrim(FRSTNAME)) AS display from UPR00100";
			if (this.thistype == LookupTypes.EmployeeClass)
			{
				basesql = "select EMPLCLAS AS ID, DSCRIPTN, RTRIM(LTRIM(EMPLCLAS)) + ' - ' + DSCRIPTN AS display from UPR41200";
			}
			this.RefreshLookup();
		}
						

		private void RefreshLookup()
		{
			// Builds a prefix match on the ID column with single quotes doubled, so typing O'B
			// produces like 'O''B%'. An empty filter gives like '%', which lists every row.
			string sql = basesql + " where " + ((this.thistype == LookupTypes.Employee)?" EMPLOYID ":" EMPLCLAS ") + " like '" + txtFilter.Text.Replace("'", "''") + "%'";
			sql += "order by " + ((this.thistype == LookupTypes.Employee)?" EMPLOYID ":" EMPLCLAS");
			DataView view = new DataView(SqlUtils.ExecuteReader(sql, MainForm.Connection1));
			// The list shows the combined ID-and-name column while ID is kept as the value; the
			// DataSource is reassigned on every refresh.
			this.dgLookup.DisplayMember = "display";
			this.dgLookup.ValueMember = "ID";
			this.dgLookup.DataSource = view;
		}

		public enum LookupTypes{Employee, EmployeeClass}
	}
}
