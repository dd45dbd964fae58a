using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// The setup wizard that puts Professional PTO into a Great Plains installation; the
	/// installer runs it with the install folder.
	/// </summary>
	public class ProPTOCustom : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts true and is cleared only when the wizard ends on Finish with Great Plains
		/// configured.
		/// </summary>
		public bool failed = true;

		private MyState state;
		private System.ComponentModel.Container components = null;

		public ProPTOCustom(string dir)
		{
			InitializeComponent();

			// The pages append "\\file" to the install folder, so a trailing separator is dropped.
			state = new MyState();
			state.installpath = dir.TrimEnd('\\', '/');

			DefaultWizardFactory factory = new DefaultWizardFactory(state);
			factory.AddRange(
				new WizardPage[]
				{
					new EULA(),
					new KeyandServer(),
					new PickDB(),
					new LocatePackage(),
					new ConfigureGP()
				});

			WizardControl.WizardControl wc = new WizardControl.WizardControl(factory);
			wc.Dock = DockStyle.Fill;
			this.Controls.Add(wc);
			wc.OnWizardQuit += new WizardFinishDelegate(wc_OnWizardQuit);

			wc.DefaultContentColor = Color.AliceBlue;
			wc.DefaultDescriptionFont = new Font("Microsoft Sans Serif", 8.0f);
			wc.DefaultDescriptionFontColor = Color.Black;
			wc.DefaultHeadingColor = Color.White;
			wc.DefaultNavigationColor = Color.AliceBlue;
			wc.DefaultSplitBottomColor = Color.Navy;
			wc.DefaultSplitFadeColor = Color.Empty;
			wc.DefaultSplitTopColor = Color.Navy;
		}

		/// <summary>
		/// Opens a connection to a database of the server as sa; the caller closes it.
		/// </summary>
		public static SqlConnection ConnectToMachine(string server, string db, string password)
		{
			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
			csb.DataSource = server;
			csb.InitialCatalog = db;
			csb.UserID = "sa";
			csb.Password = password;
			SqlConnection conn = new SqlConnection(csb.ConnectionString);
			conn.Open();
			return conn;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			//
			// ProPTOCustom
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(616, 475);
			this.Name = "ProPTOCustom";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Professional PTO Setup";
			this.ResumeLayout(false);
		}
		#endregion

		private void wc_OnWizardQuit(object sender, WizardButton lastbutton)
		{
			failed = lastbutton != WizardButton.Finish || state.error;
			Close();
		}
	}

	/// <summary>
	/// Finds the SQL Servers that the setup can be pointed at.
	/// </summary>
	public class SqlLocator
	{
		/// <summary>
		/// The servers that answer on the network; where the runtime cannot browse the network,
		/// this machine's own server.
		/// </summary>
		public static string[] GetServers()
		{
			System.Data.DataTable servers;
			try
			{
				servers = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources();
			}
			catch (NotImplementedException)
			{
				return new string[] {"(local)"};
			}
			string[] names = new string[servers.Rows.Count];
			for (int i = 0; i < names.Length; i++)
			{
				System.Data.DataRow row = servers.Rows[i];
				names[i] = row["ServerName"] + (row["InstanceName"] is string && ((string)row["InstanceName"]).Length > 0 ? "\\" + row["InstanceName"] : "");
			}
			return names;
		}
	}
}

// packadder names these namespaces; nothing is used from them.
namespace Wizard {}
namespace Syvetix.ProPTO.Utilities {}
