using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Asks for the comment stored with a manual edit of a PTO balance. With "use this comment"
	/// ticked, the manual edit screen keeps the comment for the following edits without asking
	/// again.
	/// </summary>
	public class GetEditCommentDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labinst;
		private System.Windows.Forms.TextBox txtComment;
		private System.Windows.Forms.CheckBox ckLock;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Button bCancel;
		private System.ComponentModel.Container components = null;

		public GetEditCommentDialog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The comment text; setting null clears it.
		/// </summary>
		public string Value
		{
			get { return txtComment.Text; }
			set { txtComment.Text = (value == null) ? string.Empty : value; }
		}

		/// <summary>
		/// True while the comment is to be reused for the following edits.
		/// </summary>
		public bool CommentLocked
		{
			get { return ckLock.Checked; }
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labinst = new System.Windows.Forms.Label();
			this.txtComment = new System.Windows.Forms.TextBox();
			this.ckLock = new System.Windows.Forms.CheckBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labinst
			// 
			this.labinst.Location = new System.Drawing.Point(8, 8);
			this.labinst.Name = "labinst";
			this.labinst.Size = new System.Drawing.Size(376, 32);
			this.labinst.TabIndex = 0;
			this.labinst.Text = "Enter a comment describing why this PTO amount was changed.  It will be stored with the edit.";
			// 
			// txtComment
			// 
			this.txtComment.Location = new System.Drawing.Point(8, 48);
			this.txtComment.MaxLength = 255;
			this.txtComment.Multiline = true;
			this.txtComment.Name = "txtComment";
			this.txtComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtComment.Size = new System.Drawing.Size(376, 72);
			this.txtComment.TabIndex = 1;
			this.txtComment.Text = "";
			// 
			// ckLock
			// 
			this.ckLock.Location = new System.Drawing.Point(8, 128);
			this.ckLock.Name = "ckLock";
			this.ckLock.Size = new System.Drawing.Size(376, 24);
			this.ckLock.TabIndex = 2;
			this.ckLock.Text = "Use this comment for the following edits";
			// 
			// bOK
			// 
			this.bOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(224, 160);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 3;
			this.bOK.Text = "OK";
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCancel.Location = new System.Drawing.Point(309, 160);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 4;
			this.bCancel.Text = "Cancel";
			// 
			// GetEditCommentDialog
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(392, 194);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.ckLock);
			this.Controls.Add(this.txtComment);
			this.Controls.Add(this.labinst);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetEditCommentDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Comment";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
