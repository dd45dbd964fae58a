/*
 * Shows one accrual schedule as a sentence: the rule range and rate as bold labels, an editable
 * earn amount and span, and a read-only second earn amount. The control holds a reference to the
 * Schedule it was given and writes edits straight into it, through the text box's Leave event and
 * the combo box's selection event. UpdateSchedule fills the labels and also copies the second earn
 * amount and span into the schedule.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using Syvetix.GSUtils;
using GSPTOCalcLibrary;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for RateControl.
	/// </summary>
	public class RateControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label labstart;
		private System.Windows.Forms.Label labruleamount1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labruleamount2;
		private System.Windows.Forms.Label labRuleRate;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbEarnAmount1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbEarnSpan1;
		private System.Windows.Forms.Label labEarn2;
		private System.Windows.Forms.Label label4;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The schedule shown and edited by this control; edits change the caller's object, not a
		/// copy.
		/// </summary>
		public Schedule schedule;

		/// <summary>
		/// UpdateSchedule runs first so the schedule field is set before the combo box selection
		/// below raises SelectedValueChanged, which writes the selected text back into
		/// schedule.EarnSpan1.
		/// </summary>
		public RateControl(Schedule s, string earnamount2, string earnspan2)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			UpdateSchedule(s, earnamount2, earnspan2);

			// update control to show the specific values of the given schedule
			if(s.EarnAmount1 != 0) 
			{
				tbEarnAmount1.Text = (s.EarnAmount1 == 0) ? s.EarnAmount1.ToString() : s.EarnAmount1.ToString("0.#######");
			}

			if(s.EarnSpan1 != null && s.EarnSpan1 != string.Empty)
			{
				// Matches the stored span to a combo item by its display text, ignoring case; if
				// no item matches, nothing is selected.
				foreach(string items in cbEarnSpan1.Items)
				{
					if(items.ToLower() == Utils.GetTextFromSpan(s.EarnSpan1).ToLower())
					{
						cbEarnSpan1.SelectedItem = items;
						break;
					}
				}
			}
			else 
			{
				// An empty span selects "Hours", and the selection event stores "Hours" in the
				// schedule.
				cbEarnSpan1.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Fills the rule labels from s and copies earnamount2 and earnspan2 into s. A zero rule
		/// amount shows as "0".
		/// </summary>
		public void UpdateSchedule(Schedule s, string earnamount2, string earnspan2)
		{
			schedule = s;


				
                labruleamount1.Text = (s.RuleAmount1 == 0) ? s.RuleAmount1.ToString() : s.RuleAmount1.ToString("0.#######");
                labruleamount2.Text = (s.RuleAmount2 == 0) ? s.RuleAmount2.ToString() : s.RuleAmount2.ToString("0.#######");
		
				labRuleRate.Text = EnumHelper.GetEnglishFromSpanString(s.RuleRate1);

				// An empty RuleRate1 replaces whatever label text EnumHelper returned.
				if(s.RuleRate1 == null || s.RuleRate1 == String.Empty)
				{
					labRuleRate.Text = "years with the company";
				}

				if(s.RuleSpan1 != null && s.RuleSpan1 != string.Empty)
				{
                    // Adds the look-back window, e.g. RuleAmount3 of 12 with a month span gives "
                    // over the past 12 " followed by that span's text.
                    labRuleRate.Text += " over the past " + s.RuleAmount3.ToString("0.#######") + " " + Utils.GetTextFromSpan(s.RuleSpan1);
				}
				
				try
				{
					// Any exception from parsing earnamount2 is ignored.
					MathUtils.TryDecimal(earnamount2, out s.EarnAmount2);
				}
				catch{}

				s.EarnSpan2 = earnspan2;

                // The label shows earnamount2 as passed, not the parsed value.
                labEarn2.Text = earnamount2;

				labEarn2.Text += " " + Utils.GetTextFromSpan(earnspan2);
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labstart = new System.Windows.Forms.Label();
			this.labruleamount1 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labruleamount2 = new System.Windows.Forms.Label();
			this.labRuleRate = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tbEarnAmount1 = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbEarnSpan1 = new System.Windows.Forms.ComboBox();
			this.labEarn2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labstart
			// 
			this.labstart.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.labstart.Location = new System.Drawing.Point(8, 2);
			this.labstart.Name = "labstart";
			this.labstart.Size = new System.Drawing.Size(136, 23);
			this.labstart.TabIndex = 0;
			this.labstart.Text = "Employees that work over";
			this.labstart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labruleamount1
			// 
			this.labruleamount1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labruleamount1.Location = new System.Drawing.Point(134, 2);
			this.labruleamount1.Name = "labruleamount1";
			this.labruleamount1.Size = new System.Drawing.Size(42, 23);
			this.labruleamount1.TabIndex = 1;
			this.labruleamount1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label1
			// 
			this.label1.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label1.Location = new System.Drawing.Point(176, 2);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "but no more than";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labruleamount2
			// 
			this.labruleamount2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labruleamount2.Location = new System.Drawing.Point(264, 2);
			this.labruleamount2.Name = "labruleamount2";
			this.labruleamount2.Size = new System.Drawing.Size(48, 23);
			this.labruleamount2.TabIndex = 3;
			this.labruleamount2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labRuleRate
			// 
			this.labRuleRate.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.labRuleRate.Location = new System.Drawing.Point(312, 2);
			this.labRuleRate.Name = "labRuleRate";
			this.labRuleRate.Size = new System.Drawing.Size(264, 23);
			this.labRuleRate.TabIndex = 4;
			this.labRuleRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label2.Location = new System.Drawing.Point(32, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 23);
			this.label2.TabIndex = 5;
			this.label2.Text = "will earn";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tbEarnAmount1
			// 
			this.tbEarnAmount1.Location = new System.Drawing.Point(80, 22);
			this.tbEarnAmount1.Name = "tbEarnAmount1";
			this.tbEarnAmount1.Size = new System.Drawing.Size(56, 20);
			this.tbEarnAmount1.TabIndex = 6;
			this.tbEarnAmount1.Text = "";
			this.tbEarnAmount1.Leave += new System.EventHandler(this.tbEarnAmount1_Leave);
			// 
			// label3
			// 
			this.label3.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label3.Location = new System.Drawing.Point(242, 22);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 23);
			this.label3.TabIndex = 7;
			this.label3.Text = "of PTO for every";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbEarnSpan1
			// 
			this.cbEarnSpan1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEarnSpan1.Items.AddRange(new object[] {
															 "Hours",
															 "Days",
															 "Weeks",
															 "Years",
															 "AvgWks",
															 "SchWks"});
			this.cbEarnSpan1.Location = new System.Drawing.Point(144, 22);
			this.cbEarnSpan1.Name = "cbEarnSpan1";
			this.cbEarnSpan1.Size = new System.Drawing.Size(96, 21);
			this.cbEarnSpan1.TabIndex = 8;
			this.cbEarnSpan1.SelectedValueChanged += new System.EventHandler(this.cbEarnSpan1_SelectedValueChanged);
			// 
			// labEarn2
			// 
			this.labEarn2.ForeColor = System.Drawing.Color.Green;
			this.labEarn2.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.labEarn2.Location = new System.Drawing.Point(325, 22);
			this.labEarn2.Name = "labEarn2";
			this.labEarn2.Size = new System.Drawing.Size(91, 23);
			this.labEarn2.TabIndex = 9;
			this.labEarn2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
			this.label4.Location = new System.Drawing.Point(416, 22);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 23);
			this.label4.TabIndex = 10;
			this.label4.Text = "worked.";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// RateControl
			// 
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labEarn2);
			this.Controls.Add(this.cbEarnSpan1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.tbEarnAmount1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labRuleRate);
			this.Controls.Add(this.labruleamount2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labruleamount1);
			this.Controls.Add(this.labstart);
			this.Name = "RateControl";
			this.Size = new System.Drawing.Size(584, 48);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Parses the typed amount into schedule.EarnAmount1 when the box loses focus. Empty text
		/// leaves the schedule unchanged, and on an exception the box is reset to the stored value.
		/// </summary>
		private void tbEarnAmount1_Leave(object sender, System.EventArgs e)
		{

			// this try-catch code will set schedule values.  Revert to 
			// previous value if try-catch fails.
			try 
			{
				if(tbEarnAmount1.Text != string.Empty)
				{
					MathUtils.TryDecimal(tbEarnAmount1.Text, out schedule.EarnAmount1);
				}
			}
			catch(Exception) 
			{
                tbEarnAmount1.Text = (schedule.EarnAmount1 == 0) ? schedule.EarnAmount1.ToString() : schedule.EarnAmount1.ToString("0.#######");
			}
		}

		/// <summary>
		/// Stores the combo item's display text, such as "Days", as the schedule's earn span.
		/// </summary>
		private void cbEarnSpan1_SelectedValueChanged(object sender, System.EventArgs e)
		{
			schedule.EarnSpan1 = cbEarnSpan1.Text;
		}


	}
}
