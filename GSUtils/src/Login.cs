namespace Syvetix
{
	using System;
	using System.Data.SqlClient;
	using System.Windows.Forms;

	/// <summary>
	/// Asks for the SQL server, the company database and the GP user's login when a program
	/// is started without them. After OK the properties hold the entered values; after
	/// Cancel they are all null
	/// </summary>
	public class Login : Form
	{
		private Label labServer;
		private Label labCatalog;
		private Label labUser;
		private Label labPassword;
		private TextBox txtServer;
		private TextBox txtCatalog;
		private TextBox txtUser;
		private TextBox txtPassword;
		private Button bOK;
		private Button bCancel;

		private string connectionString;
		private string server;
		private string catalog;
		private string username;
		private string password;


		#region Constructor
		/// <summary>
		/// This sets up the dialog
		/// </summary>
		public Login()
		{
			InitializeComponent();
		}
		#endregion


		#region Public Properties
		/// <summary>
		/// A SQL Server connection string for the entered values; null when cancelled
		/// </summary>
		public string ConnectionString
		{
			get
			{
				return this.connectionString;
			}
		}


		/// <summary>
		/// The SQL server; null when cancelled
		/// </summary>
		public string Server
		{
			get
			{
				return this.server;
			}
		}


		/// <summary>
		/// The company database; null when cancelled
		/// </summary>
		public string Catalog
		{
			get
			{
				return this.catalog;
			}
		}


		/// <summary>
		/// The user; null when cancelled
		/// </summary>
		public string Username
		{
			get
			{
				return this.username;
			}
		}


		/// <summary>
		/// The password; null when cancelled
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
		}
		#endregion


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labServer = new System.Windows.Forms.Label();
			this.labCatalog = new System.Windows.Forms.Label();
			this.labUser = new System.Windows.Forms.Label();
			this.labPassword = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.txtCatalog = new System.Windows.Forms.TextBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labServer
			// 
			this.labServer.Location = new System.Drawing.Point(12, 15);
			this.labServer.Name = "labServer";
			this.labServer.Size = new System.Drawing.Size(110, 20);
			this.labServer.TabIndex = 0;
			this.labServer.Text = "SQL Server:";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(128, 12);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(180, 20);
			this.txtServer.TabIndex = 1;
			// 
			// labCatalog
			// 
			this.labCatalog.Location = new System.Drawing.Point(12, 43);
			this.labCatalog.Name = "labCatalog";
			this.labCatalog.Size = new System.Drawing.Size(110, 20);
			this.labCatalog.TabIndex = 2;
			this.labCatalog.Text = "Company database:";
			// 
			// txtCatalog
			// 
			this.txtCatalog.Location = new System.Drawing.Point(128, 40);
			this.txtCatalog.Name = "txtCatalog";
			this.txtCatalog.Size = new System.Drawing.Size(180, 20);
			this.txtCatalog.TabIndex = 3;
			// 
			// labUser
			// 
			this.labUser.Location = new System.Drawing.Point(12, 71);
			this.labUser.Name = "labUser";
			this.labUser.Size = new System.Drawing.Size(110, 20);
			this.labUser.TabIndex = 4;
			this.labUser.Text = "User ID:";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(128, 68);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(180, 20);
			this.txtUser.TabIndex = 5;
			// 
			// labPassword
			// 
			this.labPassword.Location = new System.Drawing.Point(12, 99);
			this.labPassword.Name = "labPassword";
			this.labPassword.Size = new System.Drawing.Size(110, 20);
			this.labPassword.TabIndex = 6;
			this.labPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(128, 96);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(180, 20);
			this.txtPassword.TabIndex = 7;
			// 
			// bOK
			// 
			this.bOK.Location = new System.Drawing.Point(152, 132);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 8;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Location = new System.Drawing.Point(233, 132);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 9;
			this.bCancel.Text = "Cancel";
			// 
			// Login
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bCancel;
			this.ClientSize = new System.Drawing.Size(322, 167);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.labPassword);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.labUser);
			this.Controls.Add(this.txtCatalog);
			this.Controls.Add(this.labCatalog);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.labServer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Login";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Log In to Great Plains";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		#region Event Handlers
		/// <summary>
		/// Takes the entered values and closes the dialog
		/// </summary>
		private void bOK_Click(object sender, EventArgs e)
		{
			this.server = this.txtServer.Text.Trim();
			this.catalog = this.txtCatalog.Text.Trim();
			this.username = this.txtUser.Text.Trim();
			this.password = this.txtPassword.Text;

			SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
			csb.DataSource = this.server;
			csb.InitialCatalog = this.catalog;
			csb.UserID = this.username;
			csb.Password = this.password;
			this.connectionString = csb.ConnectionString;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion
	}
}
