/*
 * Final wizard page that commits calculated PTO balances and then acts on them. WizSetupPage loads
 * saved choices from the ptosettings name/value table into the radio buttons, mapping combos and
 * mail fields, and makes sure the ptoupdateoptions table exists. On Finish, WizLeavingPage
 * optionally dumps some tables for advanced logging, saves settings through UpdateSettings and
 * UpdateDB, and test-sends a message when the mail settings changed. It then runs the
 * ptocommittempdata procedure, updates employee cards through AccrualOptions, runs
 * company-specific SQL and sends HTML balance emails through SendEmails. A failure before the
 * commit procedure keeps the user on the page; a failure after it is logged or shown, but the page
 * still leaves.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using NetExec.GSSettings;
using System.Data.SqlClient;
using Syvetix.GSUtils;
using XmlEx = Syvetix.XmlEx;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.IO;
using CD=Syvetix.CollectionsEx.HashDouble;
using SD=Syvetix.CollectionsEx.HashSettings;


namespace Syvetix.ProPTO
{
	/// <summary>
	/// Wizard page shown last; the base class calls WizSetupPage on entry and WizLeavingPage on
	/// navigation away.
	/// </summary>
	public class ConfirmPTO : Syvetix.WizardControl.WizardPage
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbVacationUpdate;
		private System.Windows.Forms.ComboBox cbSickUpdate;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupMappings;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radEmailYes;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox panEmailSettings;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtSMTP;
		private System.Windows.Forms.TextBox txtSender;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label laberr;
		private System.Windows.Forms.LinkLabel linkExcluded;
		private System.Windows.Forms.RadioButton radEmailNo;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox txtEmpSite;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ComboBox cbVacationUpdate2;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox cbSickUpdate2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.LinkLabel linkSpecifyOptions;
		private System.Windows.Forms.RadioButton radUpdateNo;
		private System.Windows.Forms.RadioButton radUpdateYes;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.ComboBox cbUserUpdate2;
		private System.Windows.Forms.ComboBox cbUserUpdate1;

		private CalculateState cs = null;
		/// <summary>
		/// Mail settings as loaded in WizSetupPage, kept so WizLeavingPage can tell whether the
		/// user edited them; they stay null when no row exists, so any text then counts as changed.
		/// </summary>
		string originalsmtp;
		string originalsender;
	
		/// <summary>
		/// Last AccrualOptions dialog opened from the advanced options link; replaced on each
		/// click.
		/// </summary>
		AccrualOptions ac = null;

		public ConfirmPTO()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		//runs when leaving page, returns true if leaving successfully.


		public override bool WizLeavingPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// Back returns to the review without saving or committing anything.
			if(nd == Syvetix.WizardControl.NavigationDirection.Back)
				return true;

			//log the database if the user has specified advanced logging
			bool advancedLogging = false;
			// Advanced logging runs first and is wrapped on its own, so any error here is only
			// logged and the commit still goes ahead.
			try
			{
				string logval = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'AdvancedLogging'", MainForm.Connection1);
				// A missing row gives null and keeps logging off; TryParse accepts only true/false
				// text, in any case, and leaves the flag false otherwise.
				if(logval != null)
					bool.TryParse(logval,out advancedLogging);
				if(advancedLogging)
				{
					// Tables whose full contents are dumped before the commit changes them.
					System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
					log.Add("ptoempav");
					log.Add("ptounusedtime");
					log.Add("ptocapture");
					log.Add("UPR10203");

					foreach(string s in log)
					{
						// The sysobjects check makes the select run only when a table of that name
						// exists, so a missing table yields no output instead of an error.
						string sql = "if exists(select * from sysobjects where name like '" + s + "') select * from " + s;
						string dest = Application.StartupPath + "\\" + s +".dat";
						using(StreamWriter sw = new StreamWriter(dest,false))
							SqlUtils.ExecuteToText(sql,MainForm.Connection1,sw,true);
						// Each dump is written to a temporary .dat file in the startup folder,
						// handed to PTOExtraLogger, then deleted; an exception stops the remaining
						// tables.
						PTOExtraLogger.CopyLog(Application.StartupPath,Path.GetFileName(dest),Application.StartupPath,s);
						File.Delete(dest);
					}
				}
			}
			catch (Exception logerr)
			{
				Logger.WriteToLog(logerr,"Error while performing Advanced Logging");
			}

			// Saved before the mail test, so the employee site text is stored even if the page
			// then refuses to leave.
			UpdateSettings("employeesite", txtEmpSite.Text);

			if(radEmailYes.Checked)
			{
				// The test message is sent only when either field differs from what was loaded,
				// because unchanged values were already validated and stored on an earlier run.
				if(txtSMTP.Text != originalsmtp || txtSender.Text != originalsender)
				{
					if(!TestEmailSettings(txtSMTP.Text, txtSender.Text))
						return false;
				}
			}

			// Saving the options must succeed before anything is committed; on failure the user
			// stays on the page with nothing committed.
			try
			{
				//first, save the update options
				UpdateDB();
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error updating db from the confirm PTO page");
				laberr.Text = "Unable to update settings in database.  PTO has not been committed.";
				return false;
			}
			try
			{
				// Company-specific stored procedure run before the commit for one company id; its
				// errors are only logged.
				if(MainForm.settings.CompanyID == 14719)
				{
					using(SqlCommand s = MainForm.Connection1.CreateCommand())
					{
						s.CommandType = CommandType.StoredProcedure;
						s.CommandText = "ptoImParkCustom";
						s.ExecuteNonQuery();
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error occured applying the customization for Bluefield Garages", ex);
			}

			//get all the employee id's to update card
			CD employees = new CD();

			// When the user declines, employees stays an empty collection, which is still passed
			// to ApplyUpdatesToCards below.
			if(radUpdateNo.Checked)
				Logger.WriteToLog("The user did not choose to update Employee Cards.");
			else
			{

				Logger.WriteToLog("The user indicated that they wanted to update Employee Cards.");

				employees = AccrualOptions.GetCardsToUpdate(
					cbSickUpdate.Text,
					cbSickUpdate2.Text,
					cbVacationUpdate.Text,
					cbVacationUpdate2.Text,
					cbUserUpdate1.Text,
					cbUserUpdate2.Text);
			}

			//get the reduction amounts
			CD reductions = AccrualOptions.GetReductions();
			
			//first, let's commit the new pto amounts
			try
			{
				// The commit procedure is the point of no return: if it throws, the method returns
				// false and none of the later steps run.
				Logger.WriteToLog("Executing ptocommit");					
				using(SqlCommand ptocommit = new SqlCommand())
				{
					ptocommit.Connection = MainForm.Connection1;
					ptocommit.CommandType = CommandType.StoredProcedure;
					// Allows 60 seconds instead of the SqlClient default of 30.
					ptocommit.CommandTimeout = 60;
					ptocommit.CommandText = "ptocommittempdata";
					ptocommit.Parameters.AddWithValue("@userid", MainForm.UserName);
					ptocommit.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog(ex, "Error while running ptocommittempdata");
				laberr.Text = "An unexpected error occurred while attempting to finalize PTO.  No PTO has been committed.";
				return false;
			}
			// ReduceCards decides whether ApplyUpdatesToCards applies the reductions; doreduce
			// starts true, so a missing, empty or non-boolean value leaves reductions on, while
			// "False" turns them off.
			string reducecards = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='ReduceCards'", MainForm.Connection1);
			bool doreduce = true;
			try
			{
				doreduce = Boolean.Parse(reducecards);
			}
			catch
			{
				//not important.
			}

			//then, let's update the employee cards
			bool ret = AccrualOptions.ApplyUpdatesToCards(employees, reductions, cbSickUpdate.Text,cbVacationUpdate.Text,cbSickUpdate2.Text,cbVacationUpdate2.Text, cbUserUpdate1.Text,cbUserUpdate2.Text,doreduce);

			/*customer-specific step
			 * insert missing entries into the PTOempspecific table based on the upr00100 table
			 * set d1 and d2 as employee class and emp type
			 */
			try
			{
				// Reads the registration file from the client path, decompresses it and
				// deserializes it to get the company id; only one company id runs the SQL below.
				// Errors are shown as a warning because PTO is already committed.
				string f = GSUtils.GeneralProperties.PTOClientPath + "RegInfo.dat";

				int le;
				byte[] data = Crypto.DecompressToBytes(f, out le);  
				MemoryStream ms = new MemoryStream(data);
				BinaryFormatter bf = new BinaryFormatter();
				// The binder restricts which types deserialization may create to those
				// RegInfoBinder accepts.
				bf.Binder = new RegInfoBinder();
				com.syvetix.www.ServiceProRegistrationInfo info = (com.syvetix.www.ServiceProRegistrationInfo)bf.Deserialize(ms);
				int compid = info.companyid;
				if(compid == 16858)
				{
					SqlCommand s = new SqlCommand();
					s.Connection = MainForm.Connection1;
					// Adds a ptoempspecific row for each employee in UPR00100 that lacks one, then
					// copies each employee's class and employment type into d1 and d2.
					s.CommandText = 	@"insert into ptoempspecific (empid) 
					Select EMPLOYID from UPR00100 where EMPLOYID not in (Select empid from ptoempspecific)
					
					update ptoempspecific set d1 = EMPLCLAS, d2 = EmploymentType from UPR00100 where ptoempspecific.empid = UPR00100.EMPLOYID";  
					s.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("There was a problem during commit with firing custom code.",ex);
				VisualUtils.ShowError("An error occured while executing custom Logic after your commit was completed.  PTO has been committed, but your custom logic did not complete.", "Custom Logic Error");	
			}

			//then, let's send out the emails
			try
			{
				// Emails go out only after the commit and card updates, so a mail failure cannot
				// undo committed balances.
				if(radEmailYes.Checked)
					SendEmails(txtSMTP.Text, txtSender.Text,txtEmpSite.Text);
			}
			catch (Exception ex)
			{				
				Logger.WriteToLog("Error while sending emails", ex);
				VisualUtils.ShowError("An error occurred while sending emails to your employees.  PTO has been committed, but your employees will not receive any emails.", "E-Mail Error");			
				// Returns true because the commit already happened; returning false would keep the
				// user on the page to press Finish again. This early return also skips the later
				// card-error message, log copies and success box.
				return true;
			}
		
			//Last of all, let's send out the voyeur!
			try
			{				
				// Reports the Confirm step with the registration values and
				// CalculateWizard.numBalancesChanged; any exception is swallowed so it never
				// blocks finishing.
				VoyeurUtils.ProPTOVoyeur("Confirm",
					MainForm.settings.PRI.companyid,
					MainForm.settings.PRI.regkey,
					CalculateWizard.numBalancesChanged					
				);			
			}
			catch{} //don't really care if this fails

			//tell user about the employee card errors
			if(!ret)
				MessageBox.Show("There were errors updating some of the employee cards in Great Plains.  Some employees' cards in Great Plains were unable to be updated.", "Update Errors", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);


			try
			{
				// Keeps a copy of the current log as LastCommitt.log, overwriting the previous
				// copy each commit.
				File.Copy(Application.StartupPath + "\\ProPTO.log", Application.StartupPath + "\\LastCommitt.log",true);
			}
			catch (Exception logex)
			{
				Logger.WriteToLog(logex,"Error while copying over the committ log.");
			}
			//advanced logging
			if(advancedLogging)
			{
				try
				{
					// With advanced logging on, the full log is also passed to PTOExtraLogger
					// under the name LastCommit.
					PTOExtraLogger.CopyLog(Application.StartupPath,"ProPTO.log",Application.StartupPath,"LastCommit");
				}
				catch (Exception logerr)
				{
					Logger.WriteToLog(logerr,"Error while performing Advanced Logging");
				}
			}

			// Shown even when ret was false, right after the card-error box, since the balances
			// themselves were committed.
			MessageBox.Show("Your new PTO amounts have been successfully imported into Professional PTO.",
				"Commit Successful", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			

			return true;
		}

		/// <summary>
		/// Restricts BinaryFormatter to the registration-info type's namespace plus primitives,
		/// enums, string, decimal and DateTime; any other type makes Deserialize throw, which lands
		/// in the caller's catch.
		/// </summary>
		private sealed class RegInfoBinder : System.Runtime.Serialization.SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// With throwOnError false, an unresolvable name gives null, and the null check
				// below turns that into a SerializationException.
				Type t = Type.GetType(typeName + ", " + assemblyName, false);
				Type check = t;
				// Arrays are checked by element type, so int[][] is unwrapped to int before the
				// test.
				while (check != null && check.IsArray)
					check = check.GetElementType();
				// Nullable types are checked by their underlying type, so int? is tested as int.
				if (check != null && Nullable.GetUnderlyingType(check) != null)
					check = Nullable.GetUnderlyingType(check);
				if (check == null || !(check.Namespace == typeof(com.syvetix.www.ServiceProRegistrationInfo).Namespace
					|| check.IsPrimitive || check.IsEnum || check == typeof(string) || check == typeof(decimal) || check == typeof(DateTime)))
					throw new System.Runtime.Serialization.SerializationException("Unexpected type in registration data: " + typeName);
				return t;
			}
		}

		/// <summary>
		/// Overload for callers without the page's text boxes: reads smtp, sender and employeesite
		/// from ptosettings and passes them to the main overload.
		/// </summary>
		public static void SendEmails()
		{			
			string smtp = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'smtp'", MainForm.Connection1);
			string sender = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'sender'", MainForm.Connection1);
			string empsite = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'employeesite'", MainForm.Connection1);
			SendEmails(smtp,sender,empsite);
		}

		/// <summary>
		/// Builds and sends one HTML message per employee listed in ptoemail, showing each non-zero
		/// PTO balance. A failure for one employee is logged and the loop goes on to the next.
		/// </summary>
		public static void SendEmails(string smtp, string sender, string empsite)
		{

			Logger.WriteToLog("Sending out employee emails");

			// A null or blank site means the report link paragraph is left out of every message.
			bool hasemplink = (empsite != null && empsite.Trim() != string.Empty);
			if(hasemplink)
			{
				// Completes a bare site address, for example "reports/pto" becomes
				// "reports/pto/default.aspx?db=" followed by the catalog name. The default.aspx
				// check ignores case, but the ?db= check does not.
				if(empsite.ToLower().IndexOf(@"default.aspx") == -1)
				{
					if(!empsite.EndsWith(@"/"))
						empsite += @"/";
					empsite += @"default.aspx";
				}
				if(empsite.IndexOf(@"?db=") == -1)//to make sure they dont have it in there twice for some reason
					empsite += @"?db=" + MainForm.DBCatalog;
			}

			// Fallback used in the message body when the company name lookup fails or returns
			// nothing.
			string compname = @"your company"; 
			try
			{
				// Looks up the company name by matching the current database name against INTERID,
				// ignoring case.
				string compname2 = SqlUtils.ExecuteAndGetString("SELECT CMPNYNAM FROM DYNAMICS.dbo.SY01500 where lower(INTERID) = lower(" + SqlUtils.SqlPrep(MainForm.Connection1.Database) + ")",MainForm.Connection1);
				if(compname2 != null && compname2 != string.Empty)
					compname = compname2;
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error while getting the company name for emails.",ex);
			}


			// Resolved once before the client is built, so every message goes to the same address.
			smtp = ConvertWebAddressToIP(smtp);
			System.Net.Mail.SmtpClient sc = new System.Net.Mail.SmtpClient(smtp);

			string image = @"http://www.syvetix.example/propto/ptologoflush.jpg";
			image = image.Replace(@"\",@"/").Replace(@"//","/").Replace(@"p:/",@"p://");
			//load up display names
			System.Collections.Hashtable names = new System.Collections.Hashtable();
			// Maps type ids to display names for types with a description; the lookup below
			// uppercases the column name, so a type id matches only when stored in upper case.
			using (GSSqlDataReader reader = (GSSqlDataReader)(new SqlCommand(@"select typeid, displayname from ptotypes where len(description) > 0", MainForm.Connection1)).ExecuteReader())
			{
				while (reader.Read())
					names[reader.GetString(0)] = reader.GetString(1);
			}

			// Employees flagged skipemail = 1 in ptoempspecific are excluded here. The four named
			// columns come first and the PTOEMPAV columns follow from index 4.
			using (SqlCommand tmp = new SqlCommand(
				"select pt.empid, sy.inet1, u.frstname, u.lastname, pto.* from ptoemail pt " +
				"inner join SY01200 sy on sy.Master_ID like pt.empid " +
				"inner join UPR00100 u on pt.empid = u.EMPLOYID " +
				"inner join PTOEMPAV pto on pto.EMPLOYID=pt.empid " +
				"where Master_Type like 'EMP' and " +
				"(pt.empid not in (select empid from ptoempspecific where skipemail = 1))"
				, MainForm.Connection1))
			using (GSSqlDataReader reader = (GSSqlDataReader)tmp.ExecuteReader())
			{
				// The try is inside the loop, so a bad address or send error costs only that
				// employee's message.
				while (reader.Read())
				{
					//get employee id, email, and name
					string employeeid = null;
					string email = null;
					try
					{
						employeeid = reader.GetString("empid");
						email = reader.GetString("INET1");
						string fullname = reader.GetString("FRSTNAME") + " " + reader.GetString("LASTNAME");

						//make sure the email is there and in the right format
						if(email == null || email.Trim().Length == 0 || email.IndexOf("@") == -1 || email.IndexOf(".") == -1)
							continue;

						//set up the new email message
						System.Net.Mail.MailMessage msg = new System.Net.Mail.MailMessage();
						// HTML body, so the balance table and image tag render instead of showing
						// as text.
						msg.IsBodyHtml = true;
						msg.Subject = "PTO Updated";
						msg.To.Add(new System.Net.Mail.MailAddress(email, fullname));
						msg.From = new System.Net.Mail.MailAddress(sender);

						//build the message
						string message = fullname + ",<br><br>This is an electronic notification that the amount of time off you have been allocated by " + compname + " has changed.  Your current holdings are as follows:";
						bool first = true;

						// Starts at 5, skipping the four named columns and the first PTOEMPAV
						// column.
						for (int i = 5; i < reader.FieldCount; i++)
						{
							//figure out the name
							string parse = reader.GetName(i);
							if(parse.IndexOf("_") != -1) continue; //these are carryover columns

							string val = reader[i].ToString();
							decimal valbuf = 0m;
							try
							{
								// Null or non-numeric values make Parse throw, leave valbuf at 0,
								// and are skipped with the zeros; "12.5" is shown as "12.50".
								valbuf = Decimal.Parse(val);
							}
							catch {}

							if (valbuf == 0m) continue; //skip 0's

							// The table header is written only when the first non-zero balance
							// appears, so an employee with all zero balances gets no table.
							if (first)
							{
								message += "<br><br><TABLE cellspacing=\"1\" cellpadding=\"5\" width=\"0\" border=\"1\">";
								message += @"<TR><TD><b>Type of Time Off</b></TD><TD><b>Hours</b></TD></TR>";
								first = false;
							}

							//make it look prettier
							string displayname = (string)names[parse.ToUpper()];
							if (displayname != null && displayname != string.Empty)
							{
								parse = displayname;
							}

							message += @"<TR><TD>" + parse + @"</TD><TD>" + valbuf.ToString(@"F2") + @"</TD></TR>";
						}
					
						// Closes the table only if it was opened.
						if (!first)
							message += "</TABLE><br><br>";

						if(hasemplink) //if the employeesite argument is specified
							message += @"For a complete report, please visit your <a href=" 
								+ empsite + @">Online PTO Report Page</a>.<br><br>";

						//add the image
						message += @"<br><img src=""" + image + @""" />";
						msg.Body = message;

						//send the message
						sc.Send(msg);
					}
					catch (Exception ex)
					{
						// employeeid or email may still be null here when the failure happened
						// while reading them.
						string msg = @"Error while sending an email to " + employeeid + @" at address: " + email + @".";
						Logger.WriteToLog(msg, ex);
					}
				}

			}
		}

		/// <summary>
		/// Stores the page's choices in ptosettings. Optional second mappings are deleted when
		/// blank rather than stored as empty strings. Called from WizLeavingPage before the commit.
		/// </summary>
		private void UpdateDB()
		{
			UpdateSettings("updatecards", (radUpdateYes.Checked?"yes":"no") );

			UpdateSettings("sendemail", (radEmailYes.Checked?"yes":"no") );

			UpdateSettings("vacationmapping", cbVacationUpdate.Text);

			UpdateSettings("sickmapping", cbSickUpdate.Text);

			UpdateSettings("userdefmapping1", cbUserUpdate1.Text);

			// vacationmapping2 is removed only when exactly empty, while the sick and user field
			// checks also treat whitespace-only text as empty.
			if(cbVacationUpdate2.Text == "")
				SqlUtils.ExecuteNonQuery(@"DELETE FROM ptosettings WHERE name='vacationmapping2'", MainForm.Connection1);
			else
				UpdateSettings("vacationmapping2", cbVacationUpdate2.Text);

			if(cbSickUpdate2.Text.Trim() == "")
				SqlUtils.ExecuteNonQuery(@"DELETE FROM ptosettings WHERE name='sickmapping2'", MainForm.Connection1);
			else
				UpdateSettings("sickmapping2", cbSickUpdate2.Text);

			if(cbUserUpdate2.Text.Trim() == "")
				SqlUtils.ExecuteNonQuery(@"DELETE FROM ptosettings WHERE name='userdefmapping2'", MainForm.Connection1);
			else
				UpdateSettings("userdefmapping2", cbUserUpdate2.Text);

			//was the 4 week rule run?
			string tempclaskips = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'TempASPClast4wkEnd'", MainForm.Connection1);
			string tempclolskips = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'TempASPClast1wkEnd'",MainForm.Connection1);

			// Non-blank temporary 4-week and 1-week values are promoted to their permanent names,
			// and their temporary rows are removed.
			if(tempclaskips != null && tempclaskips.Trim() != String.Empty)
			{
				UpdateSettings("ASPClast4wkEnd",tempclaskips);
				SqlUtils.ExecuteNonQuery("Delete from ptosettings where name='TempASPClast4wkEnd'",MainForm.Connection1);
			}
			if(tempclolskips != null && tempclolskips.Trim() != String.Empty)
			{
				UpdateSettings("ASPClast1wkEnd",tempclolskips);
				SqlUtils.ExecuteNonQuery("Delete from ptosettings where name='TempASPClast1wkEnd'",MainForm.Connection1);
			}
		}

		private static string ConvertWebAddressToIP(string smtp)
		{
			//first check if it has letters, i.e. is a host name rather than an IP.
			bool hasletters = false;
			foreach(char c in smtp)
				if(Char.IsLetter(c))
				{
					hasletters = true;
					break;
				}

			//a little complicated but if we have something resolveable, return the actual IP
			if(hasletters)
			{
				try
				{
					System.Net.IPHostEntry ihe = System.Net.Dns.GetHostEntry(smtp);
					// An empty address list throws here and falls through to returning the host
					// name.
					System.Net.IPAddress ip = ihe.AddressList[0];
					string retString = ip.ToString();
					return retString;
				}
				catch(Exception er)
				{
					er.ToString();
				}
			}
			//if we failed to resolve to an IP, return the web address
			return smtp;
		}

		/// <summary>
		/// Validates mail settings step by step: both fields present, sender matches the pattern,
		/// server resolves, and a test message to the sender sends. Only then are both values
		/// saved. Each failure writes laberr and returns false, which keeps the wizard on the page.
		/// </summary>
		private bool TestEmailSettings(string smtp, string sender)
		{
			if(sender.Trim() == string.Empty || smtp.Trim() == string.Empty)
			{
				laberr.Text = "Please specify both a SMTP server and E-Mail address.";
				return false;
			}

			//Test if email is valid
			const string mailpattern = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
			System.Text.RegularExpressions.Regex mailre = new System.Text.RegularExpressions.Regex(mailpattern);

			if (!mailre.Match(sender).Success)
			{
				laberr.Text = "*Invalid Email Format";
				return false;
			}

			//test if address is valid and resolveable
			System.Net.IPHostEntry ipaddr;
			try
			{
				// A DNS failure usually throws rather than returning null, so the catch below is
				// the usual failure path.
				ipaddr = System.Net.Dns.GetHostEntry(smtp);
				if (ipaddr == null)
				{
					laberr.Text = "Professional PTO could not resolve '" + smtp + "' as a valid mail server.";
					return false;
				}
			}
			catch(Exception ex)
			{
				Logger.WriteToLog(ex, "An error occured while resolving '" + smtp + "' as your mail server. ");
				laberr.Text = "Your SMTP Server could not be found.";	
				return false;
			}
			try
			{								
				System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage();
				// The test message goes from the sender to itself, so the user receives it.
				message.From=new System.Net.Mail.MailAddress(sender);
				message.To.Add( new System.Net.Mail.MailAddress(sender));
				message.Subject = "Professional PTO Mail Settings Test";
				message.Body = "This is a test message from Professional PTO. If you recieved this message, your email settings have been properly configured. Please note, emails sent to employees will show this email address as the sender and reply contact.";			
				System.Net.Mail.SmtpClient smtpclient = new System.Net.Mail.SmtpClient(smtp);
				smtpclient.Send(message);
				// Shown only after Send returned without an exception.
				VisualUtils.ShowInfo("Your mail settings have changed since you last ran Professional PTO.  You will receive a test email from Professional PTO to verify that your settings are correct.","Test E-Mail sent");

			}
			catch(Exception smtperr)
			{
				Logger.WriteToLog(smtperr, "An error occured while validating and sending a test message. ");
				laberr.Text = "A test message could not be sent.  Please ensure that your mail settings are correct and try again.";									
				return false;
			}

			try
			{
				//update the database
				UpdateSettings("smtp",txtSMTP.Text);
				UpdateSettings("sender",txtSender.Text);
			}
			catch (Exception ex)
			{
				Logger.WriteToLog("Error while saving mail settings",ex);
				laberr.Text = "An error occured while saving your mail settings.";									
				return false;
			}
			Logger.WriteToLog("New mail settings verified.  SMTP: " + txtSMTP.Text + ", Sender: " + txtSender.Text);
			laberr.Text = string.Empty;
			return true;
		}

		/// <summary>
		/// Replaces a setting by deleting its row and inserting it again in one batch. The insert
		/// has no column list, so it relies on ptosettings having the name column followed by the
		/// value column.
		/// </summary>
		private void UpdateSettings(string name, string val)
		{
			SqlUtils.ExecuteNonQuery("delete from ptosettings where name = " + SqlUtils.SqlPrep(name)
				+ "; insert into ptosettings VALUES(" + SqlUtils.SqlPrep(name) + ", " + SqlUtils.SqlPrep(val) + ")", MainForm.Connection1);
		}


		//runs when setting up the page, perform initilization here
		public override void WizSetupPage(Syvetix.WizardControl.NavigationDirection nd)
		{
			// Keeps the radio button handlers from reacting while this method sets the controls.
			settingup = true;
			cs = (CalculateState)State;
			laberr.Text = string.Empty;
			// Shows Finish, which triggers WizLeavingPage's commit path.
			DisplayButtons = Syvetix.WizardControl.WizardButtonSets.StandardButtonsWithFinish;

			//first, load up the new information
			using (GSSqlDataReader reader = SqlUtils.GetReader("select val from ptosettings where name = 'updatecards'", MainForm.Connection1))
				if (reader.Read())
				{
					// Only the exact text "yes" counts as on; a missing row leaves the button as
					// it was.
					radUpdateYes.Checked = (reader.GetString("val") == "yes");
				}
			radUpdateNo.Checked = !radUpdateYes.Checked;
			
			//get the mappings
			string sickmapping = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'sickmapping'", MainForm.Connection1);
			string vacationmapping = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'vacationmapping'", MainForm.Connection1);
			
			// COALESCE turns a null value into an empty string, so the secondary combos show
			// blank.
			string sickmapping2 = SqlUtils.ExecuteAndGetString("select COALESCE(val, '') FROM ptosettings where name='sickmapping2'", MainForm.Connection1);
			string vacationmapping2 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='vacationmapping2'", MainForm.Connection1);
			string userdefmapping1 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='userdefmapping1'", MainForm.Connection1);
			string userdefmapping2 = SqlUtils.ExecuteAndGetString("SELECT COALESCE(val, '') FROM ptosettings WHERE name='userdefmapping2'", MainForm.Connection1);
			
			//and get the combos.
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbSickUpdate, string.Empty);
			// Combos are filled before their Text is set below, so the saved values can match list
			// items.
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbVacationUpdate, string.Empty);
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbSickUpdate2, string.Empty);
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbVacationUpdate2, string.Empty);
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbUserUpdate1, string.Empty);
			SqlUtils.FillCombo("select typeid from ptotypes where len(description) > 0", MainForm.Connection1, cbUserUpdate2, string.Empty);

			//add the blanks
			cbVacationUpdate2.Items.Add("");
			// Only the secondary combos get a blank item, which is how the user clears an optional
			// mapping.
			cbSickUpdate2.Items.Add("");
			cbUserUpdate2.Items.Add("");

			//select the proper ones.
			cbSickUpdate.Text = sickmapping;
			cbVacationUpdate.Text = vacationmapping;
			cbSickUpdate2.Text = sickmapping2;
			cbVacationUpdate2.Text = vacationmapping2;
			cbUserUpdate1.Text = userdefmapping1;
			cbUserUpdate2.Text = userdefmapping2;
			
			// A missing row or any value other than "yes" selects No.
			using (GSSqlDataReader reader = SqlUtils.GetReader("select val from ptosettings where name = 'sendemail'", MainForm.Connection1))
				if (reader.Read() && reader.GetString("val") == "yes")
				{
					radEmailYes.Checked=true;
				}
				else
				{
					radEmailNo.Checked = true;
				}

			// When no row exists, the designer default text stays and originalsmtp remains null.
			using (GSSqlDataReader reader = SqlUtils.GetReader("select val from ptosettings where name = 'smtp'", MainForm.Connection1))
				if (reader.Read())
				{
					txtSMTP.Text=reader.GetString(0);
					originalsmtp = txtSMTP.Text;
				}

			using (GSSqlDataReader reader = SqlUtils.GetReader("select val from ptosettings where name = 'sender'", MainForm.Connection1))
				if (reader.Read())
				{
					txtSender.Text=reader.GetString(0);
					originalsender=txtSender.Text;
				}

			txtEmpSite.Text = SqlUtils.ExecuteAndGetString("select val from ptosettings where name = 'employeesite'",0,MainForm.Connection1);

			// Enabled states are set directly because the handlers ignored the changes made above.
			panEmailSettings.Enabled = radEmailYes.Checked;
			groupMappings.Enabled = radUpdateYes.Checked;
			settingup = false;

			//now, also set up the db here
			try
			{
				//create the needed tables

				//GP Update Mapping
				if ((Int32)SqlUtils.ExecuteScalar("select count(*) from sysobjects where name like 'ptoupdateoptions'", MainForm.Connection1) == 0)
				{
					// Created only when missing, so entering the page again does not fail.
					string qry = @"CREATE TABLE [dbo].[ptoupdateoptions] (
					[ptocodeid] [varchar] (6) NOT NULL ,	[updateoption] [varchar] (30) NOT NULL) ON [PRIMARY]";

					SqlUtils.ExecuteNonQuery(qry, MainForm.Connection1);
				}
				// Reads the table so that missing rights to create or use it surface here rather
				// than during the commit.
				SqlUtils.ExecuteScalar("select count(*) from ptoupdateoptions", MainForm.Connection1);
			}
			catch (Exception ex)
			{
				// On failure, card updating is forced off and the Yes option is disabled until
				// permissions change.
				VisualUtils.ShowError("You did not have sufficient permissions on the Great Plains server to perform all necessary operations required to update Great Plains cards.  Please contact your IT department and ask them to grant you 'Create Table' permissions.  Until you do so, you will be unable to update Great Plains with PTO Balances.","Insufficient Permissions");
				//disable updating the cards
				radUpdateNo.Checked = true;
				radUpdateYes.Enabled = false;
				Logger.WriteToLog(ex, "Could not create ptoupdateoptions.");
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit Dispose, not from a finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.groupMappings = new System.Windows.Forms.GroupBox();
			this.cbUserUpdate2 = new System.Windows.Forms.ComboBox();
			this.cbUserUpdate1 = new System.Windows.Forms.ComboBox();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.cbSickUpdate2 = new System.Windows.Forms.ComboBox();
			this.cbVacationUpdate2 = new System.Windows.Forms.ComboBox();
			this.cbSickUpdate = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbVacationUpdate = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radEmailNo = new System.Windows.Forms.RadioButton();
			this.radEmailYes = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.panEmailSettings = new System.Windows.Forms.GroupBox();
			this.txtEmpSite = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.linkExcluded = new System.Windows.Forms.LinkLabel();
			this.txtSender = new System.Windows.Forms.TextBox();
			this.txtSMTP = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.laberr = new System.Windows.Forms.Label();
			this.radUpdateNo = new System.Windows.Forms.RadioButton();
			this.radUpdateYes = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.linkSpecifyOptions = new System.Windows.Forms.LinkLabel();
			this.groupMappings.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panEmailSettings.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(472, 32);
			this.label1.TabIndex = 12;
			this.label1.Text = "Would you like to update the sick time and vacation time on DynamicsGP\'s employee" +
				" cards?";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// groupMappings
			// 
			this.groupMappings.Controls.Add(this.cbUserUpdate2);
			this.groupMappings.Controls.Add(this.cbUserUpdate1);
			this.groupMappings.Controls.Add(this.label13);
			this.groupMappings.Controls.Add(this.label12);
			this.groupMappings.Controls.Add(this.cbSickUpdate2);
			this.groupMappings.Controls.Add(this.cbVacationUpdate2);
			this.groupMappings.Controls.Add(this.cbSickUpdate);
			this.groupMappings.Controls.Add(this.label3);
			this.groupMappings.Controls.Add(this.cbVacationUpdate);
			this.groupMappings.Controls.Add(this.label2);
			this.groupMappings.Controls.Add(this.label11);
			this.groupMappings.Controls.Add(this.label9);
			this.groupMappings.Location = new System.Drawing.Point(32, 56);
			this.groupMappings.Name = "groupMappings";
			this.groupMappings.Size = new System.Drawing.Size(496, 96);
			this.groupMappings.TabIndex = 22;
			this.groupMappings.TabStop = false;
			// 
			// cbUserUpdate2
			// 
			this.cbUserUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUserUpdate2.Location = new System.Drawing.Point(352, 64);
			this.cbUserUpdate2.Name = "cbUserUpdate2";
			this.cbUserUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbUserUpdate2.TabIndex = 11;
			// 
			// cbUserUpdate1
			// 
			this.cbUserUpdate1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbUserUpdate1.Location = new System.Drawing.Point(88, 64);
			this.cbUserUpdate1.Name = "cbUserUpdate1";
			this.cbUserUpdate1.Size = new System.Drawing.Size(121, 21);
			this.cbUserUpdate1.TabIndex = 9;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(209, 68);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(151, 13);
			this.label13.TabIndex = 10;
			this.label13.Text = "If balance is 0 use (optional)";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(8, 64);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(72, 16);
			this.label12.TabIndex = 8;
			this.label12.Text = "User Field 1";
			// 
			// cbSickUpdate2
			// 
			this.cbSickUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSickUpdate2.Location = new System.Drawing.Point(352, 39);
			this.cbSickUpdate2.Name = "cbSickUpdate2";
			this.cbSickUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbSickUpdate2.TabIndex = 7;
			// 
			// cbVacationUpdate2
			// 
			this.cbVacationUpdate2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVacationUpdate2.Location = new System.Drawing.Point(353, 12);
			this.cbVacationUpdate2.Name = "cbVacationUpdate2";
			this.cbVacationUpdate2.Size = new System.Drawing.Size(121, 21);
			this.cbVacationUpdate2.TabIndex = 5;
			// 
			// cbSickUpdate
			// 
			this.cbSickUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSickUpdate.Location = new System.Drawing.Point(88, 38);
			this.cbSickUpdate.Name = "cbSickUpdate";
			this.cbSickUpdate.Size = new System.Drawing.Size(121, 21);
			this.cbSickUpdate.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 38);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Sick Time:";
			// 
			// cbVacationUpdate
			// 
			this.cbVacationUpdate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVacationUpdate.Location = new System.Drawing.Point(88, 14);
			this.cbVacationUpdate.Name = "cbVacationUpdate";
			this.cbVacationUpdate.Size = new System.Drawing.Size(121, 21);
			this.cbVacationUpdate.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 14);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 23);
			this.label2.TabIndex = 0;
			this.label2.Text = "Vacation Time:";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(209, 43);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(151, 13);
			this.label11.TabIndex = 6;
			this.label11.Text = "If balance is 0 use (optional)";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(210, 16);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(150, 23);
			this.label9.TabIndex = 4;
			this.label9.Text = "If balance is 0 use (optional)";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.radEmailNo);
			this.panel1.Controls.Add(this.radEmailYes);
			this.panel1.Location = new System.Drawing.Point(32, 176);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(112, 24);
			this.panel1.TabIndex = 23;
			// 
			// radEmailNo
			// 
			this.radEmailNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radEmailNo.Location = new System.Drawing.Point(48, 0);
			this.radEmailNo.Name = "radEmailNo";
			this.radEmailNo.Size = new System.Drawing.Size(48, 24);
			this.radEmailNo.TabIndex = 2;
			this.radEmailNo.Text = "No";
			// 
			// radEmailYes
			// 
			this.radEmailYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radEmailYes.Location = new System.Drawing.Point(0, 0);
			this.radEmailYes.Name = "radEmailYes";
			this.radEmailYes.Size = new System.Drawing.Size(56, 24);
			this.radEmailYes.TabIndex = 1;
			this.radEmailYes.Text = "Yes";
			this.radEmailYes.CheckedChanged += new System.EventHandler(this.radEmailYes_CheckedChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 160);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(472, 32);
			this.label4.TabIndex = 24;
			this.label4.Text = "Would you like to send out an email to all employees whose PTO amounts have chan" +
				"ged?";
			// 
			// panEmailSettings
			// 
			this.panEmailSettings.Controls.Add(this.txtEmpSite);
			this.panEmailSettings.Controls.Add(this.label10);
			this.panEmailSettings.Controls.Add(this.label8);
			this.panEmailSettings.Controls.Add(this.linkExcluded);
			this.panEmailSettings.Controls.Add(this.txtSender);
			this.panEmailSettings.Controls.Add(this.txtSMTP);
			this.panEmailSettings.Controls.Add(this.label6);
			this.panEmailSettings.Controls.Add(this.label5);
			this.panEmailSettings.Location = new System.Drawing.Point(32, 200);
			this.panEmailSettings.Name = "panEmailSettings";
			this.panEmailSettings.Size = new System.Drawing.Size(496, 112);
			this.panEmailSettings.TabIndex = 25;
			this.panEmailSettings.TabStop = false;
			// 
			// txtEmpSite
			// 
			this.txtEmpSite.Location = new System.Drawing.Point(160, 64);
			this.txtEmpSite.Name = "txtEmpSite";
			this.txtEmpSite.Size = new System.Drawing.Size(176, 20);
			this.txtEmpSite.TabIndex = 8;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 66);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(168, 16);
			this.label10.TabIndex = 7;
			this.label10.Text = "(Optional) Employee Website:";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(64, 88);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(328, 17);
			this.label8.TabIndex = 5;
			this.label8.Text = "to edit which employees should be excluded from emails.";
			// 
			// linkExcluded
			// 
			this.linkExcluded.Location = new System.Drawing.Point(8, 88);
			this.linkExcluded.Name = "linkExcluded";
			this.linkExcluded.Size = new System.Drawing.Size(72, 16);
			this.linkExcluded.TabIndex = 4;
			this.linkExcluded.TabStop = true;
			this.linkExcluded.Text = "Click Here";
			this.linkExcluded.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkExcluded_LinkClicked);
			// 
			// txtSender
			// 
			this.txtSender.Location = new System.Drawing.Point(160, 40);
			this.txtSender.Name = "txtSender";
			this.txtSender.Size = new System.Drawing.Size(176, 20);
			this.txtSender.TabIndex = 3;
			this.txtSender.Text = "payroll@yourcompany.com";
			// 
			// txtSMTP
			// 
			this.txtSMTP.Location = new System.Drawing.Point(160, 16);
			this.txtSMTP.Name = "txtSMTP";
			this.txtSMTP.Size = new System.Drawing.Size(176, 20);
			this.txtSMTP.TabIndex = 2;
			this.txtSMTP.Text = "localhost";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(61, 42);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.TabIndex = 1;
			this.label6.Text = "Sender\'s Address:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(77, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 23);
			this.label5.TabIndex = 0;
			this.label5.Text = "SMTP Server:";
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.Location = new System.Drawing.Point(16, 320);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(528, 16);
			this.label7.TabIndex = 26;
			this.label7.Text = "Press the \'Finish\' button to commit these PTO totals and execute any actions you " +
				"selected.";
			// 
			// laberr
			// 
			this.laberr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.laberr.ForeColor = System.Drawing.Color.Red;
			this.laberr.Location = new System.Drawing.Point(16, 344);
			this.laberr.Name = "laberr";
			this.laberr.Size = new System.Drawing.Size(528, 23);
			this.laberr.TabIndex = 27;
			this.laberr.Text = "label8";
			// 
			// radUpdateNo
			// 
			this.radUpdateNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radUpdateNo.Location = new System.Drawing.Point(48, 0);
			this.radUpdateNo.Name = "radUpdateNo";
			this.radUpdateNo.Size = new System.Drawing.Size(48, 24);
			this.radUpdateNo.TabIndex = 0;
			this.radUpdateNo.Text = "No";
			this.radUpdateNo.CheckedChanged += new System.EventHandler(this.radUpdateYes_CheckedChanged);
			// 
			// radUpdateYes
			// 
			this.radUpdateYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.radUpdateYes.Location = new System.Drawing.Point(0, 0);
			this.radUpdateYes.Name = "radUpdateYes";
			this.radUpdateYes.Size = new System.Drawing.Size(56, 24);
			this.radUpdateYes.TabIndex = 22;
			this.radUpdateYes.Text = "Yes";
			this.radUpdateYes.CheckedChanged += new System.EventHandler(this.radUpdateYes_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.radUpdateNo);
			this.panel2.Controls.Add(this.radUpdateYes);
			this.panel2.Location = new System.Drawing.Point(32, 37);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(208, 24);
			this.panel2.TabIndex = 21;
			// 
			// linkSpecifyOptions
			// 
			this.linkSpecifyOptions.Location = new System.Drawing.Point(248, 40);
			this.linkSpecifyOptions.Name = "linkSpecifyOptions";
			this.linkSpecifyOptions.Size = new System.Drawing.Size(160, 16);
			this.linkSpecifyOptions.TabIndex = 28;
			this.linkSpecifyOptions.TabStop = true;
			this.linkSpecifyOptions.Text = "Specify Advanced Options";
			this.linkSpecifyOptions.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSpecifyOptions_LinkClicked);
			// 
			// ConfirmPTO
			// 
			this.Controls.Add(this.groupMappings);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.linkSpecifyOptions);
			this.Controls.Add(this.laberr);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.panEmailSettings);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label1);
			this.Name = "ConfirmPTO";
			this.Size = new System.Drawing.Size(560, 368);
			this.WizDescription = "Finally, commit your PTO Amounts to make them final by clicking \'Finish\' below.." +
				"";
			this.WizTitle = "Step 4: Commit PTO Amounts";
			this.groupMappings.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panEmailSettings.ResumeLayout(false);
			this.panEmailSettings.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Starts true so that changes made during construction and setup do not toggle the groups;
		/// WizSetupPage clears it at the end.
		/// </summary>
		bool settingup = true;
		/// <summary>
		/// Wired to both update radio buttons, so either change refreshes the mapping group.
		/// </summary>
		private void radUpdateYes_CheckedChanged(object sender, System.EventArgs e)
		{
			if(settingup) return;
			groupMappings.Enabled = radUpdateYes.Checked;
		}

		private void radEmailYes_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enables the mail settings group only when emailing is chosen.
			if(settingup) return;			
			panEmailSettings.Enabled = radEmailYes.Checked;
		}

		private void linkExcluded_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				// The wait cursor stays during the modal dialog and is reset after it closes or
				// fails.
				this.Cursor = Cursors.WaitCursor;
				Excluded ex = new Excluded();
				ex.ShowDialog();
			}
			catch (Exception ex)
			{
				// Dialog errors are only logged, so the page stays usable.
				Logger.WriteToLog(ex, "Error with the excluded employees window");
			}
			this.Cursor = Cursors.Default;

			return;
		}

		private void linkSpecifyOptions_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{

			// A new dialog is built on each click on the shared connection;
			// AccrualOptions.GetReductions and GetCardsToUpdate are then called statically at
			// commit time.
			ac = new AccrualOptions(MainForm.Connection1, false);
			ac.ShowDialog();
		}
	}
}
