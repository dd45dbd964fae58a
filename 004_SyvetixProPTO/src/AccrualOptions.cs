/*
 * Lets the user pick, for each PTO code, when accrued balances are written back to the payroll
 * employee cards, and applies those writes. The form loads each code's saved choice from
 * ptoupdateoptions into a stack of UpdateOptionControl rows, and writes them all back when it
 * closes. GetCardsToUpdate then reads the temporary transaction history with those saved choices
 * and builds an employee-by-PTO-type hash of the card kinds to update. ApplyUpdatesToCards takes
 * that hash, together with GetReductions' summed pay-type 8 and 9 units, and writes balances into
 * UPR00100, the HR table and UPR10202. The static methods run on MainForm's shared connections,
 * not on the form's own connection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Windows.Forms;
using Syvetix.GSUtils;
using Syvetix.CollectionsEx;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for AccrualOptions.
	/// </summary>
	public class AccrualOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panOptions;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Connection supplied by the caller, used both to read codes on load and to save choices
		/// on close; Dispose does not close it.
		/// </summary>
		private SqlConnection scon;
		/// <summary>
		/// Chooses which codes are listed: false lists only codes with PTOAccrual rows in the temp
		/// history, true lists every code in ptocodes.
		/// </summary>
		private bool showAll;
		public AccrualOptions(SqlConnection scon, bool showAll)
		{
			this.scon = scon;
			this.showAll = showAll;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccrualOptions));
            this.label1 = new System.Windows.Forms.Label();
            this.bOK = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.panOptions = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Cursor = System.Windows.Forms.Cursors.Default;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(480, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "  Look through the following codes and select how each of them should update Grea" +
                "t Plains:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bOK
            // 
            this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bOK.Location = new System.Drawing.Point(392, 256);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(75, 23);
            this.bOK.TabIndex = 2;
            this.bOK.Text = "Done";
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Navy;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Location = new System.Drawing.Point(0, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(480, 2);
            this.label3.TabIndex = 4;
            // 
            // panOptions
            // 
            this.panOptions.AutoScroll = true;
            this.panOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.panOptions.Location = new System.Drawing.Point(0, 34);
            this.panOptions.Name = "panOptions";
            this.panOptions.Size = new System.Drawing.Size(480, 208);
            this.panOptions.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Navy;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Location = new System.Drawing.Point(0, 242);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(480, 2);
            this.label2.TabIndex = 6;
            // 
            // AccrualOptions
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(480, 288);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panOptions);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.bOK);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccrualOptions";
            this.Text = "DynamicsGP Update Options";
            this.Load += new System.EventHandler(this.AccrualOptions_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.AccrualOptions_Closing);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds one UpdateOptionControl per code returned by the query, so the panel holds only
		/// these controls, which the Closing handler relies on when it casts them.
		/// </summary>
		private void AccrualOptions_Load(object sender, System.EventArgs e)
		{
			string sqlQueue = "select distinct hist.ptocodeid, uo.updateoption from ptotemptransactionhistory hist left join ptoupdateoptions uo on hist.ptocodeid = uo.ptocodeid where hist.transtype = 'PTOAccrual'";
			if( showAll )
				sqlQueue = "select distinct codes.codeid as ptocodeid, uo.updateoption from ptocodes codes left join ptoupdateoptions uo on codes.codeid = uo.ptocodeid";
			using( GSSqlDataReader r = SqlUtils.GetReader( sqlQueue, scon ) )
			{
				while( r.Read() )
				{
					string id = r.GetString( "ptocodeid" );
					// A code with no saved option, or one whose text does not parse as an
					// UpdateChoices name, is shown as Always; a parse failure is only logged.
					UpdateChoices choice = UpdateChoices.Always;
					string tmpChoice = r.GetString( "updateoption" );
					if( tmpChoice != null && tmpChoice != string.Empty )
					{
						try
						{
							choice = (UpdateChoices)Enum.Parse( typeof( UpdateChoices ), tmpChoice );
						}
						catch( Exception exc )
						{
							Logger.WriteToLog( exc, "Could not parse a saved update option from the db." );
						}
					}
                    // Column 0 is the ptocodeid column in both query forms, so it is the same
                    // value as id.
                    UpdateOptionControl control = new UpdateOptionControl(r.GetString(0), choice);
					panOptions.Controls.Add( control );
					control.Dock = DockStyle.Top;
					// Rows get falling tab indexes, 99 for the first and 98 for the second, so
					// Done at 100 stays after every row as long as there are fewer than 100 codes.
					control.TabIndex = 100-panOptions.Controls.Count;
				}
				bOK.TabIndex = 100;
			}
		}

		/// <summary>
		/// Saves every row's choice whenever the form closes, by Done or by the window's close box;
		/// errors are only logged and never cancel the close.
		/// </summary>
		private void AccrualOptions_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				UpdateOptionControl control;
				string id, choice;
				// The try wraps the whole loop, so the first failing row stops the rows after it,
				// while rows already written stay saved.
				foreach( Control c in panOptions.Controls )
				{
					control = (UpdateOptionControl)c;
					id = control.Code;
					choice = control.Option.ToString();
					// Delete then insert in one batch replaces any earlier row, leaving at most
					// one saved option per code; a null code is stored as an empty string.
					SqlCommand cmd = new SqlCommand( "delete from ptoupdateoptions where ptocodeid = @id; insert into ptoupdateoptions (ptocodeid, updateoption) values (@id, @choice)", scon );
					cmd.Parameters.AddWithValue( "@id", id ?? string.Empty );
					cmd.Parameters.AddWithValue( "@choice", choice );
					cmd.ExecuteNonQuery();
				}
			}
			catch( Exception exc )
			{
				Logger.WriteToLog( exc, "Could not serialize update options." );
			}
		}

		private void bOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Returns, per trimmed employee ID, the total UNTSTOPY from UPR10203 for pay type 8 under
		/// key VAC and pay type 9 under key SICK, which ApplyUpdatesToCards can add back onto
		/// balances.
		/// </summary>
		public static HashDouble GetReductions()
		{
			HashDouble hash = new HashDouble();
			string sql = "SELECT EMPLOYID, PAYTYPE, SUM(UNTSTOPY) AS UNTSTOPY FROM UPR10203 WHERE PAYTYPE IN (8,9) GROUP BY EMPLOYID, PAYTYPE";
			try
			{
				// Before summing, the whole UPR10203 table is dumped to a log file in the client
				// path; if this fails, the catch skips the summing as well.
				using( StreamWriter writer = new StreamWriter( GeneralProperties.PTOClientPath + @"\UPR10203.log" ) )
					SqlUtils.ExecuteToText( "SELECT * from UPR10203", MainForm.Connection1, writer, true, 0 );
				using( GSSqlDataReader r = SqlUtils.GetReader( sql, MainForm.Connection1 ) )
				{
					while( r.Read() )
						hash.Add( r.GetString( "EMPLOYID" ).Trim(), r.GetString( "PAYTYPE" )=="8" ? "VAC" : "SICK", r.GetDecimal( "UNTSTOPY" ) );
				}
			}
			catch( Exception exc )
			{
				// On any failure the hash is returned as filled so far, which may be empty, so
				// callers get no reductions instead of an exception.
				Logger.WriteToLog( "Error getting reductions to add back on to PTO amounts-- no reductions will be used.", exc );
			}
			return hash;
		}

		/// <summary>
		/// Same as the full overload with reduceCards set to true.
		/// </summary>
		public static bool ApplyUpdatesToCards( HashDouble cardsToUpdate, HashDouble reductions, string sickPTOType, string vacPTOType, string sickAltPTOType, string vacAltPTOType, string userPTOType, string userAltPTOType )
		{
			return ApplyUpdatesToCards( cardsToUpdate, reductions, sickPTOType, vacPTOType, sickAltPTOType, vacAltPTOType, userPTOType, userAltPTOType, true );
		}

		/// <summary>
		/// Writes each employee and PTO type in cardsToUpdate, whose value is the card kind SICK,
		/// VAC or another kind, to the payroll tables; returns false if any pair failed, true
		/// otherwise.
		/// </summary>
		public static bool ApplyUpdatesToCards( HashDouble cardsToUpdate, HashDouble reductions, string sickPTOType, string vacPTOType, string sickAltPTOType, string vacAltPTOType, string userPTOType, string userAltPTOType, bool reduceCards )
		{
			bool errors = false;
			if( sickAltPTOType == null )
				sickAltPTOType = string.Empty;
			if( vacAltPTOType == null )
				vacAltPTOType = string.Empty;
			if( userAltPTOType == null )
				userAltPTOType = string.Empty;
			// A null reductions hash is replaced by an empty one, so Contains below needs no null
			// check.
			if( reductions == null )
				reductions = new HashDouble();
			SqlCommand cmd;
			string empid, ptotype, dyngptype, sql;
			decimal dyngpvalue, reductionValue;
			foreach( string empid2 in cardsToUpdate.Keys )
			{
				empid = empid2;
				foreach( string ptotype2 in cardsToUpdate.GetInnerHash( empid ).Keys )
				{
					try
					{
						ptotype = ptotype2;
						// The stored value is the card kind set by GetCardsToUpdate: SICK, VAC or
						// USER.
						dyngptype = (string)(object)cardsToUpdate[empid,ptotype];
						Logger.WriteToLog( "Preparing to update card for "+empid+" for PTO Type: "+ptotype+" for DynGP Type: "+dyngptype );
						if( dyngptype == null )
						{
							Logger.WriteToLog( "I was asked to update something with a null DynGP Type.  I'm not doing it." );
							// A pair with a null card kind is skipped without marking an error.
							continue;
						}
						// The PTO type ID is used as a column name of PTOEMPAV, so each type must
						// have a matching column there.
						cmd = new SqlCommand( "select "+ptotype.ToUpper()+" from PTOEMPAV where EMPLOYID = @empid", MainForm.Connection1 );
						cmd.Parameters.AddWithValue( "@empid", empid );
						// A missing row or a NULL column fails here and this employee and type is
						// skipped, so the card keeps its value.
						dyngpvalue = decimal.Parse( cmd.ExecuteScalar().ToString() );
						Logger.WriteToLog( "\tCurrent amount of PTO was "+dyngpvalue );
						reductionValue = new decimal( 0 );
						// Reductions are keyed by the card kind, so only SICK and VAC can match
						// the keys GetReductions builds.
						if( reductions.Contains( empid, dyngptype ) )
						{
							reductionValue = (decimal)(object)reductions[empid,dyngptype];
							Logger.WriteToLog( "\tEmployee "+empid+" had a reduction of "+reductionValue+" for DynGP Type "+dyngptype );
						}
						// Cards hold hundredths, e.g. a balance of 12.5 plus a reduction of 4
						// gives (12.5 + 4) * 100 = 1650.
						decimal newDynGPValue = (dyngpvalue + reductionValue) * 100;
						Logger.WriteToLog( "\tAmount to use calculated was "+newDynGPValue );
						// Maps the card kind to the UPR00100 column; any kind other than SICK or
						// VAC goes to USERDEF1.
						if( dyngptype == "SICK" )
							dyngptype = "SIKTIMAV";
						else if( dyngptype == "VAC" )
							dyngptype = "VACAVLBL";
						else
							dyngptype = "USERDEF1";
						Logger.WriteToLog( "\tDynGP Type to update was changed to "+dyngptype );
						sql="";
						// With reduceCards false the value includes the reduction; with it true
						// the card gets the balance alone, times 100, e.g. 12.5 gives 1250.
						if( !reduceCards )
						{
							sql = "UPDATE UPR00100 SET " + dyngptype.ToUpper() + "=" + ((string)(newDynGPValue).ToString()) + " where EMPLOYID = @empid";
							// USERDEF1 is written as quoted text in whole units with four
							// decimals, e.g. 1650 / 100 gives '16.5000'.
							if( dyngptype == "USERDEF1" )
								sql = "UPDATE UPR00100 SET " + dyngptype.ToUpper() + "='" + ((string)(newDynGPValue/100).ToString("F4")) + "' where EMPLOYID = @empid";
						}
						else
						{
							sql = "UPDATE UPR00100 SET " + dyngptype.ToUpper() + "=" + ((string)(dyngpvalue*100).ToString()) + " where EMPLOYID = @empid";
							if (dyngptype == "USERDEF1")
                                sql = "UPDATE UPR00100 SET " + dyngptype.ToUpper() + "='" + ((string)(dyngpvalue).ToString("F4")) + "' where EMPLOYID = @empid";
						}
						Logger.WriteToLog( "\tAbout to update employee using sql:\r\n\t"+sql );
						cmd = new SqlCommand( sql, MainForm.Connection1 );
						cmd.Parameters.AddWithValue( "@empid", empid );
						cmd.ExecuteNonQuery();
						// With the HR module only vacation is mirrored into TATM1030 for the VAC
						// time code, always as balance times 100 without the reduction; an HR
						// failure is logged and does not mark an error.
						if( MainForm.Module == IntegrationModule.HR && dyngptype == "VACAVLBL" )
						{
							Logger.WriteToLog( "Client is running HR module; will be updating HR cards as well." );
							sql = "UPDATE TATM1030 SET HOURSAVAILABLE_I = "+((string)(dyngpvalue*100).ToString())+" where EMPID_I = @empid and TIMECODE_I in ('VAC')";
							try
							{
								cmd.CommandText = sql;
								cmd.ExecuteNonQuery();
							}
							catch( Exception exc )
							{
								Logger.WriteToLog( exc, "Error while updating HR for employee "+empid );
							}
						}
						// The check temp table UPR10202 gets the value with the reduction, in
						// either mode, and only when that table exists; USERDEF1 is never written
						// there.
						if( dyngptype.ToUpper() != "USERDEF1" )
						{
							//update temp check history
							sql = "if exists(select * from sysobjects where name like 'UPR10202') UPDATE UPR10202 SET " + dyngptype.ToUpper() + "=" + ((string)(newDynGPValue).ToString()) + " where EMPLOYID = @empid";
							Logger.WriteToLog( "\tAbout to update check temp table using sql:\r\n\t"+sql );
							cmd.CommandText = sql;
							cmd.ExecuteNonQuery();
						}
					}
					catch( Exception exc )
					{
						errors = true;
						Logger.WriteToLog( "Error updating employee "+empid, exc );
					}
				}
			}
			return !errors;
		}

		/// <summary>
		/// Reads each history row with its saved update option and dates, decides whether the
		/// option is due, and returns a hash from employee and PTO type to SICK, VAC or USER for
		/// ApplyUpdatesToCards.
		/// </summary>
		public static HashDouble GetCardsToUpdate( string sickPTOType, string sickAltPTOType, string vacPTOType, string vacAltPTOType, string userPTOType, string userAltPTOType )
		{
			HashDouble hash = new HashDouble();
			try
			{
				// Each row also carries the employee's earliest ptocapture start and latest
				// ptocapture end, which the calendar and anniversary rules use.
				string _sql = "select distinct hist.ptocodeid, hist.empid, hist.ptotypeid, uo.updateoption, emp.STRTDATE, emp.BENADJDATE, "+
											"(select min(transstartdate) from ptocapture where employeeid = hist.empid) as transstartdate, "+
											"(select max(transenddate) from ptocapture where employeeid = hist.empid) as transenddate "+
								  "from ptotemptransactionhistory hist "+
								  "left join ptoupdateoptions uo on uo.ptocodeid = hist.ptocodeid "+
								  "inner join UPR00100 emp on emp.EMPLOYID = hist.empid "+
								  "where hist.transtype in ('PTOAccrual','CarryOverAdj','MaxAdjustment','PTOReduction','PTOEdit')";
				using( GSSqlDataReader r = SqlUtils.GetReader( _sql, MainForm.Connection1 ) )
				{
					while( r.Read() )
					{
						string ptotype = r.GetString( "ptotypeid" );
						string ptocode = r.GetString( "ptocodeid" );
						string empid = r.GetString( "empid" );
						string updOptStr = r.GetString( "updateoption" );
						// Rows without a code take the code and option of another history row for
						// the same employee and type that has one; if none exists the code stays
						// empty and the option stays as read.
						if( ptocode == String.Empty || ptocode == null )
						{
							//find ptocodeid for ptotypeid; this happens for employees that had reductions to their PTO balances, but no codeids.
							if( ptotype != null )
							{
								string _tmpSql = "select hist.ptocodeid, uo.updateoption from ptotemptransactionhistory hist left join ptoupdateoptions uo on uo.ptocodeid = hist.ptocodeid where hist.empid = @empid and hist.ptotypeid = @ptotype and len(hist.ptocodeid) > 0";
								// Uses Connection2 because Connection1 is still busy with the
								// outer reader.
								SqlCommand tmpCmd = new SqlCommand( _tmpSql, MainForm.Connection2 );
								tmpCmd.Parameters.AddWithValue( "@empid", empid );
								tmpCmd.Parameters.AddWithValue( "@ptotype", ptotype );
								using( GSSqlDataReader tmpReader = (GSSqlDataReader)tmpCmd.ExecuteReader() )
								{
									if( tmpReader.Read() )
									{
										ptocode = tmpReader.GetString( "ptocodeid" );
										updOptStr = tmpReader.GetString( "updateoption" );
										Logger.WriteToLog( "I had a reducing code for "+empid+" for type "+ptotype+" that i mapped to "+ptocode );
									}
								}
							}
						}
						UpdateChoices updOpt = UpdateChoices.Always;
						try
						{
							if( updOptStr != null && updOptStr != string.Empty )
								updOpt = (UpdateChoices)Enum.Parse( typeof( UpdateChoices ), updOptStr );
						}
						catch( Exception exc )
						{
							Logger.WriteToLog( exc, "I could not figure out the updatechoice stared in the db; it was "+updOptStr );
							// Unlike the form's load, an option that fails to parse drops the row
							// instead of treating it as Always.
							continue;
						}
						DateTime transStartDate = r.GetDate( "transstartdate" );
						DateTime transEndDate = r.GetDate( "transenddate" );
						DateTime anniversary = r.GetDate( "STRTDATE" );
						DateTime adjanniv = r.GetDate( "BENADJDATE" );
						string dyngptype = null;
						// The sick, user and vacation checks run in that order, and each may
						// switch ptotype to its alt type, which the later checks then compare
						// against.
						if( ptotype == sickPTOType || ptotype == sickAltPTOType )
						{
							// Alt types are resolved only when an alt type is set: both PTOTEMP
							// columns are read for the employee, and a failed read leaves ptotype
							// unchanged while still marking the row SICK.
							if( sickAltPTOType != null && sickAltPTOType != "" )
							{
								try
								{
									string sql = "SELECT {0} FROM PTOTEMP WHERE EMPLOYID=@empid";
									SqlCommand cmd = new SqlCommand( string.Format( sql, sickPTOType ), MainForm.Connection2 );
									cmd.Parameters.AddWithValue( "@empid", empid );
									decimal primaryAmt = (decimal)cmd.ExecuteScalar();
									cmd.CommandText = string.Format( sql, sickAltPTOType );
									decimal altAmt = (decimal)cmd.ExecuteScalar();
									Logger.WriteToLog( string.Format( "Emp {0} has mapped a primary SICK type of {1} with a value of {2} and an alt type of {3} with a value of {4}.  Actually looking at type {5}",empid,sickPTOType,primaryAmt,sickAltPTOType,altAmt,ptotype) );
									// When the company ID is 599 the larger amount wins, e.g.
									// primary 3 and alt 5 picks the alt type.
									if( MainForm.settings.CompanyID == 599 )
									{
										if( altAmt > primaryAmt )
											ptotype = sickAltPTOType;
										Logger.WriteToLog( "This is company 599, so we are going to use the max, which we determined to be "+ptotype );
									}
									else
									{
										// Otherwise the alt type is used only when primary is 0
										// and alt is not, e.g. 0 and 2 picks alt, while 1 and 2
										// keeps primary.
										if( primaryAmt == new decimal(0) && altAmt != new decimal(0) )
										{
											ptotype = sickAltPTOType;
											Logger.WriteToLog( "Determined the primary amount was 0, so we are using the alt type." );
										}
									}
								}
								catch( Exception exc )
								{
									Logger.WriteToLog( "An error occured while determing the ptotype.  I'm not going to change it from it's current typeid of "+ptotype, exc );
								}
							}
							dyngptype = "SICK";
						}
						if( ptotype == userPTOType || ptotype == userAltPTOType )
						{
							if( userAltPTOType != null && userAltPTOType != "" )
							{
								try
								{
									string sql = "SELECT {0} FROM PTOTEMP WHERE EMPLOYID=@empid";
									SqlCommand cmd = new SqlCommand( string.Format( sql, userPTOType ), MainForm.Connection2 );
									cmd.Parameters.AddWithValue( "@empid", empid );
									decimal primaryAmt = (decimal)cmd.ExecuteScalar();
									cmd.CommandText = string.Format( sql, userAltPTOType );
									decimal altAmt = (decimal)cmd.ExecuteScalar();
									Logger.WriteToLog( string.Format( "Emp {0} has mapped a primary USER type of {1} with a value of {2} and an alt type of {3} with a value of {4}.  Actually looking at type {5}",empid,userPTOType,primaryAmt,userAltPTOType,altAmt,ptotype) );
									// Same rule as the non-599 sick case: switch to the alt type
									// only when primary is 0 and alt is not.
									if( primaryAmt == new decimal(0) && altAmt != new decimal(0) )
									{
										ptotype = userAltPTOType;
										Logger.WriteToLog( "Determined the primary amount was 0, so we are using the alt type." );
									}
								}
								catch( Exception exc )
								{
									Logger.WriteToLog( "An error occured while determing the ptotype.  I'm not going to change it from it's current typeid of "+ptotype, exc );
								}
							}
							dyngptype = "USER";
						}
						if( ptotype == vacPTOType || ptotype == vacAltPTOType )
						{
							if( vacAltPTOType != null && vacAltPTOType != "" )
							{
								try
								{
									string sql = "SELECT {0} FROM PTOTEMP WHERE EMPLOYID=@empid";
									SqlCommand cmd = new SqlCommand( string.Format( sql, vacPTOType ), MainForm.Connection2 );
									cmd.Parameters.AddWithValue( "@empid", empid );
									decimal primaryAmt = (decimal)cmd.ExecuteScalar();
									cmd.CommandText = string.Format( sql, vacAltPTOType );
									decimal altAmt = (decimal)cmd.ExecuteScalar();
									Logger.WriteToLog( string.Format( "Emp {0} has mapped a primary VAC type of {1} with a value of {2} and an alt type of {3} with a value of {4}.  Actually looking at type {5}",empid,vacPTOType,primaryAmt,vacAltPTOType,altAmt,ptotype) );
									// For company 599 the alt type is considered only when its
									// amount is above primary.
									if( MainForm.settings.CompanyID == 599 )
									{
										if( altAmt > primaryAmt )
										{
											// When both amounts are at most zero, e.g. primary -2
											// and alt -1, the type whose latest SchedAccrual
											// transaction is newer is chosen, and ties keep
											// primary.
											if( altAmt <= new decimal(0) && primaryAmt <= new decimal(0) )
											{
												Logger.WriteToLog( "This is company 599 and empid "+empid+" and both types were <= 0, so we're going to try to use the type that accrued most recently." );
												DateTime lastAccruedPrimary = DateTime.MinValue;
												DateTime lastAccruedAlt = DateTime.MinValue;
												cmd = new SqlCommand();
												cmd.Connection = MainForm.Connection2;
												cmd.CommandText = "select max(transdate) from ptotransactionhistory where empid = @empid and transtype = 'SchedAccrual' and ptotypeid = @vacType";
												cmd.Parameters.AddWithValue( "@empid", empid );
		
												cmd.Parameters.AddWithValue( "@vacType", vacPTOType );
												MathUtils.TryDate( cmd.ExecuteScalar().ToString(), out lastAccruedPrimary );
												// Reuses the same command with only the type
												// parameter changed, so both dates are read in the
												// same way.
												cmd.Parameters["@vacType"].Value = vacAltPTOType;
												MathUtils.TryDate( cmd.ExecuteScalar().ToString(), out lastAccruedAlt );
												if( lastAccruedAlt > lastAccruedPrimary )
													ptotype = vacAltPTOType;
											}
											else
											{
												ptotype = vacAltPTOType;
											}
											Logger.WriteToLog( "This is company 599, so we are going to use "+ptotype+"  for empid "+empid );
										}
									}
									else
									{
										if( primaryAmt == new decimal(0) && altAmt != new decimal(0) )
										{
											ptotype = vacAltPTOType;
											Logger.WriteToLog("Determined the primary amount was 0, so we are using the alt type.");
										}
									}
								}
								catch( Exception exc )
								{
									Logger.WriteToLog( "An error occured while determing the ptotype.  I'm not going to change it from it's current typeid of "+ptotype, exc );
								}
							}
							dyngptype = "VAC"; 
						}
						// The outcome is keyed by the possibly switched ptotype; a repeated
						// employee and type pair overwrites the same entry.
						if( dyngptype == null )
							Logger.WriteToLog( "I will not be updating "+ptotype+" for "+empid+" because it's not a type that the user wanted to update." );
						else if( updOpt == UpdateChoices.Never )
							Logger.WriteToLog( "I will not be updating "+ptotype+" for "+empid+" because it was a never-update code." );
						else if( updOpt == UpdateChoices.Always )
						{
							Logger.WriteToLog( "I will be updating "+ptotype+" for "+empid+" because it was an always-update type." );
							hash[empid,ptotype] = dyngptype;
						}
						else if( updOpt == UpdateChoices.CalendarYear )
						{
							// Due when the capture range spans a year change, e.g. 2023-12-16 to
							// 2024-01-15.
							if( transStartDate.Year < transEndDate.Year )
							{
								Logger.WriteToLog( "I will be updating "+ptotype+" for "+empid+" because it was a calendar-update and my transdates crossed a year ("+transStartDate.ToShortDateString()+" to "+transEndDate.ToShortDateString()+")" );
								hash[empid,ptotype] = dyngptype;
							}
							else
								Logger.WriteToLog( "I will not be updating "+ptotype+" for "+empid+" because it was a calendar-update and my transdates did not cross a year." );
						}
						else if(updOpt == UpdateChoices.AdjustedAnniversary || updOpt == UpdateChoices.Anniversary)
						{
							// BENADJDATE replaces STRTDATE only for AdjustedAnniversary and only
							// when it is later than 1 January 1920.
							if( adjanniv > new DateTime( 1920, 1, 1 ) && updOpt == UpdateChoices.AdjustedAnniversary )
								anniversary = adjanniv;
							// Moves the anniversary into the start date's year, e.g. a STRTDATE of
							// 2015-03-15 with a start of 2023-03-01 becomes 2023-03-15, which is
							// due for a range ending 2023-03-31; only the start year's anniversary
							// is checked.
							anniversary = anniversary.AddYears( transStartDate.Year - anniversary.Year );
							if( anniversary.Date >= transStartDate.Date && anniversary < transEndDate.Date )
							{
								Logger.WriteToLog( "I will be updating "+ptotype+" for "+empid+" because it was an anniversary update and my transdates crossed a their anniversary ("+transStartDate.ToShortDateString()+" to "+transEndDate.ToShortDateString()+" crossed "+anniversary.Date.ToShortDateString() );
								hash[empid,ptotype] = dyngptype;
							}
							else
								Logger.WriteToLog( "I will not be updating "+ptotype+" for "+empid+" because it was an anniversary update and my transdates did not cross their anniversary ("+transStartDate.ToShortDateString()+" to "+transEndDate.ToShortDateString()+" did not cross "+anniversary.Date.ToShortDateString() );
						}
						else
							Logger.WriteToLog( "I did not recognize the updateoption that was parsed.  it was "+updOpt.ToString() );
					}
				}
			}
			catch( Exception exc )
			{
				// Any failure here returns the hash as filled so far, so only some cards may be
				// updated.
				Logger.WriteToLog( exc, "Error getting all the employee/types that need to be updated-- GReat Plains may not have been updated properly." );
			}
			return hash;
		}
	}

	/// <summary>
	/// Pairs a code with its update choice; the constructor sets only the code, so choice keeps the
	/// enum's default value until assigned.
	/// </summary>
	[Serializable]
	public class SerUpdateOption
	{
		public string code;
		public UpdateChoices choice;
		public SerUpdateOption( string code )
		{
			this.code = code;
		}
	}
}
