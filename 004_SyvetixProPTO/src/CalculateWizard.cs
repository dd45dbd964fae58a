namespace Syvetix.ProPTO
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Data.OleDb;
	using System.Data.SqlClient;
	using Microsoft.Win32;
	using Syvetix.WizardControl;
	using Syvetix.WizardControl.WizardFactories ;
	using CrystalDecisions.CrystalReports.Engine;
	using CrystalDecisions.Shared ;

	/// <summary>
	/// Wizard that runs the import and calculation process.
	/// </summary>
	public class CalculateWizard : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components ;
		/// <summary>
		/// Static, so the count is shared by every instance and is not reset when a new wizard is
		/// opened.
		/// </summary>
		public static int numBalancesChanged=0 ;

		public CalculateWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// One CalculateState is given to the factory, and the pages are listed in the order
			// the user steps through them.
			DefaultWizardFactory factory = new DefaultWizardFactory(new CalculateState());
			factory.AddRange(
				new WizardPage[]
				{
					new SelectSource(),
					new RunCalculate(),
					new ReviewPTO(),
					new ConfirmPTO()
				});
		
			WizardControl wc = new WizardControl(factory);
			wc.Dock = DockStyle.Fill;
			this.Controls.Add(wc);
			// Any quit closes this form, whatever button ended the wizard.
			wc.OnWizardQuit += new WizardFinishDelegate(wc_OnWizardQuit);

			wc.DefaultContentColor = Color.AliceBlue ;
			wc.DefaultDescriptionFont =new Font("Microsoft Sans Serif", 8.0f);
			wc.DefaultDescriptionFontColor = Color.Black;
			wc.DefaultHeadingColor = Color.White ;
			wc.DefaultNavigationColor = Color.AliceBlue;
			wc.DefaultSplitBottomColor = Color.Navy ;
			wc.DefaultSplitFadeColor = Color.Empty ;
			wc.DefaultSplitTopColor = Color.Navy ;
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not from the finalizer.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculateWizard));
			this.SuspendLayout();
			//
			// CalculateWizard
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(616, 475);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "CalculateWizard";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import and Calculation Wizard";
			this.Load += new System.EventHandler(this.CalculateWizard_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void wc_OnWizardQuit(object sender, WizardButton lastbutton)
		{
			Close();
		}

		private void CalculateWizard_Load(object sender, System.EventArgs e)
		{
			this.BringToFront();
		}
	}

	#region CalculateState class

	public class CalculateState : WizardState
	{
		/// The CalculateState subclasses WizardState, and is used within the WizardControl to
		/// store the state of information that is entered within the user interface.
		public CalculateState()
		{}
	}
	#endregion
}
