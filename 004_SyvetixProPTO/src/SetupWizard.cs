/*
 * Holds the shared state and page routing for the code setup wizard, and the Schedule type that
 * stores, describes and persists one accrual rule. CreateFactory creates every page once and
 * routes between them by the current page id, using CreateState.newcode and the code's RuleTypeId.
 * A new code goes through rule-type selection, and an existing one skips to the second page for
 * its type. Pages read and write the single CreateState, whose Code holds its Schedules. Schedule
 * loads rows from ptoschedules and builds an English sentence and a per-type id. It saves itself
 * through the ptosaveschedule stored procedure on MainForm.Connection1.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Syvetix.WizardControl;
using Syvetix.ProPTO;
using PTOCalcLibrary;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// State object shared by every wizard page; newcode chooses the create path over the edit path
	/// in CreateFactory.GetNext.
	/// </summary>
	public class CreateState : WizardState
	{
		public Code TheCode;
		public bool newcode;

		public CreateState()
		{
		}
	}
	/// <summary>
	/// Each page field is created with the factory and reused, so a page keeps its controls and
	/// values when the user goes back and forth.
	/// </summary>
	public class CreateFactory : Syvetix.WizardControl.WizardFactories.DefaultWizardFactory
	{
		# region Setup Wizard Pages
		private GeneralSetup PageGeneralSetup = new GeneralSetup();
		private NewRuleType PageNewRuleType = new NewRuleType();
		private NewRateCode PageNewRateCode = new NewRateCode();
		private NewConstCode PageNewConstCode = new NewConstCode();
		private NewRateCodePart2 PageNewRateCodepart2 = new NewRateCodePart2();
		private NewYOPCode PageNewYOPCode = new NewYOPCode();
		private NewYOPCodePart2 PageNewYOPCodePart2 = new NewYOPCodePart2();
		private NewAvgCodePart2 PageNewAvgCodePart2 = new NewAvgCodePart2();
		private NewAvgCode PageNewAvgCode = new NewAvgCode();
		private RulesSummary PageRulesSummary = new RulesSummary();
		private AdditionalDetails PageAdditionalDetails = new AdditionalDetails();
		private CodeAssociation PageCodeAssociation = new CodeAssociation();
		private AssociateEmps PageAssociateEmps = new AssociateEmps();
		private InitAccrue PageInitAccrue = new InitAccrue();
		private EmployeeTypes PageEmployeeTypes = new EmployeeTypes();
		#endregion
		public CreateFactory() : base(new CreateState())
		{
		}
		public override WizardPage GetFirst()
		{
			return PageGeneralSetup;
		}
		public override WizardPage GetNext(string id)
		{
			// The state is reached through the explicit IWizardFactory interface; it is the
			// CreateState passed to the base constructor.
			CreateState cs = (CreateState)((Syvetix.WizardControl.WizardFactories.IWizardFactory)this).GetState();
			switch(id)
			{
				case "GeneralSetup":
					// A new code always goes to rule-type selection first, before TheCode's type
					// is looked at.
					if(cs.newcode) 
					{
						return PageNewRuleType;
					}
					// Editing with no code chosen returns null, so there is no next page.
					if(cs.TheCode == null)
					{
						return null;
					}
					// An existing code skips the first rule page of its type; a constant code has
					// no second page and goes straight to the summary.
					if(cs.TheCode.RuleTypeId == "CONST")
					{
						return PageRulesSummary;
					}
					if(cs.TheCode.RuleTypeId == "RATE")
					{
						return PageNewRateCodepart2;
					}
					if(cs.TheCode.RuleTypeId == "YRSXP")
					{
						return PageNewYOPCodePart2;
					}
					if(cs.TheCode.RuleTypeId == "AVGRTE")
					{
						return PageNewAvgCodePart2;
					}
					return PageRulesSummary;
				// Picks the first rule page for the chosen type; an unmatched RuleTypeId leaves
				// the if chain and reaches the break.
				case "NewRuleType":
					if(cs.TheCode.RuleTypeId == "RATE") 
					{
						return PageNewRateCode;
					}
					else
					{	
						if(cs.TheCode.RuleTypeId == "CONST") 
						{
							return PageNewConstCode;
						}
						else
						{
							if(cs.TheCode.RuleTypeId == "YRSXP") 
							{
								return PageNewYOPCode;
							}
							else
							{
								if(cs.TheCode.RuleTypeId == "AVGRTE") 
								{
									return PageNewAvgCode;
								}
							}
						}
					}
					// Leaving the switch here falls through to the final return null, so an
					// unknown rule type has no next page.
					break;
				case "NewRateCode":
					return PageNewRateCodepart2;
				case "NewConstCode":
					return PageRulesSummary;
				case "NewYOPCode":
					return PageNewYOPCodePart2;
				case "NewAvgCode":
					return PageNewAvgCodePart2;
				case "NewRateCodePart2":
					return PageRulesSummary;
				case "NewYOPCodePart2":
					return PageRulesSummary;
				case "NewAvgCodePart2":
					return PageRulesSummary;
				// Every rule path joins here and then follows one fixed chain ending at
				// PageInitAccrue.
				case "RulesSummary":
					return PageCodeAssociation;
				case "CodeAssociation":
					return PageEmployeeTypes;
				case "EmployeeTypes":
					return PageAdditionalDetails;
				case "AdditionalDetails":
					return PageAssociateEmps;
				case "AssociateEmps":
					return PageInitAccrue;
				// Ids with no case, InitAccrue included, have no next page.
				default:
					return null;
			}
			return null;
		}
	}
	/// <summary>
	/// One accrual rule row. RuleAmount1 and RuleAmount2 are the lower and upper bounds of the
	/// rule, measured in RuleRate1 units or in years. RuleAmount3 with RuleSpan1 is an optional
	/// look-back period. EarnAmount1 of EarnSpan1 is earned for every EarnAmount2 of EarnSpan2.
	/// </summary>
	public class Schedule
	{
		public decimal RuleAmount1;
		public decimal RuleAmount2;
		public decimal RuleAmount3;
		public string RuleRate1;
		public string RuleRate2;
		public string RuleSpan1;
		public string RuleSpan2;
		public decimal EarnAmount1;
		public decimal EarnAmount2;
		public string EarnSpan1;
		public string EarnSpan2;
		/// <summary>
		/// Take a timespan like 'week' and sets the combobox and textbox accordingly
		/// </summary>
		/// <param name="cb">ComboBox to set</param>
		/// <param name="tb">TextBox to set</param>
		public void InitSpanAndAmount(ComboBox cb, TextBox tb)
		{
			// With no EarnSpan2 the controls are left unchanged.
			if(this.EarnSpan2 == null)
				return;
			tb.Text = this.EarnAmount2.ToString();
			// Both the span's text and its raw value are lowercased, trimmed and stripped of every
			// 's', so plural and singular forms compare equal; "Weeks" becomes "week".
			string cleaned = Utils.GetTextFromSpan(this.EarnSpan2).ToLower().Trim().Replace("s","");
			string nomod = this.EarnSpan2.ToString().ToLower().Trim().Replace("s","");
			// Only the first nine characters are compared, on both sides.
			if(cleaned.Length > 9)
				cleaned = cleaned.Substring(0,9);
			for(int i = 0;i < cb.Items.Count;i++)
			{
				string test = cb.Items[i].ToString().ToLower().Replace("s","");
				if(test.Length > 9)
					test = test.Substring(0,9);
				// The loop does not stop at a match, so the last matching item is the one left
				// selected.
				if(test == cleaned || test == nomod)
					cb.SelectedIndex = i;
			}
		}
		public Schedule()
		{
		}

		/// <summary>
		/// Reads the current row; earn spans are lowercased here and uppercased again by SaveToDB.
		/// </summary>
		public Schedule(SqlDataReader sdr)
		{
			this.RuleAmount1 = sdr.GetDecimal(sdr.GetOrdinal("ruleamount1"));
			this.RuleAmount2 = sdr.GetDecimal(sdr.GetOrdinal("ruleamount2"));
			this.RuleAmount3 = sdr.GetDecimal(sdr.GetOrdinal("ruleamount3"));
			this.EarnAmount1 = sdr.GetDecimal(sdr.GetOrdinal("earnamount1"));
			this.EarnAmount2 = sdr.GetDecimal(sdr.GetOrdinal("earnamount2"));
			this.RuleRate1 = sdr["rulerate1"].ToString();
			this.RuleRate2 = sdr["rulerate2"].ToString();
			this.RuleSpan1 = sdr["rulespan1"].ToString();
			this.RuleSpan2 = sdr["rulespan2"].ToString();
			this.EarnSpan1 = sdr["earnspan1"].ToString().ToLower();
			this.EarnSpan2 = sdr["earnspan2"].ToString().ToLower();
			// Each amount is trimmed by CleanDecimal to remove long digit tails stored in the
			// table.
			try 
			{
				this.RuleAmount1 = CleanDecimal(this.RuleAmount1);
				this.RuleAmount2 = CleanDecimal(this.RuleAmount2);
				this.RuleAmount3 = CleanDecimal(this.RuleAmount3);
				this.EarnAmount1 = CleanDecimal(this.EarnAmount1);
				this.EarnAmount2 = CleanDecimal(this.EarnAmount2);
			}
			catch{}
		}
		/// <summary>
		/// Cuts the digits from the first "00" found at least three places after the point. For
		/// 1.2500001 the point is at index 1, so the search starts at index 4 and finds "00" there.
		/// The result is "1.25", giving 1.25. The first two decimals are always kept, and values
		/// with no such "00" or that fail to parse come back unchanged.
		/// </summary>
		public  static decimal CleanDecimal(decimal d)
		{
			//cleans up decimals for input 
			try
			{
				string working = d.ToString();
				if(working.IndexOf(".") != -1 && working.IndexOf(".")+3 < working.Length)
				{	//there is a '.' and there are characters after that indexc .99134235
					int spot = working.IndexOf("00", working.IndexOf(".") + 3);
					
					if(spot != -1)
					{
						working = working.Substring(0,spot);
						return decimal.Parse(working);
					}
				}
			}
			catch{}
			return d;
		}
		public override string ToString()
		{
			//All employees  who have been with the company more than 0 but no more than 1 years earn {earnamount1} {earnspan1} for every {earnamount2} 
			string English = "All employees "; 
			// A zero upper bound marks a rule with no range, which is phrased as applying to
			// everyone with the code.
			if (this.RuleAmount2 != 0)
			{
				// A non-blank RuleRate1 means the bounds are amounts worked in that rate's unit;
				// otherwise they are years of service.
				if (this.RuleRate1 != null && this.RuleRate1.Trim() != string.Empty)
					English += "who work more than " + (this.RuleAmount1 == 0 ? this.RuleAmount1.ToString() : this.RuleAmount1.ToString("0.#######")) + " but no more than " + this.RuleAmount2.ToString("0.#######") + " " + EnumHelper.GetEnglishFromSpanString(this.RuleRate1) + " ";
				else
					English += "who have been with the company more than " + (this.RuleAmount1 == 0 ? this.RuleAmount1.ToString() : this.RuleAmount1.ToString("0.#######")) + " but no more than " + this.RuleAmount2.ToString("0.#######") + " years ";
			}
			else 
			{
				English += "with this code ";
			}
			// The look-back clause appears only when RuleSpan1 is set; for example, 12 and
			// "months" give "over the past 12 months".
			if (this.RuleSpan1 != null && this.RuleSpan1 != string.Empty)
			{
				English += "over the past " + this.RuleAmount3.ToString("0.#######") + " " + this.RuleSpan1 + " ";
			}
			// With EarnAmount1 5, EarnSpan1 "hours" and EarnAmount2 1, this ends "earn 5 hours for
			// every 1 ... worked." The "0.#######" format drops trailing zeros and keeps up to
			// seven decimals.
			English += "earn " + (this.EarnAmount1 == 0 ? this.EarnAmount1.ToString() : this.EarnAmount1.ToString("0.#######")) + " " + this.EarnSpan1 + " for every " + this.EarnAmount2.ToString("0.#######") + " " + Utils.GetTextFromSpan(this.EarnSpan2) + " worked.";
			return English;
		}
		/// <summary>
		/// First makes sure the AVGWKS and SCHWKS time spans and the HPY time rate exist. A failure
		/// there is only logged and does not stop the save. It then writes the schedule through
		/// ptosaveschedule on MainForm.Connection1.
		/// </summary>
		public bool SaveToDB(string codeid, string ptoruletype, SqlConnection scon)
		{
			using (SqlCommand c = new SqlCommand())
			{
				c.Connection = MainForm.Connection1;
				// Inserts the lookup row only when its count is zero, so repeated saves add no
				// duplicates.
				c.CommandText = "if (select count(*) from ptotimespans where spanid = 'AVGWKS') = 0 insert into ptotimespans (spanid, spantext) VALUES ('AVGWKS','Average Weeks')";

				try
				{
					c.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error while attempting to add the average weeks time span to the PTO Tables.");
				}

				c.CommandText = "if (select count(*) from ptotimerates where rateid = 'HPY') = 0 insert into ptotimerates (rateid, ratetext) VALUES ('HPY','Hours/Year')";

				try
				{
					c.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error while attempting to add the hours/year time rate to the PTO Tables.");
				}
				c.CommandText = "if (select count(*) from ptotimespans where spanid = 'SCHWKS') = 0 insert into ptotimespans (spanid, spantext) VALUES ('SCHWKS','Scheduled Weeks')";

				try
				{
					c.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					Logger.WriteToLog(ex, "Error while attempting to add the average weeks time span to the PTO Tables.");
				}
			}
			using (SqlCommand cmd =new SqlCommand())
			{
				cmd.Connection = Syvetix.ProPTO.MainForm.Connection1;
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.CommandText="ptosaveschedule";
				cmd.Parameters.AddWithValue("@codeid",codeid);
				// ScheduleId is called before the try, so an unknown rule type throws out of
				// SaveToDB instead of returning false.
				cmd.Parameters.AddWithValue("@scheduleid",this.ScheduleId(ptoruletype));
				cmd.Parameters.AddWithValue("@ruletypeid",ptoruletype);
				cmd.Parameters.AddWithValue("@ruleamount1",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleAmount1));
				cmd.Parameters.AddWithValue("@ruleamount2",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleAmount2));
				cmd.Parameters.AddWithValue("@ruleamount3",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleAmount3));
				cmd.Parameters.AddWithValue("@rulespan1",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleSpan1));
				cmd.Parameters.AddWithValue("@rulerate1",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleRate1));
				cmd.Parameters.AddWithValue("@rulespan2",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleSpan2));
				cmd.Parameters.AddWithValue("@rulerate2",Syvetix.SqlUtils.PrepVarForSqlParameter(this.RuleRate2));
				cmd.Parameters.AddWithValue("@earnamount1",Syvetix.SqlUtils.PrepVarForSqlParameter(this.EarnAmount1));
				cmd.Parameters.AddWithValue("@earnamount2",Syvetix.SqlUtils.PrepVarForSqlParameter(this.EarnAmount2));
				cmd.Parameters.AddWithValue("@earnspan1",Syvetix.SqlUtils.PrepVarForSqlParameter(this.EarnSpan1.ToUpper()));
				cmd.Parameters.AddWithValue("@earnspan2",Syvetix.SqlUtils.PrepVarForSqlParameter(this.EarnSpan2.ToUpper()));
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
					// On a failed save the user sees an error, the exception is logged, and false
					// tells the caller the schedule was not stored.
					Syvetix.GSUtils.VisualUtils.ShowError("An unexpected error occured while attempting to add your rules.", "Could not add Rules");
					Logger.WriteToLog(ex,"Schedule Insert Failed." );
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Builds the schedule key from the bounds. For RATE with RuleAmount1 1000, RuleAmount2
		/// 2000 and RuleRate1 "HPY" it gives "1000.2000 HPY". A zero lower bound is written as "0".
		/// The "." only joins the two amounts, so fractional bounds give keys such as "1.5.2 HPY".
		/// </summary>
		public string ScheduleId(string ruletype)
		{
			string rae1;
			if(this.RuleAmount1 == 0m)
				rae1 = "0";
			else
				rae1 = this.RuleAmount1.ToString("0.#########");
			switch(ruletype)
			{
				case "CONST":
					return "CONST";
				case "RATE":
					return rae1 + "." + this.RuleAmount2.ToString("0.#########")+ " " + this.RuleRate1;
				case "AVGRTE":
					return rae1 + "." + this.RuleAmount2.ToString("0.#########")+ " " + this.RuleRate1 + " OVER " + this.RuleAmount3.ToString("0.#########") + " " + this.RuleSpan1;
				case "YRSXP":
					return rae1 + "." + this.RuleAmount2.ToString("0.#########") + " YRS";
			}
			// Any rule type other than the four cases is logged and thrown.
			Logger.WriteToLog("Invalide rule type given. ("+ruletype+")");
			throw new Exception("Invalide rule type given. ("+ruletype+")");
		}
		/// <summary>
		/// Returns one Schedule per ptoschedules row of the code, or an empty list when there are
		/// none.
		/// </summary>
		public static ArrayList GetSchedules(string codeid)
		{
			ArrayList list = new ArrayList();
			using (SqlCommand cmd = new SqlCommand())
			{
				cmd.Connection = Syvetix.ProPTO.MainForm.Connection1;
				// Sorting by the lower bound lists the ranges in ascending order.
				string sel = "SELECT * FROM ptoschedules WHERE codeid=@codeid ORDER BY ruleamount1";
				cmd.CommandText = sel;
				cmd.Parameters.AddWithValue("@codeid",codeid);
				SqlDataReader sdr= cmd.ExecuteReader();
				Schedule sched = null;
				while (sdr.Read())
				{
					sched = new Schedule(sdr);
					list.Add(sched);
				}
				sdr.Close();
			}
			return list;
		}
	}
}
