using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Wizard page that splits employees into groups by the rate at which they work (hours a week,
	/// days a year, ...). Each non-blank rule sentence becomes one Schedule on the code being built;
	/// the next page gives each group its PTO rate.
	/// </summary>
	public class NewRateCode : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label3;
		private SentencesControl sentencesControl1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbRuleRate1;
		private System.ComponentModel.Container components = null;
		private CreateState cs;

		public NewRateCode()
		{
			InitializeComponent();
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// Schedules are rebuilt from scratch on every leave, so going back and forth never
			// duplicates them.
			this.cs.TheCode.Schedules.Clear();

			foreach (SentenceControl s in sentencesControl1.Sentences)
			{
				Schedule sch = new Schedule();
				// The rate is shared by every group.
				sch.RuleRate1 = Utils.GetRateIdFromText(this.cbRuleRate1.Text);

				// Blank sentences are skipped; a partly filled sentence blocks leaving the page.
				if (!s.IsComplete && !s.IsBlank)
				{
					this.laberr.Text = "You must complete each of the sentences before continuing.";
					return false;
				}
				else if (!s.IsBlank)
				{
					try
					{
						sch.RuleAmount1 = Decimal.Parse(s.Values[0]);
						sch.RuleAmount2 = Decimal.Parse(s.Values[1]);
					}
					catch
					{
						this.laberr.Text = "You must enter numeric amounts for your sentences.";
						return false;
					}

					if (sch.RuleAmount1 >= sch.RuleAmount2)
					{
						this.laberr.Text = "You must enter valid ranges for each of your sentences.";
						return false;
					}

					cs.TheCode.Schedules.Add(sch);
				}
			}

			if (this.cs.TheCode.Schedules.Count < 1)
			{
				this.laberr.Text = "You must create at least one rule sentence.";
				return false;
			}

			return true;
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			this.laberr.Text = String.Empty;
			this.cs = (CreateState)this.State;

			// Setting the index raises cbRuleRate1_SelectedIndexChanged before Init, which only
			// acts once sentences exist.
			this.cbRuleRate1.SelectedIndex = 0;

			// Two '[' blanks per sentence, read back as Values[0] and Values[1].
			sentencesControl1.Init("Group of employees that work over [ but no more than [ " + this.cbRuleRate1.Text + ".", null);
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
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.laberr = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.sentencesControl1 = new Syvetix.ProPTO.SentencesControl();
			this.label6 = new System.Windows.Forms.Label();
			this.cbRuleRate1 = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// laberr
			// 
			this.laberr.ForeColor = System.Drawing.Color.Red;
			this.laberr.Location = new System.Drawing.Point(8, 280);
			this.laberr.Name = "laberr";
			this.laberr.Size = new System.Drawing.Size(520, 23);
			this.laberr.TabIndex = 11;
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label3.Location = new System.Drawing.Point(16, 96);
			this.label3.Name = "label3";
			this.label3.TabIndex = 16;
			this.label3.Text = "Rule Sentences:";
			// 
			// sentencesControl1
			// 
			this.sentencesControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.sentencesControl1.AutoScroll = true;
			this.sentencesControl1.BackColor = System.Drawing.Color.White;
			this.sentencesControl1.Location = new System.Drawing.Point(24, 112);
			this.sentencesControl1.Name = "sentencesControl1";
			this.sentencesControl1.Size = new System.Drawing.Size(504, 160);
			this.sentencesControl1.TabIndex = 15;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(528, 48);
			this.label6.TabIndex = 20;
			this.label6.Text = "You have chosen a \'rate based\' code. Accordingly, employees who are assigned this " +
				"code will be split into different groups that earn PTO at different rates based o" +
				"n how much they work. In order to split your employees into different groups, we " +
				"will use the rules that you set up below. ";
			// 
			// cbRuleRate1
			// 
			this.cbRuleRate1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRuleRate1.ForeColor = System.Drawing.Color.Green;
			this.cbRuleRate1.Items.AddRange(new object[] {
															 "Days/Week",
															 "Days/Year",
															 "Hours/Day",
															 "Hours/Week",
															 "Weeks/Year",
															 "Hours/Year",
															 "Hours/Life"});
			this.cbRuleRate1.Location = new System.Drawing.Point(200, 64);
			this.cbRuleRate1.Name = "cbRuleRate1";
			this.cbRuleRate1.Size = new System.Drawing.Size(121, 21);
			this.cbRuleRate1.TabIndex = 25;
			this.cbRuleRate1.SelectedIndexChanged += new System.EventHandler(this.cbRuleRate1_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.Color.Green;
			this.label1.Location = new System.Drawing.Point(8, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 23);
			this.label1.TabIndex = 24;
			this.label1.Text = "Measure employee work in terms of";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// NewRateCode
			// 
			this.Controls.Add(this.cbRuleRate1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.sentencesControl1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.laberr);
			this.Name = "NewRateCode";
			this.Size = new System.Drawing.Size(544, 312);
			this.WizDescription = "Now you must specify how you wish your employees to be grouped for this code.";
			this.WizTitle = "Set Up Groups";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Keeps the rate named in every sentence in step with the combo box.
		/// </summary>
		private void cbRuleRate1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (sentencesControl1.Sentences.Length > 0)
				sentencesControl1.ChangeBaseSentence("Group of employees that work over [ but no more than [ " + this.cbRuleRate1.Text + ".");
		}
	}
}
