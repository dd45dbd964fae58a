/*
 * Provides the wizard page where a constant accrual code's single rule sentence is entered.
 * WizSetupPage puts this page's one Schedule in the shared CreateState's code as its only
 * schedule. It also hosts a ConstControl bound to that Schedule, so edits in the control land
 * directly in the code being built. WizLeavingPage then checks that Schedule before the wizard may
 * move on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using PTOCalcLibrary;

namespace Syvetix.ProPTO
{
	public class NewConstCode : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panSentences;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private CreateState cs;
		/// <summary>
		/// Created once per page instance, so revisiting the page edits the same Schedule and keeps
		/// earlier input.
		/// </summary>
		Schedule s = new Schedule();
		public NewConstCode()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		
		
        /// <summary>
        /// Blocks navigation in either direction until both earn amounts are nonzero; a zero in
        /// either means the sentence is incomplete.
        /// </summary>
        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			if(s.EarnAmount1 == 0m || s.EarnAmount2 == 0m)
			{
				laberr.Text = "You must complete the rule sentence.";
				return false;
			}
			
			return true;
		}
        public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			cs = (CreateState)base.State;
			// Clearing first keeps exactly one schedule on a constant code, even after returning
			// to this page or switching from another rule type.
			cs.TheCode.Schedules.Clear();
			cs.TheCode.Schedules.Add(s);
			// The control works on s itself, so there is nothing to copy back when the page is
			// left.
			ConstControl c = new ConstControl(s);
			c.Dock = DockStyle.Top;
			panSentences.Controls.Clear();
			panSentences.Controls.Add(c);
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
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.panSentences = new System.Windows.Forms.Panel();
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
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(528, 48);
			this.label1.TabIndex = 12;
			this.label1.Text = "You have choosen a \'constant\' code.  Accordingly, all employees that are assigned" +
				" this code will accrue PTO at the same rate.";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, (System.Drawing.FontStyle.Bold), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label3.Location = new System.Drawing.Point(8, 64);
			this.label3.Name = "label3";
			this.label3.TabIndex = 16;
			this.label3.Text = "Rule Sentences:";
			// 
			// panSentences
			// 
			this.panSentences.BackColor = System.Drawing.Color.White;
			this.panSentences.Location = new System.Drawing.Point(16, 80);
			this.panSentences.Name = "panSentences";
			this.panSentences.Size = new System.Drawing.Size(504, 176);
			this.panSentences.TabIndex = 17;
			// 
			// NewConstCode
			// 
			this.Controls.Add(this.panSentences);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.laberr);
			this.Name = "NewConstCode";
			this.Size = new System.Drawing.Size(544, 312);
			this.WizDescription = "You must complete a single rule sentence for a constant code.";
			this.WizTitle = "Create Rule Sentence";
			this.ResumeLayout(false);

		}
		#endregion

		private void cbRates_Click(object sender, System.EventArgs e)
		{
		    
		}
	}
}
