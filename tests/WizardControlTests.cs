using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;
using Xunit;

namespace ProPTO.Tests
{
	/// <summary>
	/// The wizard framework's rules, through a host form built like CalculateWizard.
	/// </summary>
	public class WizardControlTests
	{
		/// <summary>
		/// Logs each setup and leave call with its direction. Setting AllowLeave to false makes
		/// WizLeavingPage refuse to let the wizard move off the page.
		/// </summary>
		class LogPage : WizardPage
		{
			public readonly List<string> Log;
			public bool AllowLeave = true;

			public LogPage(string name, List<string> log, bool finish = false)
			{
				Name = name;
				Log = log;
				// Only page C gets the Finish set, so Finish appears and Next hides on the last
				// page.
				if (finish)
					DisplayButtons = WizardButtonSets.StandardButtonsWithFinish;
			}

			public override void WizSetupPage(NavigationDirection nd) { Log.Add("setup " + Name + " " + nd); }
			public override bool WizLeavingPage(NavigationDirection nd) { Log.Add("leave " + Name + " " + nd); return AllowLeave; }
		}

		class Host : Form
		{
			public readonly WizardControl Wizard;
			public readonly List<string> Log = new List<string>();
			public readonly LogPage[] Pages;

			public Host()
			{
				Pages = new[] { new LogPage("A", Log), new LogPage("B", Log), new LogPage("C", Log, true) };
				DefaultWizardFactory factory = new DefaultWizardFactory(new WizardState());
				factory.AddRange(Pages);
				Wizard = new WizardControl(factory);
				Wizard.Dock = DockStyle.Fill;
				Controls.Add(Wizard);
				Wizard.OnWizardQuit += (s, b) => Log.Add("quit " + b);
				Wizard.DefaultSplitFadeColor = Color.Empty;
				Show();
			}

			public Button Button(string name) => (Button)Wizard.Controls.Find(name, true)[0];
			public void Click(string name) => Button(name).PerformClick();
			/// <summary>
			/// The page on show is the first child of the "content" control.
			/// </summary>
			public Control Shown => Wizard.Controls.Find("content", true)[0].Controls[0];
		}

		[Fact]
		public void NextIsRefusedWhenThePageKeepsItself()
		{
			using (Host h = new Host())
			{
				// A refused leave keeps page A on show, and page A is not set up a second time.
				h.Pages[0].AllowLeave = false;
				h.Click("btnNext");
				Assert.Same(h.Pages[0], h.Shown);
				Assert.Equal(new[] { "setup A Next", "leave A Next" }, h.Log);
				// On the first page Back stays disabled.
				Assert.False(h.Button("btnPrev").Enabled);
			}
		}

		[Fact]
		public void BackReturnsToTheVisitedPageAndAsksTheLeftPage()
		{
			using (Host h = new Host())
			{
				h.Click("btnNext");
				Assert.Same(h.Pages[1], h.Shown);
				// Every page shares the one state object from the factory.
				Assert.Same(h.Pages[0].State, h.Pages[1].State);
				h.Click("btnPrev");
				Assert.Same(h.Pages[0], h.Shown);
				// Back still asks B to leave, with direction Back, before A is set up again.
				Assert.Equal(new[] { "setup A Next", "leave A Next", "setup B Next", "leave B Back", "setup A Back" }, h.Log);
			}
		}

		[Fact]
		public void FinishAsksThePageFirstAndQuitDoesNot()
		{
			using (Host h = new Host())
			{
				h.Click("btnNext");
				h.Click("btnNext");
				Assert.True(h.Button("btnFinish").Visible);
				Assert.False(h.Button("btnNext").Visible);
				h.Pages[2].AllowLeave = false;
				h.Click("btnFinish");
				// A refused Finish must not raise OnWizardQuit.
				Assert.DoesNotContain("quit Finish", h.Log);
				h.Pages[2].AllowLeave = true;
				h.Log.Clear();
				h.Click("btnFinish");
				// Finish asks the page to leave with direction Next.
				Assert.Equal(new[] { "leave C Next", "quit Finish" }, h.Log);
				h.Log.Clear();
				h.Click("btnQuit");
				// Quit raises OnWizardQuit without asking the page to leave.
				Assert.Equal(new[] { "quit Quit" }, h.Log);
			}
		}
	}
}
