/*
 * Turns the user's years-of-service range sentences into the code's schedule list. Entering the
 * page sets up the sentence control from a two-value template. Leaving it rebuilds
 * cs.TheCode.Schedules from scratch, adding one Schedule per non-blank sentence, with its first
 * value in RuleAmount1 and its second in RuleAmount2.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	public class NewYOPCode : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label3;
		private Syvetix.ProPTO.SentencesControl sentencesControl1;
		private System.Windows.Forms.Label label6;
		private System.ComponentModel.Container components = null;
		private CreateState cs;

		public NewYOPCode()
		{
			InitializeComponent();
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			// Clearing first stops a revisit from adding duplicates; a failed check returns with
			// the list only partly rebuilt.
			cs.TheCode.Schedules.Clear();

			foreach(SentenceControl s in sentencesControl1.Sentences)
			{
				Schedule schedule = new Schedule();

				// Blank sentences are skipped, while partly filled ones stop the step.
				if(!s.IsComplete && !s.IsBlank)
				{
					laberr.Text = "You must complete each of the sentences before continuing.";
					return false;
				}

				if(!s.IsBlank)
				{
					try
					{
						// A parse failure on either value falls to the bare catch below.
						schedule.RuleAmount1 = decimal.Parse(s.Values[0]);
						schedule.RuleAmount2 = decimal.Parse(s.Values[1]);
					}
					catch
					{
						laberr.Text = "You must enter numeric amounts for your sentences.";
						return false;
					}

					// Requires strictly ascending bounds: 5 and 10 pass, but 10 and 10 or 10 and 5
					// are rejected. Different sentences' ranges are not compared with each other.
					if(schedule.RuleAmount1 >= schedule.RuleAmount2)
					{
						laberr.Text = "You must enter valid ranges for each of your sentences.";
						return false;
					}
					
					cs.TheCode.Schedules.Add(schedule);
				}
			}

			// Reached with zero schedules when every sentence is blank.
			if(cs.TheCode.Schedules.Count < 1)
			{
				laberr.Text = "You must create at least one rule sentence.";
				return false;
			}

			return true;
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			laberr.Text = string.Empty;
			cs = (CreateState)State;


			// Runs on every entry to the page, passing null as the second argument.
			sentencesControl1.Init("I want one group of employees that have been with the company for over [ but no more than [ years.", null);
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
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(16, 64);
			this.label3.Name = "label3";
			this.label3.TabIndex = 16;
			this.label3.Text = "Rule Sentences:";
			// 
			// sentencesControl1
			// 
			this.sentencesControl1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.sentencesControl1.AutoScroll = true;
			this.sentencesControl1.BackColor = System.Drawing.Color.White;
			this.sentencesControl1.Location = new System.Drawing.Point(24, 80);
			this.sentencesControl1.Name = "sentencesControl1";
			this.sentencesControl1.Size = new System.Drawing.Size(504, 168);
			this.sentencesControl1.TabIndex = 15;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8,8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(528,48);
			this.label6.TabIndex = 20;
			this.label6.Text = "You have chosen a years-of-experience code. Accordingly, employees who are assigned this code will be split into different groups based on how many years they have worked with your company.  Please fill out the sentences below according to your corporate policy.";
			// 
			// NewYOPCode
			// 
			this.Controls.Add(this.sentencesControl1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.laberr);
			this.Name = "NewYOPCode";
			this.Size = new System.Drawing.Size(544, 312);
			this.WizDescription = "Now you must specify how you wish your employees to be grouped for this code.";
			this.WizTitle = "Set Up Groups";
			this.ResumeLayout(false);

		}
		#endregion

		private void cbRates_Click(object sender, System.EventArgs e)
		{
		}
	}
}
