/*
 * Lets a wizard step record whether employees under the current code get a one-time starting PTO
 * balance, stored as a row in ptoinitaccrue keyed by the code id. On entry the page looks up any
 * row for the code and, if one is found, selects Yes and fills the amount, unit and span controls.
 * On leaving, it either deletes the row (No) or replaces it with a new insert built from the
 * controls. WizSetupPage must run before WizLeavingPage, because it sets cs from the shared wizard
 * state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Syvetix.WizardControl;
using System.Data.SqlClient;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Specifies initial accrual settings for employees
	/// </summary>
	public class InitAccrue : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.RadioButton radNo;
		private System.Windows.Forms.RadioButton radYes;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtAmt;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtUnit;
		private System.Windows.Forms.ComboBox cbSpan;
		private System.Windows.Forms.Label label3;
		private System.ComponentModel.Container components = null;
		private CreateState cs;

		public InitAccrue()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
		/// O'Neil becomes O''Neil, and a null value becomes an empty string through
		/// Convert.ToString.
		/// </summary>
		private static string SqlQuote(object value)
		{
			return Convert.ToString(value).Replace("'", "''");
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			try
			{
				// Captured here and read again by WizLeavingPage to get the code id.
				cs = (CreateState)State;
				laberr.Text = string.Empty;
				DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;
				// Resets the span to Hours before the lookup, so it is overwritten only when a
				// stored row exists.
				cbSpan.SelectedIndex = 0;

				// Brings panel1's enabled state in line with the current radio selection; the
				// handler ignores its arguments, so nulls are fine.
				radYes_CheckedChanged(null,null);

				// Retrieve initial accrual data for this code
				string sql = "select * from ptoinitaccrue where ptocodeid = '" + SqlQuote(cs.TheCode.CodeId) + "'";

				using(GSSqlDataReader dr = SqlUtils.GetReader(sql, MainForm.Connection1))
				{
					// Only the first row is read; with no row the controls keep whatever selection
					// and text they already hold.
					if(dr.Read())
					{
						// Checking radYes raises CheckedChanged, which enables the panel.
						radYes.Checked = true;
						// The format drops trailing zeros up to ten decimals, so a stored 8.50
						// shows as 8.5 and 40.00 as 40.
						txtAmt.Text = dr.GetDecimal("hours").ToString("0.##########");
						txtUnit.Text = dr.GetDecimal("unit").ToString("0.##########");
						cbSpan.Text = Utils.GetTextFromSpan(dr.GetString("span"));
					}
				}
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "Error while setting up initial accruals.");
				laberr.Text = "There was an error setting up your initial accruals.  Professional PTO may not be properly installed or updated.";
			}
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			laberr.Text = "";

			try
			{
				// The No path checks sysobjects first, so choosing No also succeeds when the
				// ptoinitaccrue table does not exist; the Yes path has no such check.
				if(radNo.Checked)
				{
					// Delete any initial accrual if it exists
					SqlUtils.ExecuteNonQuery("if exists(select * from sysobjects where name like 'ptoinitaccrue') delete from ptoinitaccrue where ptocodeid = '" + SqlQuote(cs.TheCode.CodeId) + "'", MainForm.Connection1);
				}
				else
				{
					// Returning false reports the page as not ready to leave, with the reason
					// shown in laberr.
					if(! MathUtils.TryDecimal(txtAmt.Text) || ! MathUtils.TryDecimal(txtUnit.Text))
					{
						laberr.Text = "You must complete each text box with numeric amounts.";
						return false;
					}

					// Removing the existing row first makes the insert a replacement rather than a
					// second row for the same code.
					SqlUtils.ExecuteNonQuery("delete from ptoinitaccrue where ptocodeid = '" + SqlQuote(cs.TheCode.CodeId) + "'", MainForm.Connection1);

					// The parsed numbers are written with InvariantCulture, so a value the user
					// typed as 2,5 under a comma-decimal culture reaches SQL as 2.5. The span's
					// display text is converted back to its stored form.
					string sql = string.Format("insert into ptoinitaccrue (ptocodeid, unit, span, hours) values " +
						"('{0}',{1},'{2}',{3})", 
						SqlQuote(cs.TheCode.CodeId),
						decimal.Parse(txtUnit.Text).ToString(CultureInfo.InvariantCulture),
						SqlQuote(Utils.GetSpanFromText(cbSpan.Text)),
						decimal.Parse(txtAmt.Text).ToString(CultureInfo.InvariantCulture));

					SqlUtils.ExecuteNonQuery(sql, MainForm.Connection1);
				}
			}
			catch(Exception ex)
			{
				laberr.Text = "An unexpected error occurred while attempting to save your initial accrual options.";
				// Logging radYes shows which branch failed.
				Logger.WriteToLog(ex, "Error saving ptoinitaccrue stuffs; rad is " + radYes.Checked);
				return false;
			}

			return true;
		}

		#region Component Designer generated code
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.laberr = new System.Windows.Forms.Label();
			this.labInstructions = new System.Windows.Forms.Label();
			this.radNo = new System.Windows.Forms.RadioButton();
			this.radYes = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.cbSpan = new System.Windows.Forms.ComboBox();
			this.txtUnit = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtAmt = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// laberr
			// 
			this.laberr.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.laberr.ForeColor = System.Drawing.Color.Red;
			this.laberr.Location = new System.Drawing.Point(8, 280);
			this.laberr.Name = "laberr";
			this.laberr.Size = new System.Drawing.Size(520, 23);
			this.laberr.TabIndex = 11;
			// 
			// labInstructions
			// 
			this.labInstructions.Location = new System.Drawing.Point(16, 8);
			this.labInstructions.Name = "labInstructions";
			this.labInstructions.Size = new System.Drawing.Size(520, 24);
			this.labInstructions.TabIndex = 12;
			this.labInstructions.Text = "Do employees associated with this code get any time as a one-time starting balanc" +
				"e?";
			// 
			// radNo
			// 
			this.radNo.Checked = true;
			this.radNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radNo.Location = new System.Drawing.Point(24, 40);
			this.radNo.Name = "radNo";
			this.radNo.Size = new System.Drawing.Size(344, 24);
			this.radNo.TabIndex = 13;
			this.radNo.TabStop = true;
			this.radNo.Text = "No, we do not issue any one-time PTO amounts";
			this.radNo.CheckedChanged += new System.EventHandler(this.radYes_CheckedChanged);
			// 
			// radYes
			// 
			this.radYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radYes.Location = new System.Drawing.Point(24, 64);
			this.radYes.Name = "radYes";
			this.radYes.Size = new System.Drawing.Size(320, 24);
			this.radYes.TabIndex = 14;
			this.radYes.Text = "Yes, we do issue one-time PTO as indicated below:";
			this.radYes.CheckedChanged += new System.EventHandler(this.radYes_CheckedChanged);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.cbSpan);
			this.panel1.Controls.Add(this.txtUnit);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.txtAmt);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Location = new System.Drawing.Point(40, 88);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(344, 64);
			this.panel1.TabIndex = 15;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(240, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 23);
			this.label3.TabIndex = 5;
			this.label3.Text = "with the company.";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbSpan
			// 
			this.cbSpan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSpan.Items.AddRange(new object[] {
														"Hours",
														"Days",
														"Weeks",
														"Months"});
			this.cbSpan.Location = new System.Drawing.Point(112, 32);
			this.cbSpan.Name = "cbSpan";
			this.cbSpan.Size = new System.Drawing.Size(121, 21);
			this.cbSpan.TabIndex = 4;
			// 
			// txtUnit
			// 
			this.txtUnit.Location = new System.Drawing.Point(8, 32);
			this.txtUnit.Name = "txtUnit";
			this.txtUnit.TabIndex = 3;
			this.txtUnit.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(216, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "hours after their first";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtAmt
			// 
			this.txtAmt.Location = new System.Drawing.Point(112, 8);
			this.txtAmt.Name = "txtAmt";
			this.txtAmt.TabIndex = 1;
			this.txtAmt.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			this.label1.Text = "Employees receive";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// InitAccrue
			// 
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.radYes);
			this.Controls.Add(this.radNo);
			this.Controls.Add(this.labInstructions);
			this.Controls.Add(this.laberr);
			this.Name = "InitAccrue";
			this.Size = new System.Drawing.Size(544, 312);
			this.WizDescription = "Use the options below to set up any initial accruals for these employees.";
			this.WizTitle = "Specify Initial Accrual";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Both radio buttons share this handler, so the panel is enabled only while Yes is
		/// selected.
		/// </summary>
		private void radYes_CheckedChanged(object sender, System.EventArgs e)
		{
			panel1.Enabled = radYes.Checked;
		}
	}
}
