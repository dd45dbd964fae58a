/*
 * Wizard page that turns the user's grouping rules into Schedules on the shared code. It collects
 * a look-back span, a look-back amount, a rate unit and a list of range sentences. WizSetupPage
 * takes the CreateState from State, resets both combo boxes and builds the sentence template from
 * their text. Edits to the three shared controls then rewrite that template. WizLeavingPage
 * rebuilds cs.TheCode.Schedules from scratch with one Schedule per non-blank sentence. On any
 * validation error it writes a message to laberr and returns false, which keeps the wizard on the
 * page. It relies on WizSetupPage having set cs first.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using PTO.Data;
using Syvetix.WizardControl;

#endregion

namespace Syvetix.ProPTO
{
	public class NewAvgCode : Syvetix.WizardControl.WizardPage
	{
		/// <summary>
		/// Red message line; WizSetupPage clears it, and each failed check overwrites it.
		/// </summary>
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label3;
		private SentencesControl sentencesControl1;
        private Label label5;
        private Label label6;
        private ComboBox cbRuleSpan1;
        private TextBox txtRuleAmount3;
        private Label label1;
        private ComboBox cbRuleRate1;
        private System.ComponentModel.Container components = null;
	
		public NewAvgCode() : base()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Shared wizard state; null until WizSetupPage casts it from State.
        /// </summary>
        private CreateState cs;

        /// <summary>
        /// Validates in either direction; nd is not consulted, so going Back also requires valid
        /// input.
        /// </summary>
        public override bool WizLeavingPage(NavigationDirection nd)
        {
            // Cleared first so revisits replace rather than append; on a failed check the list
            // keeps only schedules added before the failure.
            this.cs.TheCode.Schedules.Clear();

            foreach (SentenceControl s in sentencesControl1.Sentences)
            {
                Schedule sch = new Schedule();
             
                // Read inside the loop, so every schedule gets the same rate, span and look-back
                // amount.
                sch.RuleRate1 = Utils.GetRateIdFromText(this.cbRuleRate1.Text);
                sch.RuleSpan1 = Utils.GetSpanFromText(this.cbRuleSpan1.Text);
                try
                {
                    // Parsed per sentence, so with no sentences a bad amount goes unreported and
                    // the count check below fires instead.
                    sch.RuleAmount3 = Decimal.Parse(txtRuleAmount3.Text);
                }
                catch (Exception)
                {
                    this.laberr.Text = "You must enter a number for the amount of time the employee has worked over.";
                    return false;
                }
                // A partly filled sentence blocks leaving, while a fully blank one is skipped
                // without error.
                if (!s.IsComplete && !s.IsBlank)
                {
                    this.laberr.Text = "You must complete each of the sentences before continuing.";
                    return false;
                }
                else if (!s.IsBlank)
                {
                    try
                    {
                        // The first and second values fill the 'over' and 'no more than' slots of
                        // the template in that order.
                        sch.RuleAmount1 = Decimal.Parse(s.Values[0]);
                        sch.RuleAmount2 = Decimal.Parse(s.Values[1]);
                    }
                    catch
                    {
                        this.laberr.Text = "You must enter numeric amounts for your sentences.";
                        return false;
                    }

                    // Bounds must strictly increase: 10 and 20 pass, while 10 and 10 or 20 and 10
                    // are rejected.
                    if (sch.RuleAmount1 >= sch.RuleAmount2)
                    {
                        this.laberr.Text = "You must enter valid ranges for each of your sentences.";
                        return false;
                    }

                    cs.TheCode.Schedules.Add(sch);
                }
            }

            // Reached with zero schedules when every sentence was blank or there were none.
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

            // Resets to the first item on every entry; a changed index can raise
            // cbRates_SelectedIndexChanged before the template is rebuilt here.
            this.cbRuleRate1.SelectedIndex = 0;
            this.cbRuleSpan1.SelectedIndex = 0;
                          
            // The template reflects the control text at this moment; an empty amount leaves two
            // adjacent spaces in the sentence.
            sentencesControl1.Init("Group of employees that worked an average of over [ but no more than [ " + this.cbRuleRate1.Text + " over the past " + this.txtRuleAmount3.Text + " " + this.cbRuleSpan1.Text + ".",
                null);            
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
            this.cbRuleSpan1 = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.txtRuleAmount3 = new System.Windows.Forms.TextBox();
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
            this.label3.Location = new System.Drawing.Point(16, 120);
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
            this.sentencesControl1.Location = new System.Drawing.Point(24, 136);
            this.sentencesControl1.Name = "sentencesControl1";
            this.sentencesControl1.Size = new System.Drawing.Size(504, 136);
            this.sentencesControl1.TabIndex = 15;
            // 
            // cbRuleSpan1
            // 
            this.cbRuleSpan1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRuleSpan1.ForeColor = System.Drawing.Color.Green;
            this.cbRuleSpan1.Items.AddRange(new object[] {
            "Days",
            "Hours",
            "Weeks",
            "Month Ends",
            "Monthiversaries",
            "Years"});
            this.cbRuleSpan1.Location = new System.Drawing.Point(232, 64);
            this.cbRuleSpan1.Name = "cbRuleSpan1";
            this.cbRuleSpan1.Size = new System.Drawing.Size(121, 21);
            this.cbRuleSpan1.TabIndex = 22;
            this.cbRuleSpan1.SelectedIndexChanged += new System.EventHandler(this.cbRates_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.Green;
            this.label5.Location = new System.Drawing.Point(8, 64);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(192, 23);
            this.label5.TabIndex = 21;
            this.label5.Text = "Look at employee work over the past";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(528, 48);
            this.label6.TabIndex = 20;
            this.label6.Text = "You have chosen a \'average rate based\' code. Accordingly, employees who are assig" +
                "ned this code will be split into different groups that earn PTO at different rat" +
                "es based on how much they\'ve worked over a past amount of time. In order to spli" +
                "t your employees into different groups, we will use the rules that you set up bel" +
                "ow. ";
            // 
            // txtRuleAmount3
            // 
            this.txtRuleAmount3.ForeColor = System.Drawing.Color.Green;
            this.txtRuleAmount3.Location = new System.Drawing.Point(200, 64);
            this.txtRuleAmount3.Name = "txtRuleAmount3";
            this.txtRuleAmount3.Size = new System.Drawing.Size(24, 20);
            this.txtRuleAmount3.TabIndex = 23;
            this.txtRuleAmount3.Text = "";
            this.txtRuleAmount3.TextChanged += new System.EventHandler(this.cbRates_SelectedIndexChanged);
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
            "Weeks/Year"});
            this.cbRuleRate1.Location = new System.Drawing.Point(200, 88);
            this.cbRuleRate1.Name = "cbRuleRate1";
            this.cbRuleRate1.Size = new System.Drawing.Size(121, 21);
            this.cbRuleRate1.TabIndex = 25;
            this.cbRuleRate1.SelectedIndexChanged += new System.EventHandler(this.cbRates_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.Green;
            this.label1.Location = new System.Drawing.Point(8, 88);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(192, 23);
            this.label1.TabIndex = 24;
            this.label1.Text = "Measure employee work in terms of";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // NewAvgCode
            // 
            this.Controls.Add(this.cbRuleRate1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtRuleAmount3);
            this.Controls.Add(this.sentencesControl1);
            this.Controls.Add(this.cbRuleSpan1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.laberr);
            this.Name = "NewAvgCode";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Now you must specify how you wish your employees to be grouped for this code.";
            this.WizTitle = "Set Up Groups";
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Shared by both combo boxes and the amount text box, so any edit to them rewrites the
        /// base sentence; it skips the rewrite while there are no sentences.
        /// </summary>
        private void cbRates_SelectedIndexChanged(object sender, EventArgs e)
        {            
            if (sentencesControl1.Sentences.Length > 0)
                sentencesControl1.ChangeBaseSentence("Group of employees that worked an average of over [ but no more than [ " + this.cbRuleRate1.Text + " over the past " + this.txtRuleAmount3.Text + " " + this.cbRuleSpan1.Text + ".");
        }        
	}
}
