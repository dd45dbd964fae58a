/*
 * A wizard page that sets how fast each schedule of the code being created accrues PTO. When the
 * page is entered, it takes the shared CreateState from State and sets the span number and unit
 * from the first schedule. It then builds one RateControl per schedule in the scrolling panel.
 * Edits to the span number or unit are pushed into every RateControl. The wizard cannot move past
 * the page while any schedule still has a zero earn amount.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for NewRateCodePart2.
	/// </summary>
	public class NewRateCodePart2 : WizardPage
	{
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbSpanUnits;
		private System.Windows.Forms.TextBox txtspannum;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panSentences;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set in WizSetupPage, so WizLeavingPage relies on the page having been set up first.
		/// </summary>
		CreateState cs;
		
		public NewRateCodePart2()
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.laberr = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbSpanUnits = new System.Windows.Forms.ComboBox();
            this.txtspannum = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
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
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(16, 88);
            this.label3.Name = "label3";
            this.label3.TabIndex = 16;
            this.label3.Text = "Rule Sentences:";
            // 
            // cbSpanUnits
            // 
            this.cbSpanUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSpanUnits.ForeColor = System.Drawing.Color.Green;
            this.cbSpanUnits.Items.AddRange(new object[] {
            "Days",
            "Hours",
            "Weeks",
            "Month Ends",
            "Monthiversaries",
            "Years"});
            this.cbSpanUnits.Location = new System.Drawing.Point(216, 40);
            this.cbSpanUnits.Name = "cbSpanUnits";
            this.cbSpanUnits.Size = new System.Drawing.Size(112, 21);
            this.cbSpanUnits.TabIndex = 24;
            this.cbSpanUnits.SelectedValueChanged += new System.EventHandler(this.txtspannum_TextChanged);
            // 
            // txtspannum
            // 
            this.txtspannum.ForeColor = System.Drawing.Color.Green;
            this.txtspannum.Location = new System.Drawing.Point(168, 40);
            this.txtspannum.Name = "txtspannum";
            this.txtspannum.Size = new System.Drawing.Size(40, 20);
            this.txtspannum.TabIndex = 23;
            this.txtspannum.Text = "1";
            this.txtspannum.TextChanged += new System.EventHandler(this.txtspannum_TextChanged);
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.Location = new System.Drawing.Point(336, 40);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 23);
            this.label4.TabIndex = 22;
            this.label4.Text = "that they work.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.Green;
            this.label2.Location = new System.Drawing.Point(8, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(160, 23);
            this.label2.TabIndex = 21;
            this.label2.Text = "Employees earn PTO for every";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 24);
            this.label1.TabIndex = 20;
            this.label1.Text = "Now that you have set up your groups, you must specify the rate that each group sh" +
                "ould accrue PTO.";
            // 
            // panSentences
            // 
            this.panSentences.AutoScroll = true;
            this.panSentences.BackColor = System.Drawing.Color.White;
            this.panSentences.Location = new System.Drawing.Point(32, 112);
            this.panSentences.Name = "panSentences";
            this.panSentences.Size = new System.Drawing.Size(496, 144);
            this.panSentences.TabIndex = 25;
            // 
            // NewRateCodePart2
            // 
            this.Controls.Add(this.panSentences);
            this.Controls.Add(this.cbSpanUnits);
            this.Controls.Add(this.txtspannum);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.laberr);
            this.Name = "NewRateCodePart2";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Each group now needs to get assigned a specific PTO Rate.";
            this.WizTitle = "Set Up PTO Rates";
            this.ResumeLayout(false);

		}
		#endregion
	
		public override void  WizSetupPage(NavigationDirection nd)
		{
			cs = (CreateState)State;

			laberr.Text = string.Empty;

			// The old rate controls go first, so that resetting the span does not rewrite the
			// schedules' spans through them.
			panSentences.Controls.Clear();
			// set up span stuff, only for the first schedule
			cbSpanUnits.SelectedIndex = 0;
			// The first schedule alone supplies the shared span and amount, so that step is
			// skipped when there is none.
			if( cs.TheCode.Schedules != null && cs.TheCode.Schedules.Count > 0 && cs.TheCode.Schedules[0] != null)
				cs.TheCode.InitSpanAndAmount(cbSpanUnits, txtspannum);
			
			// time to initialize the schedule sentences
            // Top-docked controls stack with the last one added on top, so adding in reverse
            // leaves the first schedule at the top of the panel.
            for (int i = cs.TheCode.Schedules.Count - 1; i >= 0 ; i--)
			{
				Schedule sched = (Schedule)cs.TheCode.Schedules[i];
				// Every control gets the span text and unit as they stand after InitSpanAndAmount,
				// so all sentences start from the same span.
				RateControl rc = new RateControl(sched, txtspannum.Text, Utils.GetSpanFromText(cbSpanUnits.Text));
				rc.Dock = DockStyle.Top;
				// TabIndex follows the schedule index, so tabbing runs top to bottom even though
				// the controls are added in reverse.
				rc.TabIndex = i;
				panSentences.Controls.Add(rc);
			}
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			foreach (Schedule s in cs.TheCode.Schedules)
			{
				// A zero in either amount marks an unfinished sentence, for example EarnAmount1 =
				// 8 with EarnAmount2 = 0 blocks leaving.
				if(s.EarnAmount1 == 0 || s.EarnAmount2 == 0)
				{
					laberr.Text = "You must complete each rule sentence.";
					return false;
				}
			}

			return true;
		}

		private void txtspannum_TextChanged(object sender, System.EventArgs e)
		{
			// Both the text box and the unit combo call this handler, and the panel only ever
			// holds RateControls added during setup.
			foreach (RateControl rc in panSentences.Controls)
			{
				rc.UpdateSchedule(rc.schedule, txtspannum.Text, Utils.GetSpanFromText(cbSpanUnits.Text));
			}
		}
	}
}
