/*
 * Shows the final wizard page for a PTO code being created, so its details can be checked before
 * they become fixed. Each time the page is shown, WizSetupPage reads the CreateState from the
 * wizard's State. It fills in the code's ID, description and type, and then rebuilds the rules
 * panel with one label per schedule.
 */
namespace Syvetix.ProPTO {
	using System;
	using System.Drawing;
	using Syvetix.WizardControl;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for RulesSummary.
	/// </summary>
	public class RulesSummary : WizardPage
	{
		private System.Windows.Forms.Label labCode;
		private System.Windows.Forms.Label labDescription;
		private System.Windows.Forms.Label labType;
		private System.Windows.Forms.Label construles;
		private System.Windows.Forms.Label labInstructions;
		private System.Windows.Forms.Panel panrules;
		private System.ComponentModel.Container components = null;
        private CreateState cs;

		public RulesSummary()
		{	
			InitializeComponent();
		}

        public override void WizSetupPage(NavigationDirection nd)
        {
            cs = (CreateState)this.State;
            this.labCode.Text = "Code ID: " + cs.TheCode.CodeId;
            this.labDescription.Text = cs.TheCode.Description;
            this.labType.Text = "A " + Code.GetTypeDisplayName(cs.TheCode.TypeId) + " PTO Code";
			// The panel is cleared first so that returning to this page does not add the schedule
			// labels a second time.
			this.panrules.Controls.Clear();

			// Adds the labels in reverse order because later Top-docked controls sit above earlier
			// ones, which puts Schedules[0] at the top.
			for (int i=cs.TheCode.Schedules.Count-1; i>=0; i--) {
				Schedule s = (Schedule)cs.TheCode.Schedules[i];
				Label l = new Label();
				l.Text = s.ToString() + "\r\n\r\n";
				l.Dock = DockStyle.Top;
				// The doubled height leaves room for the schedule text plus the two trailing line
				// breaks.
				l.Height *= 2;
				this.panrules.Controls.Add(l);
			}
        }

        /// <summary>
        /// Always allows the wizard to leave this page, in either direction.
        /// </summary>
        public override bool WizLeavingPage(NavigationDirection nd)
        {
            return true;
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
			this.labCode = new System.Windows.Forms.Label();
			this.labDescription = new System.Windows.Forms.Label();
			this.labType = new System.Windows.Forms.Label();
			this.construles = new System.Windows.Forms.Label();
			this.labInstructions = new System.Windows.Forms.Label();
			this.panrules = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// labCode
			// 
			this.labCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labCode.Location = new System.Drawing.Point(8, 48);
			this.labCode.Name = "labCode";
			this.labCode.Size = new System.Drawing.Size(160, 23);
			this.labCode.TabIndex = 15;
			this.labCode.Text = "label1";
			// 
			// labDescription
			// 
			this.labDescription.Location = new System.Drawing.Point(8, 72);
			this.labDescription.Name = "labDescription";
			this.labDescription.Size = new System.Drawing.Size(424, 48);
			this.labDescription.TabIndex = 16;
			this.labDescription.Text = "label1";	
			// 
			// labType
			// 
			this.labType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labType.Location = new System.Drawing.Point(176, 48);
			this.labType.Name = "labType";
			this.labType.Size = new System.Drawing.Size(296, 23);
			this.labType.TabIndex = 17;
			this.labType.Text = "label2";
			// 
			// construles
			// 
			this.construles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.construles.Location = new System.Drawing.Point(8, 136);
			this.construles.Name = "construles";
			this.construles.TabIndex = 18;
			this.construles.Text = "Rules:";
			// 
			// labInstructions
			// 
			this.labInstructions.Location = new System.Drawing.Point(8, 0);
			this.labInstructions.Name = "labInstructions";
			this.labInstructions.Size = new System.Drawing.Size(520, 40);
			this.labInstructions.TabIndex = 20;
			this.labInstructions.Text = "Please review the information below carefully.  You will be unable to change th" +
				"is information if you wish to edit this code later.";
			// 
			// panrules
			// 
			this.panrules.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.panrules.AutoScroll = true;
			this.panrules.BackColor = System.Drawing.Color.White;
			this.panrules.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panrules.Location = new System.Drawing.Point(16, 152);
			this.panrules.Name = "panrules";
			this.panrules.Size = new System.Drawing.Size(504, 152);
			this.panrules.TabIndex = 21;
			// 
			// RulesSummary
			// 
			this.Controls.Add(this.panrules);
			this.Controls.Add(this.labInstructions);
			this.Controls.Add(this.construles);
			this.Controls.Add(this.labType);
			this.Controls.Add(this.labDescription);
			this.Controls.Add(this.labCode);
			this.Name = "RulesSummary";
			this.Size = new System.Drawing.Size(544, 312);
			this.WizDescription = "The summary of your code\'s basic information.";
			this.WizTitle = "PTO Rules Summary";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
