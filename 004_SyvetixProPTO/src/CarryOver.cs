/*
 * Edits the carry-over rules for one PTO type, identified by the typeid given to the constructor.
 * On load it fills the combo boxes with fixed date and type choices plus custom HR date columns,
 * reads employee classes, restores the type's saved expiration start date, and shows the type's
 * existing rule rows through LoadCarries. Add inserts a row into ptocarries and Delete removes the
 * row tracked in rowNumber, each followed by LoadCarries to refresh the grid. OK writes the
 * expiration settings back to ptotypes and closes the form. The ExecuteReader and ExecuteNonQuery
 * calls need the shared MainForm.Connection1 already open, since nothing here opens it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	public class CarryOver : System.Windows.Forms.Form
	{
		#region Constructor
		/// <summary>
		/// The typeid is kept for every query the form runs, so all reads and writes are limited to
		/// that single PTO type.
		/// </summary>
		public CarryOver(string typeid)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.typeid = typeid;
		}
		#endregion

		#region Dispose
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
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CarryOver));
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.dtCarryExpCustomDate = new System.Windows.Forms.DateTimePicker();
            this.btnAdd = new System.Windows.Forms.Button();
            this.dgMaxes = new System.Windows.Forms.DataGrid();
            this.label9 = new System.Windows.Forms.Label();
            this.txtMaxHours = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.txtMaxYears = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.txtMinYears = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbEmpClass = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cbCarryExpDateId = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbCarryDateID = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbCarryType = new System.Windows.Forms.ComboBox();
            this.panCust = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dgMaxes)).BeginInit();
            this.panCust.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnDelete
            // 
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDelete.Location = new System.Drawing.Point(8, 280);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(128, 23);
            this.btnDelete.TabIndex = 36;
            this.btnDelete.Text = "Delete Row";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnOk
            // 
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOk.Location = new System.Drawing.Point(600, 288);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 35;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // dtCarryExpCustomDate
            // 
            this.dtCarryExpCustomDate.CustomFormat = "MMMM dd";
            this.dtCarryExpCustomDate.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtCarryExpCustomDate.Location = new System.Drawing.Point(48, 4);
            this.dtCarryExpCustomDate.MaxDate = new System.DateTime(2000, 12, 31, 0, 0, 0, 0);
            this.dtCarryExpCustomDate.MinDate = new System.DateTime(2000, 1, 1, 0, 0, 0, 0);
            this.dtCarryExpCustomDate.Name = "dtCarryExpCustomDate";
            this.dtCarryExpCustomDate.Size = new System.Drawing.Size(116, 20);
            this.dtCarryExpCustomDate.TabIndex = 34;
            this.dtCarryExpCustomDate.Value = new System.DateTime(2000, 12, 12, 0, 0, 0, 0);
            // 
            // btnAdd
            // 
            this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAdd.Location = new System.Drawing.Point(8, 144);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(32, 23);
            this.btnAdd.TabIndex = 33;
            this.btnAdd.Text = "Add";
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // dgMaxes
            // 
            this.dgMaxes.AllowSorting = false;
            this.dgMaxes.CaptionVisible = false;
            this.dgMaxes.ColumnHeadersVisible = false;
            this.dgMaxes.DataMember = "";
            this.dgMaxes.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgMaxes.Location = new System.Drawing.Point(8, 168);
            this.dgMaxes.Name = "dgMaxes";
            this.dgMaxes.ReadOnly = true;
            this.dgMaxes.RowHeadersVisible = false;
            this.dgMaxes.Size = new System.Drawing.Size(672, 112);
            this.dgMaxes.TabIndex = 32;
            this.dgMaxes.CurrentCellChanged += new System.EventHandler(this.dgMaxes_CurrentCellChanged);
            this.dgMaxes.Click += new System.EventHandler(this.dgMaxes_Click);
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(524, 128);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(72, 16);
            this.label9.TabIndex = 31;
            this.label9.Text = "Max Hours";
            // 
            // txtMaxHours
            // 
            this.txtMaxHours.Location = new System.Drawing.Point(524, 144);
            this.txtMaxHours.Name = "txtMaxHours";
            this.txtMaxHours.Size = new System.Drawing.Size(67, 20);
            this.txtMaxHours.TabIndex = 30;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(243, 128);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(104, 16);
            this.label8.TabIndex = 29;
            this.label8.Text = "Max Years of Exp";
            // 
            // txtMaxYears
            // 
            this.txtMaxYears.Location = new System.Drawing.Point(243, 144);
            this.txtMaxYears.Name = "txtMaxYears";
            this.txtMaxYears.Size = new System.Drawing.Size(100, 20);
            this.txtMaxYears.TabIndex = 28;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(146, 128);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(96, 16);
            this.label7.TabIndex = 27;
            this.label7.Text = "Min Years of Exp";
            // 
            // txtMinYears
            // 
            this.txtMinYears.Location = new System.Drawing.Point(146, 144);
            this.txtMinYears.Name = "txtMinYears";
            this.txtMinYears.Size = new System.Drawing.Size(97, 20);
            this.txtMinYears.TabIndex = 26;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(42, 128);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 16);
            this.label6.TabIndex = 25;
            this.label6.Text = "Employee Class";
            // 
            // cbEmpClass
            // 
            this.cbEmpClass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEmpClass.Location = new System.Drawing.Point(42, 144);
            this.cbEmpClass.Name = "cbEmpClass";
            this.cbEmpClass.Size = new System.Drawing.Size(104, 21);
            this.cbEmpClass.TabIndex = 24;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(40, 23);
            this.label5.TabIndex = 23;
            this.label5.Text = "Date:";
            // 
            // cbCarryExpDateId
            // 
            this.cbCarryExpDateId.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCarryExpDateId.Location = new System.Drawing.Point(212, 64);
            this.cbCarryExpDateId.Name = "cbCarryExpDateId";
            this.cbCarryExpDateId.Size = new System.Drawing.Size(216, 21);
            this.cbCarryExpDateId.TabIndex = 22;
            this.cbCarryExpDateId.SelectedIndexChanged += new System.EventHandler(this.cbCarryExpDateId_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(200, 23);
            this.label4.TabIndex = 21;
            this.label4.Text = "For the rules below, a year is based on";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(632, 48);
            this.label1.TabIndex = 37;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // cbCarryDateID
            // 
            this.cbCarryDateID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCarryDateID.Location = new System.Drawing.Point(343, 144);
            this.cbCarryDateID.Name = "cbCarryDateID";
            this.cbCarryDateID.Size = new System.Drawing.Size(181, 21);
            this.cbCarryDateID.TabIndex = 38;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(343, 128);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(104, 16);
            this.label2.TabIndex = 39;
            this.label2.Text = "Carry Over Date";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(592, 128);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(64, 16);
            this.label3.TabIndex = 41;
            this.label3.Text = "Carry Type";
            // 
            // cbCarryType
            // 
            this.cbCarryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCarryType.Location = new System.Drawing.Point(592, 144);
            this.cbCarryType.Name = "cbCarryType";
            this.cbCarryType.Size = new System.Drawing.Size(72, 21);
            this.cbCarryType.TabIndex = 40;
            // 
            // panCust
            // 
            this.panCust.Controls.Add(this.label5);
            this.panCust.Controls.Add(this.dtCarryExpCustomDate);
            this.panCust.Location = new System.Drawing.Point(432, 60);
            this.panCust.Name = "panCust";
            this.panCust.Size = new System.Drawing.Size(192, 32);
            this.panCust.TabIndex = 42;
            // 
            // CarryOver
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(682, 317);
            this.Controls.Add(this.panCust);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbCarryType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbCarryDateID);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.dgMaxes);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txtMaxHours);
            this.Controls.Add(this.txtMaxYears);
            this.Controls.Add(this.txtMinYears);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cbEmpClass);
            this.Controls.Add(this.cbCarryExpDateId);
            this.Controls.Add(this.label4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CarryOver";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Carry-Over Logic";
            this.Load += new System.EventHandler(this.CarryOver_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgMaxes)).EndInit();
            this.panCust.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		#region Private Members
		/// <summary>
		/// Index of the selected grid row, or -1 when no row is selected; btnDelete_Click does
		/// nothing while it is -1.
		/// </summary>
		int rowNumber = -1;
        private System.Windows.Forms.Button btnDelete;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.DateTimePicker dtCarryExpCustomDate;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.DataGrid dgMaxes;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox txtMaxHours;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txtMaxYears;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtMinYears;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbEmpClass;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbCarryExpDateId;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;
        private System.Windows.Forms.ComboBox cbCarryDateID;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbCarryType;
        private System.Windows.Forms.Panel panCust;
        private string typeid;
		#endregion

		#region "Window Events"
	
		private void CarryOver_Load(object sender, System.EventArgs e)
		{
			// Fetched once and reused for both date lists below, so each custom HR date column
			// shows up in both combo boxes.
			ArrayList customDateList = AdditionalDetails.GetHRCustomDateColumnNames(MainForm.Connection1);
			ArrayList dateList;

			//============
			// Carry-Over Date
			//==============
			dateList = new ArrayList();
			// The ID values in this list are what SelectedValue returns, and btnOk_Click and
			// cbCarryExpDateId_SelectedIndexChanged compare against "CUSTOM" from it.
			dateList.Add(new EmpListItem("CALYR", "a calendar year"));
			dateList.Add(new EmpListItem("HIRE", "an employee's hire date"));
			dateList.Add(new EmpListItem("ADJHIR", "an employee's adjusted hire date"));
			dateList.Add(new EmpListItem("SEN", "HR seniority date"));
			dateList.Add(new EmpListItem("UNSEN", "union seniority date"));
			dateList.Add(new EmpListItem("CUSTOM", "a custom date (enter below)"));

			// For custom HR columns the label is used as both ID and display text, so the saved
			// value has to be mapped back through GetColumnFromLabel when it is written.
			foreach (string s in customDateList)
				dateList.Add(new EmpListItem(AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1), AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1) + " Anniversary (Custom HR)"));
												   
			//	Cboxes
			//========
			cbCarryExpDateId.ValueMember = "ID"; 
			cbCarryExpDateId.DisplayMember = "Name"; 
			// Setting DataSource selects the first item, which raises SelectedIndexChanged and
			// sets the custom-date panel's visibility right away.
			cbCarryExpDateId.DataSource = dateList;

			//============
			// Carry-Over Date
			//==============
			dateList = new ArrayList();
			// This second list feeds the carry-over date used by each rule row, which is separate
			// from the expiration start date chosen above.
			dateList.Add(new EmpListItem("ADJANN", "On each Adjusted Hire Date"));
			dateList.Add(new EmpListItem("CALYR", "At Beginning of Calendar Year"));
			dateList.Add(new EmpListItem("HIRANN","On each Hire Date Anniversary"));
			dateList.Add(new EmpListItem("SEN", "HR seniority date"));

			foreach (string s in customDateList)
				dateList.Add(new EmpListItem(AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1), AdditionalDetails.GetLabelFromColumn(s, MainForm.Connection1) + " Anniversary (Custom HR)"));

			//	Cboxes
			//========
			cbCarryDateID.ValueMember = "ID"; 
			cbCarryDateID.DisplayMember = "Name"; 
			cbCarryDateID.DataSource = dateList;

			//=============
			// Carry-Over Type
			//==============
			dateList = new ArrayList();
			// P and A are the codes stored in carryovermaxtype; LoadCarries turns P back into
			// Percent and any other code into Hours for display.
			dateList.Add(new EmpListItem("P", "Percent"));
			dateList.Add(new EmpListItem("A", "Hours"));

			//	Cboxes
			//========
			cbCarryType.ValueMember = "ID"; 
			cbCarryType.DisplayMember = "Name"; 
			cbCarryType.DataSource = dateList;

			//======================
			// Employee Class
			//	================
			using (SqlCommand cmd = new SqlCommand())
			{
				try
				{
					cmd.Connection = MainForm.Connection1;
					cmd.CommandText = "select EMPLCLAS AS ID, DSCRIPTN, RTRIM(LTRIM(EMPLCLAS)) + '-' + DSCRIPTN AS display from UPR41200 ORDER BY EMPLCLAS";
					DataTable dtEmpClasses = new DataTable();
					SqlDataAdapter da = new SqlDataAdapter(cmd);
					da.Fill(dtEmpClasses);
					// A synthetic ALL row is put at index 0 so rules can apply to every class;
					// btnAdd_Click resets the combo to index 0, which selects it.
					DataRow dr = dtEmpClasses.NewRow();
					dr["ID"] = "ALL";
					dr["display"] = "All Classes";
					dtEmpClasses.Rows.InsertAt(dr, 0);
					// The combo shows the ID column, so entries read as class codes and the
					// inserted row reads ALL rather than its display text.
					cbEmpClass.DisplayMember = "ID";
					cbEmpClass.ValueMember = "ID";
					cbEmpClass.DataSource = dtEmpClasses;
				}
				catch (Exception ex)
				{
					VisualUtils.ShowError("Error retrieveing employee classes.  Close Professional PTO, ensure your Great Plains server is running properly and try again.", "Error");
					Logger.WriteToLog(ex, "Could not retrieve employee classes");
					// Returning after Close skips loading saved values and the grid, which would
					// otherwise run against a form that is closing.
					Close();
					return;
				}
			}

			//============================
			// Retrieving Last Used Values
			//=============================
			using (SqlCommand cmd = new SqlCommand())
			{
				try
				{
					cmd.Connection = MainForm.Connection1;
					cmd.CommandText = "SELECT carryoverexpstartdateid, carryoverexpcustomdate FROM ptotypes WHERE typeid=@typeid";
					cmd.Parameters.AddWithValue("@typeid", typeid);
					using (SqlDataReader dr = cmd.ExecuteReader())
					{
						if (dr.Read())
						{
							// get the columns
							string carryexp = dr.GetString(dr.GetOrdinal("carryoverexpstartdateid"));
							object custom = dr["carryoverexpcustomdate"];

							//get the values
							DateTime theDate = new DateTime(2000, DateTime.Now.Month, DateTime.Now.Day);

							if (custom != null && custom != DBNull.Value)
							{
								theDate = (DateTime)custom;
								theDate = new DateTime(2000, theDate.Month, theDate.Day);
							}

							//set the values
							cbCarryExpDateId.SelectedValue = AdditionalDetails.GetLabelFromColumn(carryexp, MainForm.Connection2);
							dtCarryExpCustomDate.Value = theDate;
						}
					}

					// The grid is filled only after the saved values are applied, and an error in
					// either step shows the same message and closes the form.
					LoadCarries();
				}
				catch (Exception ex)
				{
					VisualUtils.ShowError("Unable to retrieve information from the database.  Close Profesional PTO, ensure your Great Plains server is running properly, and try again.", "Error");
					Logger.WriteToLog(ex, "Could not get carry-over information");
					Close();
				}
			}
		}
		#endregion
		#region General
		/// <summary>
		/// Rebuilds the grid from ptocarries each time it is called, replacing its DataSource with
		/// a new table, so the grid always reflects the database after an add or delete.
		/// </summary>
		private void LoadCarries()
		{
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				DataTable dtCarries = new DataTable();

				// The join swaps the stored date id for its datetext, and the CASE turns the type
				// code into a word, so the grid shows readable values instead of codes.
				cmd.CommandText = "SELECT empclassid, begyear, endyear, datetext, carryovermax, " +
					"CASE WHEN carryovermaxtype='P' THEN 'Percent' ELSE 'Hours' END AS carryovermaxtype FROM ptocarries JOIN ptodates d ON d.dateid=carryoverdateid WHERE ptotypeid=@typeid";
				cmd.Parameters.Clear();
				cmd.Parameters.AddWithValue("@typeid", typeid);
				SqlDataAdapter adapter = new SqlDataAdapter(cmd);
				adapter.Fill(dtCarries);

				// Display the DataTable
				dgMaxes.DataSource = dtCarries;

				// Define the display columns
				DataGridTableStyle tableStyle = new DataGridTableStyle();
				DataGridTextBoxColumn colCol;

				// Column headers are hidden on the grid, so the bold labels above it act as
				// headings, and this column order follows them: class, min years, max years, date,
				// max, type.
				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "empclassid";
				colCol.Width = 101;
				tableStyle.GridColumnStyles.Add(colCol);

				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "begyear";
				colCol.Width = 98;
				tableStyle.GridColumnStyles.Add(colCol);

				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "endyear";
				colCol.Width = 100;
				tableStyle.GridColumnStyles.Add(colCol);

				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "datetext";
				colCol.Width = 180;
				tableStyle.GridColumnStyles.Add(colCol);

				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "carryovermax";
				colCol.Width = 71;
				tableStyle.GridColumnStyles.Add(colCol);

				colCol = new DataGridTextBoxColumn();
				colCol.MappingName = "carryovermaxtype";
				colCol.Width = 70;
				tableStyle.GridColumnStyles.Add(colCol);

				// Add the collection of columns to the table manager
				dgMaxes.TableStyles.Clear();
				dgMaxes.TableStyles.Add(tableStyle);
			}
		}
		#endregion
		#region Property Events
		private void cbCarryExpDateId_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The custom-date picker is shown only when the expiration start is CUSTOM; a null
			// SelectedValue during data binding hides it.
			panCust.Visible = cbCarryExpDateId.SelectedValue != null && cbCarryExpDateId.SelectedValue.ToString() == "CUSTOM";
		}
		#endregion
		#region Button Events
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Every required input is checked before parsing, so an empty field gives one combined
			// message instead of a parse error.
			if (cbEmpClass.SelectedIndex == -1 || txtMaxHours.Text == "" || txtMinYears.Text == "" || txtMaxYears.Text == "" || cbCarryType.SelectedIndex == -1 || cbCarryExpDateId.SelectedIndex == -1)
			{
				VisualUtils.ShowInfo("Please ensure an Employee Type has been selected, all text fields have been filled in and a carry-over date and carry-over type have been selected.", "Incomplete information");
				return;
			}

			int mnyr = -1;
			int mxyr = -1;
			decimal carryhrs = -1;

			// Each value is parsed on its own so the message names the field that failed; for
			// example "2.5" fails for the years but passes for Max Hours, which is a decimal.
			try { mnyr = int.Parse(txtMinYears.Text); }
			catch (Exception ex) { ex.ToString(); VisualUtils.ShowInfo("Please ensure an whole number (ex. 1, 4, 5) was entered for the Min Year", "Incorrect information"); return; }
			try { mxyr = int.Parse(txtMaxYears.Text); }
			catch (Exception ex) { ex.ToString(); VisualUtils.ShowInfo("Please ensure an whole number (ex. 1, 4, 5) was entered for the Max Year", "Incorrect information"); return; }
			try { carryhrs = decimal.Parse(txtMaxHours.Text); }
			catch (Exception ex) { ex.ToString(); VisualUtils.ShowInfo("Please ensure an whole number (ex. 1, 4, 5) was entered for the Max Hours", "Incorrect information"); return; }

			// convert carry over date to column
			string carryover = AdditionalDetails.GetColumnFromLabel(cbCarryDateID.SelectedValue.ToString());
			
			// convert carry type to column
			string cot = cbCarryType.SelectedValue.ToString();

			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				// The VALUES list is positional, so it depends on the column order of ptocarries:
				// type, class, begin year, end year, date id, max, max type. Parameters bind by
				// name, so the order of the Add calls does not matter.
				cmd.CommandText = "INSERT INTO ptocarries VALUES(@typeid, @empclassid, @begyear, @endyear, @carryoverdateid, @max, @carryovermaxtype)";
				cmd.Parameters.AddWithValue("@typeid", typeid);
				cmd.Parameters.AddWithValue("@empclassid", cbEmpClass.SelectedValue);
				cmd.Parameters.AddWithValue("@begyear", mnyr);
				cmd.Parameters.AddWithValue("@endyear", mxyr);
				cmd.Parameters.AddWithValue("@carryoverdateid", carryover);
				cmd.Parameters.AddWithValue("@carryovermaxtype", cot);
				cmd.Parameters.AddWithValue("@max", carryhrs);
				try { cmd.ExecuteNonQuery(); }
				catch (Exception ex)
				{
					VisualUtils.ShowError("Error saving carry-over to the database.  Please ensure your Great Plains server is operating normally and try again.", "Error");
					Logger.WriteToLog(ex, "Unable to save carry-over");
					Close();
				}
			}


			// The inputs are cleared for the next entry, and index 0 brings the combos back to
			// their first items, ALL for the employee class.
			cbEmpClass.SelectedIndex = 0;
			txtMinYears.Text = "";
			txtMaxYears.Text = "";
			cbCarryDateID.SelectedIndex = 0;
			txtMaxHours.Text = "";
			cbCarryType.SelectedIndex = 0;

			LoadCarries();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if (rowNumber != -1)
			{
				// Grid sorting is turned off, so the grid's row index matches the DataTable's row
				// index and picks the row the user clicked.
				DataRow row = ((DataTable)dgMaxes.DataSource).Rows[rowNumber];
				string empclass = row["empclassid"].ToString();
				// The casts need begyear and endyear to come back as int columns from the
				// database.
				int begyear = (int)row["begyear"];
				int endyear = (int)row["endyear"];

				using (SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = MainForm.Connection1;
					// A row is matched by type, class and year range, so this deletes every
					// ptocarries row that shares those four values.
					cmd.CommandText = "DELETE FROM ptocarries WHERE ptotypeid=@typeid AND empclassid=@empclass AND begyear=@begyear AND endyear=@endyear";
					cmd.Parameters.AddWithValue("@typeid", typeid);
					cmd.Parameters.AddWithValue("@empclass", empclass);
					cmd.Parameters.AddWithValue("@begyear", begyear);
					cmd.Parameters.AddWithValue("@endyear", endyear);
					cmd.ExecuteNonQuery();
				}

				LoadCarries();
			}
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// For the built-in choices the label mapping should leave the ID unchanged, so CUSTOM
			// is still recognised in the check below.
			string carryexp = AdditionalDetails.GetColumnFromLabel(cbCarryExpDateId.SelectedValue.ToString());

			// DateTime.MinValue marks that no custom date applies, and it is written as NULL
			// below.
			DateTime custom = DateTime.MinValue;

			if (carryexp == "CUSTOM")
			{
				custom = dtCarryExpCustomDate.Value;
			}

			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = MainForm.Connection1;
				cmd.CommandText = "UPDATE ptotypes SET " +
					"carryoverexpstartdateid=@carryoverexpstartdateid, " +
					"carryoverexpcustomdate=@carryoverexpcustomdate WHERE typeid=@typeid";
				cmd.Parameters.AddWithValue("@typeid", typeid);
				cmd.Parameters.AddWithValue("@carryoverexpstartdateid", carryexp);
				// The picker value is stored with its year of 2000; only the month and day are
				// used when it is loaded again.
				cmd.Parameters.AddWithValue("@carryoverexpcustomdate", custom == DateTime.MinValue ? DBNull.Value : (object)custom);

				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					VisualUtils.ShowError("Error saving details to the database.  Please exist Professional PTO, ensure your Great Plain server is operating normally, and try again.", "Error saving");
					Logger.WriteToLog(ex, "Could not save Carryover details");
					Close();
				}
			}

			Close();
		}

		/// <summary>
		/// Shares its logic with dgMaxes_CurrentCellChanged: an empty table clears the selection,
		/// and a negative current row keeps the previous selection when there is one.
		/// </summary>
		private void dgMaxes_Click(object sender, System.EventArgs e)
		{
			if (((DataTable)dgMaxes.DataSource).Rows.Count == 0)
			{
				rowNumber = -1;
				return;
			}

			DataGridCell CurrCell = dgMaxes.CurrentCell;
			if (CurrCell.RowNumber < 0)
			{
				if (rowNumber == -1)
					return;
			}
			else
				rowNumber = dgMaxes.CurrentCell.RowNumber;

			// The whole row is highlighted so the row Delete will remove is visible to the user.
			dgMaxes.Select(rowNumber);
		}

		private void dgMaxes_CurrentCellChanged(object sender, System.EventArgs e)
		{
			// Runs when the current cell moves, including by keyboard, so rowNumber tracks the
			// selection even without a mouse click.
			if (((DataTable)dgMaxes.DataSource).Rows.Count == 0)
			{
				rowNumber = -1;
				return;
			}

			DataGridCell CurrCell = dgMaxes.CurrentCell;
			if (CurrCell.RowNumber < 0)
			{
				if (rowNumber == -1)
					return;
			}
			else
				rowNumber = dgMaxes.CurrentCell.RowNumber;

			dgMaxes.Select(rowNumber);
		}
		#endregion

	}
}
