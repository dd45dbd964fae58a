/*
 * Wizard page where the user picks the kind of PTO code to create. WizSetupPage takes the shared
 * CreateState from the wizard and selects the first entry. Each selection change shows example
 * rules for that kind. When the page is left, in either direction, the chosen display name is
 * mapped to a short rule type id and stored on the code in that state.
 */
namespace Syvetix.ProPTO {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class NewRuleType : Syvetix.WizardControl.WizardPage {
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Holds the four display names. Its DropDownList style means the user can only pick one of
		/// them, which GetRuleTypeIdFromName relies on.
		/// </summary>
		private System.Windows.Forms.ComboBox cbRuleType;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labExamples;

		private System.ComponentModel.Container components;

        /// <summary>
        /// Shared wizard state set in WizSetupPage. WizLeavingPage writes through it, so it needs
        /// WizSetupPage to have run first.
        /// </summary>
        private CreateState cs;

		public NewRuleType() {
			InitializeComponent();
		}

        public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd) {
            // Save our data
            cs.TheCode.RuleTypeId = GetRuleTypeIdFromName(cbRuleType.Text.Trim());
            // Returning true lets navigation proceed. The name is not checked here, so an unknown
            // name throws from GetRuleTypeIdFromName instead.
            return true;
        }

        public String GetRuleTypeIdFromName(string name) {
            // Names must match the combo box items exactly after trimming; for example, "Rate
            // Based" gives "RATE". Any other text, empty included, falls through to the exception.
            switch (name) {
                case "Constant Accrual": {
                    return "CONST";
                }
                case "Rate Based": {
                    return "RATE";
                }
                case "Years of Experience": {
                    return "YRSXP";
                }
                case "Average Rate Accrual": {
                    return "AVGRTE";
                }                
            }
            throw new Exception("Unable to determine rule type from name (" +name + ").");
        }

        public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd) {
            this.cs = (CreateState)this.State;
            // Setting the index raises cbRuleType_SelectedIndexChanged, so the examples label is
            // filled before the user touches the list.
            this.cbRuleType.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.laberr = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cbRuleType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labExamples = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // laberr
            // 
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(40, 280);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(488, 23);
            this.laberr.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(528, 56);
            this.label1.TabIndex = 12;
            this.label1.Text = "To create a new PTO Code, you must select what type of code you wish to make.  Th" +
                "e type of code you choose will determine the types of rules you will be able to" +
                " associate with this code.  Scroll through the list below and watch the \'Rule Ex" +
                "amples\' until you find the rule that best fits your policy:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(72, 23);
            this.label2.TabIndex = 13;
            this.label2.Text = "Code Type:";
            // 
            // cbRuleType
            // 
            this.cbRuleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRuleType.Items.AddRange(new object[] {
            "Constant Accrual",
            "Rate Based",
            "Years of Experience",
            "Average Rate Accrual"});
            this.cbRuleType.Location = new System.Drawing.Point(96, 80);
            this.cbRuleType.Name = "cbRuleType";
            this.cbRuleType.Size = new System.Drawing.Size(144, 21);
            this.cbRuleType.TabIndex = 14;
            this.cbRuleType.SelectedIndexChanged += new System.EventHandler(this.cbRuleType_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 128);
            this.label3.Name = "label3";
            this.label3.TabIndex = 15;
            this.label3.Text = "Example Rules:";
            // 
            // labExamples
            // 
            this.labExamples.ForeColor = System.Drawing.Color.Green;
            this.labExamples.Location = new System.Drawing.Point(48, 152);
            this.labExamples.Name = "labExamples";
            this.labExamples.Size = new System.Drawing.Size(480, 104);
            this.labExamples.TabIndex = 16;
            // 
            // NewRuleType
            // 
            this.Controls.Add(this.labExamples);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbRuleType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.laberr);
            this.Name = "NewRuleType";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Fill out the information below to create a new code or select an existing code to" +
                " edit.";
            this.WizTitle = "Step 1: General Code Setup";
            this.ResumeLayout(false);

		}
		#endregion

        // Change our example text based on the rule selected
        private void cbRuleType_SelectedIndexChanged(object sender, System.EventArgs e) {
           // Matches on the shown text, so these cases must stay in step with the combo items and
           // with GetRuleTypeIdFromName.
           switch (cbRuleType.Text) {
               case "Constant Accrual": {
                       this.labExamples.Text = "All employees with this code earn .020 hours of PTO for every hour that they work." + Environment.NewLine +
                           Environment.NewLine + "All employees with this code earn 2 weeks of PTO for every year that they work. ";
                       break;
                   }
               case "Rate Based": {
                       this.labExamples.Text = "Employees that work between 0 and 32 hours per week will earn .020 hours of PTO for every" +
                           " hour they work, while employees that work 33+ hours per week will earn .030 hours for every hour tha" +
                               "t they work." + Environment.NewLine + Environment.NewLine + "Employees that work between 0 and 30 weeks each year will earn 2 weeks of" +
                               " PTO per year, while employees that work more than 30 weeks each year will earn 3 weeks of PTO per" +
                               " year.";
                       break;
                   }
               case "Years of Experience": {
                       this.labExamples.Text = "Employees that have been with the company for 0-3 years will earn 2 weeks of PTO each year," +
                           " while employees that have been with the company for more than 3 years will earn 3 weeks of PTO per" +
                               " year." + Environment.NewLine + Environment.NewLine + "Employees that have worked, on average, 0-32 hours per week over th" +
                               "e past 6 weeks should earn .02 hours of PTO per hour worked, while those that have worked an avera" +
                               "ge 33+ hours should earn .03 hours per hour worked.";
                       break;
                   }
               case "Average Rate Accrual": {
                       this.labExamples.Text = "Employees that have worked, on average, 0-32 hours per week over th" +
                           "e past 6 weeks should earn .02 hours of PTO per hour worked, while those that have worked an avera" +
                           "ge 33+ hours should earn .03 hours per hour worked.";
                       break;
                   }
               default:
                   // Reached only for text outside the four items, and clears the examples.
                   this.labExamples.Text = "";
                   break;

            }
        }
	}
}
