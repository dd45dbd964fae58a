/*
 * A user control that shows a code in a right-aligned label beside a drop-down list of
 * UpdateChoices names. The two-argument constructor fills the list and preselects a default, and
 * the Code and Option properties read the current values back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace Syvetix.ProPTO
{
	/// <summary>
	/// Shows a code with a choice of update option.
	/// </summary>
	public class UpdateOptionControl : System.Windows.Forms.UserControl
	{

		private System.Windows.Forms.Label labcode;
		private System.Windows.Forms.ComboBox cbUpdateOption;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds no child controls, so only the two-argument constructor creates the label and
		/// list.
		/// </summary>
		public UpdateOptionControl()
		{
		}

		public UpdateOptionControl(string code, UpdateChoices defaultoption) 
		{
			InitializeComponent();

			// Adds each name from Always up to the value whose integer is 4, one step at a time.
			for(UpdateChoices uc = UpdateChoices.Always; (int)uc <= 4; uc = (UpdateChoices)((int)uc + 1))
				cbUpdateOption.Items.Add(uc.ToString());

			// Because the list is DropDownList style, setting Text selects the item with the same
			// name.
			cbUpdateOption.Text = defaultoption.ToString();
			labcode.Text = code;
		}

		
		public string Code{
			get { return labcode.Text;  }
		}

		public UpdateChoices Option{
			// Turns the selected name back into an enum value, and Enum.Parse throws
			// ArgumentException if Text is empty.
			get { return (UpdateChoices)Enum.Parse(typeof(UpdateChoices), this.cbUpdateOption.Text);}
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
		private void InitializeComponent() {
			this.labcode = new System.Windows.Forms.Label();
			this.cbUpdateOption = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// labcode
			// 
			this.labcode.Location = new System.Drawing.Point(0, 0);
			this.labcode.Name = "labcode";
			this.labcode.Size = new System.Drawing.Size(160, 23);
			this.labcode.TabIndex = 0;
			this.labcode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbUpdateOption
			// 
			this.cbUpdateOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUpdateOption.Location = new System.Drawing.Point(168, 0);
			this.cbUpdateOption.Name = "cbUpdateOption";
			this.cbUpdateOption.Size = new System.Drawing.Size(176, 21);
			this.cbUpdateOption.TabIndex = 1;
			// 
			// UpdateOptionControl
			// 
			this.Controls.Add(this.cbUpdateOption);
			this.Controls.Add(this.labcode);
			this.Name = "UpdateOptionControl";
			this.Size = new System.Drawing.Size(368, 24);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
