using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// One tile of the home screen: a picture on the left, a bold title and a wrapped description.
	/// A click anywhere on the tile, its picture and labels included, is raised as the tile's own
	/// Click.
	/// </summary>
	public class HomeIcon : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.PictureBox picIcon;
		private System.Windows.Forms.Label labTitle;
		private System.Windows.Forms.Label labDesc;
		private System.ComponentModel.Container components = null;

		public HomeIcon()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The bold heading of the tile.
		/// </summary>
		public string Title
		{
			get { return labTitle.Text; }
			set { labTitle.Text = value; }
		}

		/// <summary>
		/// The description under the title, returned exactly as it was set.
		/// </summary>
		public string Desc
		{
			get { return labDesc.Text; }
			set { labDesc.Text = value; }
		}

		/// <summary>
		/// The tile's picture; null leaves the picture box empty.
		/// </summary>
		public System.Drawing.Bitmap Picture
		{
			get { return picIcon.Image as System.Drawing.Bitmap; }
			set { picIcon.Image = value; }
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
			this.picIcon = new System.Windows.Forms.PictureBox();
			this.labTitle = new System.Windows.Forms.Label();
			this.labDesc = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picIcon
			// 
			this.picIcon.Cursor = System.Windows.Forms.Cursors.Hand;
			this.picIcon.Location = new System.Drawing.Point(8, 8);
			this.picIcon.Name = "picIcon";
			this.picIcon.Size = new System.Drawing.Size(56, 56);
			this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picIcon.TabIndex = 0;
			this.picIcon.TabStop = false;
			this.picIcon.Click += new System.EventHandler(this.part_Click);
			// 
			// labTitle
			// 
			this.labTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labTitle.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labTitle.ForeColor = System.Drawing.Color.Navy;
			this.labTitle.Location = new System.Drawing.Point(72, 8);
			this.labTitle.Name = "labTitle";
			this.labTitle.Size = new System.Drawing.Size(584, 20);
			this.labTitle.TabIndex = 1;
			this.labTitle.Click += new System.EventHandler(this.part_Click);
			// 
			// labDesc
			// 
			this.labDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labDesc.Cursor = System.Windows.Forms.Cursors.Hand;
			this.labDesc.Location = new System.Drawing.Point(72, 28);
			this.labDesc.Name = "labDesc";
			this.labDesc.Size = new System.Drawing.Size(584, 44);
			this.labDesc.TabIndex = 2;
			this.labDesc.Click += new System.EventHandler(this.part_Click);
			// 
			// HomeIcon
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.labDesc);
			this.Controls.Add(this.labTitle);
			this.Controls.Add(this.picIcon);
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "HomeIcon";
			this.Size = new System.Drawing.Size(664, 80);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The picture and labels hand their clicks on, so the whole tile acts as one button.
		/// </summary>
		private void part_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);
		}
	}
}
