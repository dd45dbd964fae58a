/*
 * Wizard page that collects a 15-character registration key, typed as three five-character parts,
 * plus a SQL Server name and password. WizSetupPage fills the server list, and the TextChanged
 * handlers split pasted keys, move focus and keep Next enabled only when every key box and the
 * server name hold text. WizLeavingPage validates and saves the key, connects to the server's
 * master database and reads the company ids. It stores those ids, the server and the password in
 * the shared MyState object. Every failure path resets the cursor, writes a red message to err and
 * returns false.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;
using Microsoft.Win32;
using Syvetix.WizardControl;
using Client_Setup_Part_2.proptoservice1;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for KeyandServer.
	/// </summary>
	public class KeyandServer : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.ComboBox cbServers;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label err;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// reg1, reg2 and reg3 hold the key's three five-character parts. reg2 and reg3 take at
		/// most five characters, but reg1 has no limit, so a whole pasted key can land in reg1 and
		/// be split.
		/// </summary>
		private System.Windows.Forms.TextBox reg3;
		private System.Windows.Forms.TextBox reg2;
		private System.Windows.Forms.TextBox reg1;
		private System.Windows.Forms.TextBox password;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.ComponentModel.Container components = null;

		public KeyandServer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.WizTitle = "Basic Information";
			this.WizDescription = "Enter your registration key and server name.";
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			cbServers.Items.Clear();

			try
			{
				foreach(string s in SqlLocator.GetServers())
				{
					// The locator's "(local)" entry is replaced by the machine name. If the lookup
					// throws, the list keeps whatever was added before the exception.
					if(s != "(local)")
						cbServers.Items.Add(s);
					else
						cbServers.Items.Add(Environment.MachineName);
				}
			}
			catch
			{
				MessageBox.Show("An error occured while locating the SQL Servers on your network. To continue press OK and enter your SQL Server machine name.", "SqlLocator Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

			// FindString does a case-insensitive prefix match and returns -1 when nothing matches,
			// which leaves no item selected.
			cbServers.SelectedIndex = cbServers.FindString(Environment.MachineName);

			this.textBox3_TextChanged(null, null);
		}

		public override bool WizLeavingPage(NavigationDirection nd)
		{
			this.err.Text = "";
			this.Cursor = Cursors.WaitCursor;
			// Example: "ABCDE" + "FGHIJ" + "KLMNO" gives 15 characters. Any other total length is
			// rejected without calling the validator.
			string k = this.reg1.Text + this.reg2.Text + this.reg3.Text;
			bool valid = true;
			string id;
			DateTime expiration;
			int users;
			
			if(k.Length != 15)
			{
				valid = false;
			}
			else
			{
				try
				{
					// A valid key still fails if its expiration is already past, and that case
					// gets its own message. Any exception from the check counts as an invalid key.
					valid = Utils.ProPTOEncryptKeyValid(k, out id, out expiration, out users);

					if(valid && expiration < System.DateTime.Now)
					{
						valid = false;
						err.ForeColor = Color.Red;
						err.Text = "Your registration key is expired.";
						this.Cursor = Cursors.Default;
						return false;
					}
				}
				catch(Exception exc)
				{
					exc.ToString();
					valid = false;
				}
			}

			if(!valid)
			{
				err.Text = "Your registration key is invalid.";
				err.ForeColor = Color.Red;
				this.Cursor = Cursors.Default;
				return false;
			}

			try
			{
				// The key is saved before the server is checked, so it is kept even if the
				// connection below fails. An error while writing the registry is ignored.
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Syvetix\Professional PTO");
                rk.SetValue("RegKey", k);
                rk.Close();
			}
			catch { /*just won't save the key :-|*/ }

			SqlConnection masterconn = null;
			try
			{
				masterconn = ProPTOCustom.ConnectToMachine(this.cbServers.Text, "master", this.password.Text);
			}
			catch(Exception exc)
			{
				err.ForeColor = Color.Red;
				err.Text = exc.Message;
				this.Cursor = Cursors.Default;
				return false;
			}

			// Next and Finish are disabled, and DoEvents processes pending window messages so the
			// page repaints before the company query runs.
			this.WizButtonsDisableNext();
			this.WizButtonsDisableFinish();

			Application.DoEvents();

			
			ArrayList dbs = null;
			try
			{
				dbs = GetGPCompanies(masterconn);
			}
			catch(Exception e)
			{
				err.ForeColor = Color.Red;
				err.Text = e.Message;
				this.Cursor = Cursors.Default;
				return false;
			}

			// The databases list in the shared state is replaced, not appended to, and each id is
			// trimmed of padding.
			MyState msdkstate = (MyState)this.State;

			msdkstate.databases.Clear();
			foreach(string db in dbs)
				msdkstate.databases.Add(db.Trim());

			masterconn.Close();

            WebServices serv;

            try
            {
                serv = new WebServices();
                // Recording the server through the web service is best effort: any exception is
                // swallowed and the page still succeeds.
                serv.RecordServerMachine(Environment.UserDomainName, this.cbServers.Text);
                serv.Dispose();
            }
            catch(Exception)
            {
            }

			msdkstate.server = this.cbServers.Text;
			msdkstate.password = this.password.Text;
			this.Cursor = Cursors.Default;
			return true;
		}

		private void reg1_TextChanged(object sender, System.EventArgs e)
		{
			// Hyphens are stripped first. Assigning Text raises this handler again whenever the
			// value changes. A pasted "abcde-fghij-klmno" becomes 15 characters and is split into
			// ABCDE, FGHIJ and KLMNO. The early return skips the button check because setting reg3
			// raises textBox3_TextChanged itself.
			this.reg1.Text = this.reg1.Text.Replace("-","");
			if(this.reg1.Text.Length == 15)
			{
				string foo = this.reg1.Text;
				this.reg1.Text = foo.Substring(0,5).ToUpper();
				this.reg2.Text = foo.Substring(5,5).ToUpper();
				this.reg3.Text = foo.Substring(10,5).ToUpper();
				return;
			}
			else
			{
				if(this.reg1.Text.Length == 5)
				{
					this.reg2.Focus();
				}
				// Any other length above five is cut to five characters, dropping the rest, and
				// focus moves on to reg2.
				if(this.reg1.Text.Length > 5)
				{
					this.reg1.Text = this.reg1.Text.Substring(0,5);
					this.reg2.Focus();
				}
			}
			this.textBox3_TextChanged(sender,e);
		}

		private void reg1_Leave(object sender, System.EventArgs e)
		{
			TextBox tb = (TextBox)sender;
			tb.Text = tb.Text.ToUpper();
		}

		private void reg2_TextChanged(object sender, System.EventArgs e)
		{
			if(this.reg2.Text.Length == 5)
			{
				this.reg3.Focus();
			}
		}

		private ArrayList GetGPCompanies(SqlConnection conn)
		{
			// Exactly one database with that name must exist, compared case-insensitively; zero
			// matches throws an exception that names the server.
			string query = "select count(name) from sysdatabases where lower(name)=lower('DYNAMICS')";

			SqlCommand cmd = new SqlCommand(query, conn);
			if((int)cmd.ExecuteScalar() != 1)
				throw new Exception("The SQL Server ('" + conn.DataSource + "') does not contain a valid DYNAMICS Database");

			// The USE in the same batch switches the connection's database before the select runs,
			// so each row read is one company id.
			query = "USE DYNAMICS SELECT INTERID FROM SY01500";

			cmd = new SqlCommand(query, conn);

			SqlDataReader dr = cmd.ExecuteReader();

			ArrayList gpcoids = new ArrayList();
						
			while(dr.Read())
				gpcoids.Add((string)dr[0]);

			dr.Close();
						
			return gpcoids;
		}

		private void DisableEnablePassword()
		{
			if(this.password.Enabled)
			{
				this.password.Enabled = false;
			}
			else
			{
				this.password.Enabled = true;
			}
		}
		private void err_TextChanged(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolTip tips = new System.Windows.Forms.ToolTip();
			tips.SetToolTip(this.err, this.err.Text);
		}

		private void cbServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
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
			this.cbServers = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.err = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.reg3 = new System.Windows.Forms.TextBox();
			this.reg2 = new System.Windows.Forms.TextBox();
			this.reg1 = new System.Windows.Forms.TextBox();
			this.password = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cbServers
			// 
			this.cbServers.Location = new System.Drawing.Point(120, 96);
			this.cbServers.Name = "cbServers";
			this.cbServers.Size = new System.Drawing.Size(168, 21);
			this.cbServers.TabIndex = 26;
			this.cbServers.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			this.cbServers.SelectedIndexChanged += new System.EventHandler(this.cbServers_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label2.Location = new System.Drawing.Point(16, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(88, 23);
			this.label2.TabIndex = 34;
			this.label2.Text = "SQL Server:";
			// 
			// err
			// 
			this.err.ForeColor = System.Drawing.Color.Red;
			this.err.Location = new System.Drawing.Point(8, 168);
			this.err.Name = "err";
			this.err.Size = new System.Drawing.Size(344, 32);
			this.err.TabIndex = 33;
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(200, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(16, 23);
			this.label5.TabIndex = 32;
			this.label5.Text = "-";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label6
			// 
			this.label6.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label6.Location = new System.Drawing.Point(104, 64);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(16, 23);
			this.label6.TabIndex = 31;
			this.label6.Text = "-";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// reg3
			// 
			this.reg3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.reg3.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.reg3.Location = new System.Drawing.Point(224, 64);
			this.reg3.MaxLength = 5;
			this.reg3.Name = "reg3";
			this.reg3.Size = new System.Drawing.Size(64, 22);
			this.reg3.TabIndex = 25;
			this.reg3.Text = "";
			this.reg3.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			// 
			// reg2
			// 
			this.reg2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.reg2.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.reg2.Location = new System.Drawing.Point(128, 64);
			this.reg2.MaxLength = 5;
			this.reg2.Name = "reg2";
			this.reg2.Size = new System.Drawing.Size(64, 22);
			this.reg2.TabIndex = 24;
			this.reg2.Text = "";
			this.reg2.TextChanged += new System.EventHandler(this.reg2_TextChanged);
			// 
			// reg1
			// 
			this.reg1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.reg1.Font = new System.Drawing.Font("Times New Roman", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.reg1.Location = new System.Drawing.Point(32, 64);
			this.reg1.MaxLength = 0;
			this.reg1.Name = "reg1";
			this.reg1.Size = new System.Drawing.Size(64, 22);
			this.reg1.TabIndex = 22;
			this.reg1.Text = "";
			this.reg1.TextChanged += new System.EventHandler(this.reg1_TextChanged);
			this.reg1.Leave += new System.EventHandler(this.reg1_Leave);
			// 
			// password
			// 
			this.password.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.password.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.password.Location = new System.Drawing.Point(160, 128);
			this.password.Name = "password";
			this.password.PasswordChar = '*';
			this.password.Size = new System.Drawing.Size(128, 22);
			this.password.TabIndex = 27;
			this.password.Text = "";
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label4.Location = new System.Drawing.Point(16, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(112, 23);
			this.label4.TabIndex = 30;
			this.label4.Text = "Registration Key:";
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label3.Location = new System.Drawing.Point(16, 128);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 23);
			this.label3.TabIndex = 29;
			this.label3.Text = "DynSA/SA Password:";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(256, 23);
			this.label1.TabIndex = 23;
			this.label1.Text = "Please supply the following information:";
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(120, 96);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(168, 21);
			this.comboBox1.TabIndex = 26;
			this.comboBox1.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			// 
			// KeyandServer
			// 
			this.Controls.Add(this.cbServers);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.err);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.reg3);
			this.Controls.Add(this.reg2);
			this.Controls.Add(this.reg1);
			this.Controls.Add(this.password);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.Name = "KeyandServer";
			this.Size = new System.Drawing.Size(408, 224);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Next needs text in all three key boxes and in the server box; the password may be empty.
		/// This handler is wired to reg3 and both combo boxes, and reg1_TextChanged and
		/// WizSetupPage also call it.
		/// </summary>
		private void textBox3_TextChanged(object sender, System.EventArgs e)
		{
			if(this.reg1.Text != string.Empty && this.reg2.Text != string.Empty && this.reg3.Text != string.Empty && this.cbServers.Text != string.Empty)
				this.WizButtonsEnableNext();
			else
				this.WizButtonsDisableNext();
		}
	}
}
