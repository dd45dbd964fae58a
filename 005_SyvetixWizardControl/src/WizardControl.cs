namespace Syvetix.WizardControl
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using Syvetix.WizardControl.WizardFactories;

	/// <summary>
	/// This control shows the pages of a wizard one at a time, with a heading
	/// above them and a bar of navigation buttons below them
	/// </summary>
	public class WizardControl : UserControl
	{
		private Panel heading;
		private Label title;
		private Label description;
		private Panel splitTop;
		private Panel content;
		private Panel splitBottom;
		private Panel navigation;
		private Button btnPrev;
		private Button btnNext;
		private Button btnFinish;
		private Button btnQuit;
		private Color splitFadeColor = Color.Empty;

		private IWizardFactory factory;
		private WizardState state;
		private WizardPage current;
		private Stack history = new Stack();
		private bool navigating;

		/// <summary>
		/// Raised once when the wizard ends, with Finish or Quit
		/// </summary>
		public event WizardFinishDelegate OnWizardQuit;

		/// <summary>
		/// Raised before a page is shown; a handler may cancel the move or change its direction
		/// </summary>
		public event EventHandler<PageLoadEventArgs> OnPageLoad;


		#region Public Properties
		/// <summary>
		/// Background of the area where the pages are shown
		/// </summary>
		public Color DefaultContentColor
		{
			get
			{
				return this.content.BackColor;
			}

			set
			{
				this.content.BackColor = value;
			}
		}


		/// <summary>
		/// Font of the page description in the heading
		/// </summary>
		public Font DefaultDescriptionFont
		{
			get
			{
				return this.description.Font;
			}

			set
			{
				this.description.Font = value;
			}
		}


		/// <summary>
		/// Colour of the page description in the heading
		/// </summary>
		public Color DefaultDescriptionFontColor
		{
			get
			{
				return this.description.ForeColor;
			}

			set
			{
				this.description.ForeColor = value;
			}
		}


		/// <summary>
		/// Background of the heading
		/// </summary>
		public Color DefaultHeadingColor
		{
			get
			{
				return this.heading.BackColor;
			}

			set
			{
				this.heading.BackColor = value;
			}
		}


		/// <summary>
		/// Background of the navigation bar
		/// </summary>
		public Color DefaultNavigationColor
		{
			get
			{
				return this.navigation.BackColor;
			}

			set
			{
				this.navigation.BackColor = value;
			}
		}


		/// <summary>
		/// Colour of the line between the heading and the page
		/// </summary>
		public Color DefaultSplitTopColor
		{
			get
			{
				return this.splitTop.BackColor;
			}

			set
			{
				this.splitTop.BackColor = value;
			}
		}


		/// <summary>
		/// Colour of the line between the page and the navigation bar
		/// </summary>
		public Color DefaultSplitBottomColor
		{
			get
			{
				return this.splitBottom.BackColor;
			}

			set
			{
				this.splitBottom.BackColor = value;
			}
		}


		/// <summary>
		/// Colour that the split lines fade into; Color.Empty draws them solid
		/// </summary>
		public Color DefaultSplitFadeColor
		{
			get
			{
				return this.splitFadeColor;
			}

			set
			{
				this.splitFadeColor = value;
				this.splitTop.Invalidate();
				this.splitBottom.Invalidate();
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// This sets up an empty wizard; Init gives it its pages
		/// </summary>
		public WizardControl()
		{
			this.InitializeComponent();
		}


		/// <summary>
		/// This sets up the wizard and shows the factory's first page
		/// </summary>
		/// <param name="factory">The factory that hands out the pages</param>
		public WizardControl(IWizardFactory factory) : this()
		{
			this.Init(factory);
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Starts the wizard on the factory's first page
		/// </summary>
		/// <param name="factory">The factory that hands out the pages</param>
		public void Init(IWizardFactory factory)
		{
			this.factory = factory;
			this.state = factory.GetState();
			this.history.Clear();
			this.current = null;
			this.ShowPage(factory.GetFirst(), NavigationDirection.Next);
		}


		/// <summary>
		/// Enables or disables one navigation button, and changes its caption when the
		/// state gives one; the change lasts until another page is shown
		/// </summary>
		/// <param name="button">The button to change</param>
		/// <param name="state">The state to give it</param>
		public void ChangeButton(WizardButton button, WizardButtonState state)
		{
			Button b = this.GetButton(button);
			b.Enabled = state.Enabled;
			if(state.Text != null)
			{
				b.Text = state.Text;
			}
		}
		#endregion


		#region Navigation
		/// <summary>
		/// Shows the buttons that the page lists, and hides the others
		/// </summary>
		internal void ShowButtons(WizardPage page)
		{
			if(page != this.current)
			{
				return;
			}
			foreach(WizardButton wb in new WizardButton[] {WizardButton.Next, WizardButton.Prev, WizardButton.Finish, WizardButton.Quit})
			{
				this.GetButton(wb).Visible = Array.IndexOf(page.DisplayButtons, wb) >= 0;
			}
		}


		private Button GetButton(WizardButton button)
		{
			switch(button)
			{
				case WizardButton.Next:
					return this.btnNext;
				case WizardButton.Prev:
					return this.btnPrev;
				case WizardButton.Finish:
					return this.btnFinish;
				default:
					return this.btnQuit;
			}
		}


		private bool ShowPage(WizardPage page, NavigationDirection nd)
		{
			PageLoadEventArgs e = new PageLoadEventArgs(nd);
			if(this.OnPageLoad != null)
			{
				this.OnPageLoad(this, e);
			}
			if(e.Cancel)
			{
				return false;
			}

			if(this.current != null)
			{
				this.content.Controls.Remove(this.current);
			}
			page.Attach(this, this.state);
			page.Dock = DockStyle.Fill;
			this.current = page;

			// Every page starts with all buttons enabled and their own captions; Back needs a
			// page to go back to.
			this.btnNext.Text = "Next >";
			this.btnPrev.Text = "< Back";
			this.btnFinish.Text = "Finish";
			this.btnQuit.Text = "Cancel";
			foreach(Button b in new Button[] {this.btnNext, this.btnPrev, this.btnFinish, this.btnQuit})
			{
				b.Enabled = true;
			}
			this.btnPrev.Enabled = this.history.Count > 0;

			this.title.Text = page.WizTitle;
			this.description.Text = page.WizDescription;
			this.content.Controls.Add(page);
			this.ShowButtons(page);

			page.WizSetupPage(e.Direction);
			this.ShowButtons(page);
			page.Refresh();
			page.WizPerformPageAction(e.Direction);
			return true;
		}


		private void btnNext_Click(object sender, EventArgs e)
		{
			if(this.navigating || this.current == null)
			{
				return;
			}
			this.navigating = true;
			try
			{
				if(!this.current.WizLeavingPage(NavigationDirection.Next))
				{
					return;
				}
				// A factory that has no next page keeps the wizard where it is.
				WizardPage next = this.factory.GetNext(this.current.Name);
				if(next == null)
				{
					return;
				}
				WizardPage left = this.current;
				this.history.Push(left);
				if(!this.ShowPage(next, NavigationDirection.Next))
				{
					this.history.Pop();
				}
			}
			finally
			{
				this.navigating = false;
			}
		}


		private void btnPrev_Click(object sender, EventArgs e)
		{
			if(this.navigating || this.history.Count == 0)
			{
				return;
			}
			this.navigating = true;
			try
			{
				if(!this.current.WizLeavingPage(NavigationDirection.Back))
				{
					return;
				}
				WizardPage previous = (WizardPage)this.history.Pop();
				if(!this.ShowPage(previous, NavigationDirection.Back))
				{
					this.history.Push(previous);
				}
			}
			finally
			{
				this.navigating = false;
			}
		}


		private void btnFinish_Click(object sender, EventArgs e)
		{
			if(this.navigating || this.current == null)
			{
				return;
			}
			this.navigating = true;
			try
			{
				if(!this.current.WizLeavingPage(NavigationDirection.Next))
				{
					return;
				}
			}
			finally
			{
				this.navigating = false;
			}
			this.Quit(WizardButton.Finish);
		}


		private void btnQuit_Click(object sender, EventArgs e)
		{
			// Quit leaves at once: the page is not asked, so it cannot keep the wizard open.
			if(!this.navigating)
			{
				this.Quit(WizardButton.Quit);
			}
		}


		private void Quit(WizardButton lastbutton)
		{
			if(this.OnWizardQuit != null)
			{
				this.OnWizardQuit(this, lastbutton);
			}
		}


		private void split_Paint(object sender, PaintEventArgs e)
		{
			Panel split = (Panel)sender;
			if(this.splitFadeColor.IsEmpty || split.Width == 0)
			{
				return;
			}
			using(LinearGradientBrush brush = new LinearGradientBrush(split.ClientRectangle, split.BackColor, this.splitFadeColor, LinearGradientMode.Horizontal))
			{
				e.Graphics.FillRectangle(brush, split.ClientRectangle);
			}
		}
		#endregion


		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.heading = new Panel();
			this.title = new Label();
			this.description = new Label();
			this.splitTop = new Panel();
			this.content = new Panel();
			this.splitBottom = new Panel();
			this.navigation = new Panel();
			this.btnPrev = new Button();
			this.btnNext = new Button();
			this.btnFinish = new Button();
			this.btnQuit = new Button();
			this.heading.SuspendLayout();
			this.navigation.SuspendLayout();
			this.SuspendLayout();
			//
			// heading
			//
			this.heading.Controls.Add(this.description);
			this.heading.Controls.Add(this.title);
			this.heading.Dock = DockStyle.Top;
			this.heading.Size = new Size(600, 60);
			this.heading.Name = "heading";
			//
			// title
			//
			this.title.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold);
			this.title.Location = new Point(12, 8);
			this.title.Name = "title";
			this.title.Size = new Size(560, 20);
			this.title.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			//
			// description
			//
			this.description.Location = new Point(24, 30);
			this.description.Name = "description";
			this.description.Size = new Size(548, 28);
			this.description.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			//
			// splitTop, splitBottom
			//
			this.splitTop.Dock = DockStyle.Top;
			this.splitTop.Height = 2;
			this.splitTop.Name = "splitTop";
			this.splitTop.Paint += new PaintEventHandler(this.split_Paint);
			this.splitBottom.Dock = DockStyle.Bottom;
			this.splitBottom.Height = 2;
			this.splitBottom.Name = "splitBottom";
			this.splitBottom.Paint += new PaintEventHandler(this.split_Paint);
			//
			// content
			//
			this.content.Dock = DockStyle.Fill;
			this.content.Name = "content";
			//
			// navigation
			//
			this.navigation.Controls.Add(this.btnPrev);
			this.navigation.Controls.Add(this.btnNext);
			this.navigation.Controls.Add(this.btnFinish);
			this.navigation.Controls.Add(this.btnQuit);
			this.navigation.Dock = DockStyle.Bottom;
			this.navigation.Size = new Size(600, 44);
			this.navigation.Name = "navigation";
			//
			// the buttons; Finish stands where Next stands
			//
			this.btnQuit.Location = new Point(505, 10);
			this.btnQuit.Name = "btnQuit";
			this.btnQuit.Click += new EventHandler(this.btnQuit_Click);
			this.btnNext.Location = new Point(415, 10);
			this.btnNext.Name = "btnNext";
			this.btnNext.Click += new EventHandler(this.btnNext_Click);
			this.btnFinish.Location = new Point(415, 10);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
			this.btnPrev.Location = new Point(330, 10);
			this.btnPrev.Name = "btnPrev";
			this.btnPrev.Click += new EventHandler(this.btnPrev_Click);
			foreach(Button b in new Button[] {this.btnPrev, this.btnNext, this.btnFinish, this.btnQuit})
			{
				b.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				b.Size = new Size(80, 24);
				b.BackColor = SystemColors.Control;
			}
			//
			// WizardControl; the panels docked last are added first
			//
			this.Controls.Add(this.content);
			this.Controls.Add(this.splitTop);
			this.Controls.Add(this.splitBottom);
			this.Controls.Add(this.heading);
			this.Controls.Add(this.navigation);
			this.Name = "WizardControl";
			this.Size = new Size(600, 440);
			this.heading.ResumeLayout(false);
			this.navigation.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
