using System;
using System.Collections;
using System.Data.SqlClient;
using Syvetix.CollectionsEx;
using Syvetix.GSUtils;

namespace Syvetix.ProPTO.Calculator
{
	/// <summary>
	/// JALVELOR Customization
	/// </summary>
	public class JALVELORCustomization : ICustomPTO
	{
		private const int DaysPerPayperiod = 14;
		private const string EmployeeTypePartTime = "3";
		private const string EmployeeTypeFullTime = "1";
		private const string EmployeeType3QtrTime = "6";
		private const int HoursPartTime = 4;
		private const int HoursFullTime = 8;
		private const int Hours3QtrTime = 6;
		private const int MaxDaysPFMLA = 40;
		private const int MaxDaysIC = 130;
		private const int MaxDaysICSL = 260;

		private const string SLEmployeeClass = "016";

		private const string PFMLAtype = "FML";
		private const string ICtype = "C1";

		ArrayList VACcodes;
		bool gotVacCodes;

		string currentEmpId;
		bool gotCustomData;
		Hashtable htPFMLA_EntryDate;
		Hashtable htPFMLA_ExitDate;
		ArrayList PFMLAcodes;
		HashDouble htBalances;
		Hashtable htCurrentClass;
		Hashtable htCurrentType;
		Hashtable htOldClass;
		Hashtable htOldType;

		public JALVELORCustomization()
		{
			gotCustomData = false;
			gotVacCodes = false;
		}

		public override string Name
		{			
			get {return "JALVELOR Customization";}
		}

		public override bool RegisterSupport(string dbname, int companyid)
		{
			return companyid==16858;
		}

		#region Hire Date Experience

		public override DateTime  ChangeStartDateForExperience(string empid, DateTime oldstartdate, HireInfo hi, string codeid, PTODates startdate, SqlConnection scon)
		{
			if(hi.adjHireDate<=SqlUtils.DateMinValue)
				return hi.hireDate;

			return hi.adjHireDate;
		}

		#endregion

		#region Actual Hours Issued Amounts

		public override decimal AlterActualHoursIssued(decimal aboutToAccrue, string ptocode, string empid, DateTime collectionStart, DateTime checkEndDate, decimal earnAmount1, SqlConnection scon)
		{
			SetEmployeeCustomData(empid, scon);

			//Intermittent FMLA Tracking
			if(PFMLAcodes.Contains(ptocode))
			{
				//Determine the date upon which the employee is no longer eligible
				DateTime stopDate = DateTime.MinValue;
				// Eligibility window: with an entry date before this check's end, a missing or
				// later exit date leaves the window open (MaxValue); otherwise it closes on
				// January 1 two years after the exit year, e.g. exit in 2021 stops on 2023-01-01.
				// With no entry date before the check end, stopDate stays MinValue.
				if(PFMLA_EntryDate<checkEndDate)
				{
					if(PFMLA_ExitDate==SqlUtils.DateMinValue || PFMLA_ExitDate>checkEndDate)
						stopDate = DateTime.MaxValue;
					else
						stopDate = new DateTime(PFMLA_ExitDate.Year+2,1,1);
				}
				else
					stopDate = DateTime.MinValue;

				//Check for non-eligible situations
				if(PFMLA_EntryDate<DateTime.MaxValue && PFMLA_EntryDate<collectionStart)
				{
					//Check for an ending date where before eligibility date or after stop date
					if(PFMLA_EntryDate<PFMLA_ExitDate)
					{
						// Entry before exit: the hours go to IC only while this check ends before
						// stopDate. With no exit date the getter returns MinValue, so the else
						// branch sends every accrual to IC.
						if(checkEndDate<stopDate)
						{
							//Send all to IC
							CreateAccrualTransaction(empid, ICtype, aboutToAccrue, scon);
							return 0;
						}
					}
					else
					{
						//Send all to IC
						CreateAccrualTransaction(empid, ICtype, aboutToAccrue, scon);
						return 0;
					}
				}

				//Pull current balances
				decimal curPFMLABalance = GetEmployeeBalance(PFMLAtype);
				decimal curICBalance = GetEmployeeBalance(ICtype);

				//Check for FMLA reset due to classification change
				//Assumption, only hours change, but maintain current balances
				if(StatusChanged && stopDate<checkEndDate)
				{
					//Determine current classification hours
					int classHours = -1;
					try
					{
						classHours = GetCurrentClassificationHours(this.EmployeeType);
					}
					catch(ArgumentException ae)
					{
						Logger.WriteToLog("Unable to determine Classification Hours for Employee:" + empid + " during a PFMLA re-scale operation.  Skipping.", ae);
					}
					catch(Exception e)
					{
						Logger.WriteToLog("Unknown error determining Classification Hours for Employee:" + empid + " during a PFMLA re-scale operation. Skipping.", e);
					}
					int priorClassHours = -1;
					try
					{
						priorClassHours = GetCurrentClassificationHours(this.PriorEmployeeType);
					}
					catch(ArgumentException ae)
					{
						Logger.WriteToLog("Unable to determine Prior Classification Hours for Employee:" + empid + " during a PFMLA re-scale operation.  Skipping.", ae);
					}
					catch(Exception e)
					{
						Logger.WriteToLog("Unknown error determining Prior Classification Hours for Employee:" + empid + " during a PFMLA re-scale operation. Skipping.", e);
					}

					// Both current and prior hours must resolve. An unknown employment type leaves
					// -1 and skips the rescale without stopping the accrual.
					if(classHours!=-1 && priorClassHours!=-1)
					{
						// IC cap in hours is days times daily hours, e.g. 130 * 8 = 1040 for full
						// time, or 260 * 8 = 2080 for the SL class.
						decimal maxICDays = MaxDaysIC*classHours;
						if(this.EmployeeClass==SLEmployeeClass)
							maxICDays = MaxDaysICSL*classHours;

						//Check IC overflow
						if(curICBalance>maxICDays)
						{
							decimal ICOverflow = curICBalance - maxICDays;
							decimal PFMLAFree = MaxDaysPFMLA*classHours - curPFMLABalance;
							if(PFMLAFree>0)
							{
								//Move to PFMLA
								decimal move = Math.Min(PFMLAFree, ICOverflow);
								CreateAccrualTransaction(empid, PFMLAtype, move, scon);
								curPFMLABalance += move;
								CreateAccrualTransaction(empid, ICtype, new decimal(-1)*move, scon);
								curICBalance -= move;
							}
						}

						//Check PFMLA overflow
						decimal maxPFMLADays = MaxDaysPFMLA*classHours;
						if(curPFMLABalance>maxPFMLADays)
						{
							decimal PFMLAOverflow = curPFMLABalance - maxPFMLADays;
							CreateAccrualTransaction(empid, ICtype, PFMLAOverflow, scon);
							curICBalance += PFMLAOverflow;
							CreateAccrualTransaction(empid, PFMLAtype, new decimal(-1)*PFMLAOverflow, scon);
							curPFMLABalance -= PFMLAOverflow;
						}
					}
				}

				//Check for balance shift to PFMLA from IC - THIS IS INDEPENDENT ON BALANCES
				//Assumption  - Only employee status is the determining factor
				if(stopDate>checkEndDate.AddDays(-14) && stopDate<=checkEndDate)
				{
					int classHours = -1;
					try
					{
						classHours = GetCurrentClassificationHours(this.EmployeeType);
					}
					catch(ArgumentException ae)
					{
						Logger.WriteToLog("Unable to determine Classification Hours for Employee:" + empid + " during a PFMLA shift operation.  Skipping.", ae);
					}
					catch(Exception e)
					{
						Logger.WriteToLog("Unknown error determining Classification Hours for Employee:" + empid + " during a PFMLA shift operation. Skipping.", e);
					}


					if(classHours!=-1)
					{
						//Determine the amount to move (if any)
						decimal move = new decimal(0);

						//If total IC is at or above the classification maximum, move a fixed amount
						if(MaxDaysIC*classHours<=curICBalance)
							move = new decimal(15);
						else
						{
							//Calculate accrual amount (20 days less * classHours), never go below 0 balance
							//This equates to 10 days pay assuming eligibility hours assumption
							decimal maxPFMLAAccrual = 20*classHours;
							if(maxPFMLAAccrual<curICBalance)
								move = Math.Min(curICBalance-maxPFMLAAccrual, 10*classHours);
						}

						//Perform the Shift
						if(move>0)
						{
							CreateAccrualTransaction(empid, ICtype, new decimal(-1)*move, scon);
							curICBalance -= move;

							CreateAccrualTransaction(empid, PFMLAtype, move, scon);
							curPFMLABalance += move;
						}

					}
				}

				//Check the PFMLA balance and clear any overflow to IC
				//Also Clear any overflow from accrual to IC
				int classHrs = -1;
				try
				{
					classHrs = GetCurrentClassificationHours(this.EmployeeType);
				}
				catch(ArgumentException ae)
				{
					Logger.WriteToLog("Unable to determine Classification Hours for Employee:" + empid + " during a PFMLA overflow operation.  Skipping.", ae);
				}
				catch(Exception e)
				{
					Logger.WriteToLog("Unknown error determining Classification Hours for Employee:" + empid + " during a PFMLA overflow operation. Skipping.", e);
				}
				if(classHrs!=-1)
				{
					//Determine the PFMLA overflow including this accrual
					decimal overflow = curPFMLABalance + aboutToAccrue - (Decimal)classHrs*MaxDaysPFMLA;
					if(overflow>0)
					{
						CreateAccrualTransaction(empid, ICtype, overflow, scon);
						if(overflow<aboutToAccrue)
							return aboutToAccrue - overflow;
						// Overflow can exceed the accrual when the balance was already over the
						// cap. Here the accrual is dropped and the extra is removed from PFMLA
						// by an edit.
						if(overflow>aboutToAccrue)
						{
							CreateAccrualTransaction(empid, PFMLAtype, new decimal(-1)*(overflow-aboutToAccrue), scon);
							return 0;
						}
						return 0;
					}
				}
				
				//Otherwise return hours to be accrued
				return aboutToAccrue;
			}

			return base.AlterActualHoursIssued (aboutToAccrue, ptocode, empid, collectionStart, checkEndDate, earnAmount1, scon);
		}

		#endregion

		#region Alter Max Rule

		public override void AlterMaxRule(ProPTOCalculator.TypeMaxCarryInfo ti, string empid, string empClass, HireInfo hi, MaxRule mr, SqlConnection scon)
		{
			SetEmployeeCustomData(empid, scon);

			if(ti.typeid==ICtype) 
			{				
				// The IC max rule is stored in days and scaled to hours here. An unknown
				// employment type throws from this call and is not caught.
				mr.maxAllowed = mr.maxAllowed * GetCurrentClassificationHours(this.EmployeeType);
			}
		
			base.AlterMaxRule (ti, empid, empClass, hi, mr, scon);
		}

		#endregion

		#region Alter Initial Accrual Waits

		/// <summary>
		/// Loaded once per instance. Later changes to the VAC codes are not picked up.
		/// </summary>
		private void GetVacCodes(SqlConnection scon)
		{
			if(!gotVacCodes)
			{
				VACcodes = new ArrayList();

				SqlCommand cmd = new SqlCommand("Select codeid from ptocodes where typeid = 'VAC'", scon);				
				SqlDataReader sdr = cmd.ExecuteReader();
				
				while(sdr.Read())
				{
					VACcodes.Add(sdr.GetString(0));
				}
				sdr.Close();

				gotVacCodes = true;
			}
		}

		public override void  CustomizeInitialAccrualWait(PTOCode ptocode, string empid, HireInfo hi, InitAccrualInfo iai, out decimal unit, out string span, out decimal hours, SqlConnection scon)
		{
			GetVacCodes(scon);
			
			if(VACcodes.Contains(ptocode.codeid))
			{
				DateTime dt = hi.GetDateToUse(PTODates.AdjustedHireDate, ptocode.codeid, scon);

				//Determine the end of the current quarter
				DateTime endOfQtr = dt.AddDays(-1*dt.Day + 1).AddMonths(3-(dt.Month-1)%3);

				span = "MONTHS";
				unit = EnumHelper.GetPartialMonthsBetween(dt, endOfQtr);

				//Determine the employees quarter
				switch(endOfQtr.Month)
				{
					case 4:
						hours = iai.hours*(.75M);
						break;
					case 7:
						hours = iai.hours*(.5M);
						break;
					case 10:
						hours = iai.hours*(.25M);
						break;
					default:
						hours = 0M;
						break;
				}

				//Always round up to prevent accrual below 0
				if(hours%ptocode.hoursPerDay!=0)
					hours = (Math.Floor(hours/ptocode.hoursPerDay)+1)*ptocode.hoursPerDay;
				
				
			}
			else
				base.CustomizeInitialAccrualWait (ptocode, empid, hi, iai, out unit, out span, out hours, scon);
		}

		#endregion

		#region Employee Custom Data


		/// <summary>
		/// Sets the Custom Data for current employee
		/// </summary>
		/// <param name="empid"></param>
		/// <param name="scon"></param>
		private void SetEmployeeCustomData(string empid, SqlConnection scon)
		{
			// Every employee is loaded in one query on first use. Later calls only change which
			// employee the lookups read.
			if(!gotCustomData)
			{
				//Get this first pass through if there is a need to and any future needs
				GetEmployeeCustomData(scon);
				gotCustomData = true;
			}

			//Update current empid
			currentEmpId = empid;
		}

		/// <summary>
		/// The reader casts each column through GetString, and the Add calls throw on a duplicate
		/// EMPLOYID from the joins.
		/// </summary>
		private void GetEmployeeCustomData(SqlConnection scon)
		{
			string s = "Select emp.EMPLOYID, emp.EMPLCLAS, emp.EmploymentType, pto.FML, pto.C1, hr.DATE3_I, hr.DATE4_I, ptoes.d1, ptoes.d2 FROM UPR00100 emp left join PTOEMPAV pto on emp.EMPLOYID = pto.EMPLOYID left join EX010130 hr on emp.EMPLOYID = hr.EMPID_I left join ptoempspecific ptoes on emp.EMPLOYID = ptoes.empid";
			htCurrentClass = new Hashtable();
			htCurrentType = new Hashtable();
			htPFMLA_EntryDate = new Hashtable();
			htPFMLA_ExitDate = new Hashtable();
			htBalances = new HashDouble();
			htOldClass = new Hashtable();
			htOldType = new Hashtable();
			
			SqlCommand cmd = new SqlCommand(s, scon);
			
			//Run the first query
			using(GSSqlDataReader sdr = (GSSqlDataReader)cmd.ExecuteReader())
			{
				while(sdr.Read())
				{
					//Add or update the employee in the Class hashtable
					string empid = sdr.GetString(0);
					htCurrentClass.Add(empid, sdr.GetString(1));
					htCurrentType.Add(empid, sdr.GetString(2));
					htPFMLA_EntryDate.Add(empid, sdr.GetString(5));
					htPFMLA_ExitDate.Add(empid, sdr.GetString(6));
					htOldClass.Add(empid, sdr.GetString(7));
					htOldType.Add(empid, sdr.GetString(8));
					htBalances.Add(empid, PFMLAtype, sdr.GetString(3));
					htBalances.Add(empid, ICtype, sdr.GetString(4));
				}
			}

			//Run the second query
			cmd.CommandText = "Select codeid from ptocodes where typeid = 'FML'";
			PFMLAcodes = new ArrayList();
			
			using(SqlDataReader sdr = cmd.ExecuteReader())
			{
				while(sdr.Read())
				{
					PFMLAcodes.Add(sdr.GetString(0));
				}
			}
		}

		/// <summary>
		/// A missing or unparsable entry date gives MaxValue, which means never eligible.
		/// </summary>
		private DateTime PFMLA_EntryDate
		{
			get 
			{
				DateTime dt = DateTime.MaxValue;
				try
				{
					dt = DateTime.Parse((string)htPFMLA_EntryDate[currentEmpId]);
					if(dt==SqlUtils.DateMinValue) dt = DateTime.MaxValue;
				}
				catch
				{}

				return dt;
			}
		}

		/// <summary>
		/// A missing or unparsable exit date gives MinValue, which means no exit.
		/// </summary>
		private DateTime PFMLA_ExitDate
		{
			get 
			{
				DateTime dt = DateTime.MinValue;
				try
				{
					dt = DateTime.Parse((string)htPFMLA_ExitDate[currentEmpId]);
					if(dt==SqlUtils.DateMinValue) dt = DateTime.MinValue;
				}
				catch
				{}

				return dt;
			}
		}

		/// <summary>
		/// Determine whether there has been a status change that  requires rescaling
		/// </summary>
		private bool StatusChanged
		{
			get
			{
				if(EmployeeType!=PriorEmployeeType) return true;
				if(EmployeeClass!=PriorEmployeeClass)
				{
					if(EmployeeClass==SLEmployeeClass || PriorEmployeeClass==SLEmployeeClass)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// A missing or unparsable balance reads as 0.
		/// </summary>
		private decimal GetEmployeeBalance(string type)
		{
			decimal balance = 0;
			try
			{
				balance = decimal.Parse((string)htBalances[currentEmpId, type]);
			}
			catch
			{}

			return balance;
		}

		private string EmployeeClass
		{
			get {return (string)htCurrentClass[currentEmpId];}
		}

		private string EmployeeType
		{
			get {return (string)htCurrentType[currentEmpId];}
		}

		private string PriorEmployeeClass
		{
			get {return (string)htOldClass[currentEmpId];}
		}

		private string PriorEmployeeType
		{
			get {return (string)htOldType[currentEmpId];}
		}
		
		#endregion
		
		#region Shared Methods


		/// <summary>
		/// Gets the number of the employees current classification hours.
		/// </summary>
		/// <param name="emptype"></param>
		/// <returns></returns>
		private int GetCurrentClassificationHours(string emptype)
		{
			switch(emptype)
			{
				case EmployeeTypeFullTime:
					return HoursFullTime;
				case EmployeeType3QtrTime:
					return Hours3QtrTime;
				case EmployeeTypePartTime:
					return HoursPartTime;
				default:
					throw new ArgumentException("Employment Type:" + emptype + " not a recognized type for determining Classification Hours.");
			}
		}

		/// <summary>
		/// Creates the edit transaction for balance adjustment
		/// </summary>
		/// <param name="empid"></param>
		/// <param name="desttypeid"></param>
		/// <param name="hours"></param>
		/// <param name="scon"></param>
		private void CreateAccrualTransaction(string empid, string desttypeid, decimal hours, SqlConnection scon)
		{
			SqlCommand cmd = new SqlCommand("ptoupdatetemppto", scon);
			cmd.CommandType = System.Data.CommandType.StoredProcedure;
			cmd.Parameters.AddWithValue("@empid", empid);
			decimal newBalance = GetEmployeeBalance(desttypeid) + hours;
			cmd.Parameters.AddWithValue("@" + desttypeid, newBalance);
			cmd.ExecuteNonQuery();
			htBalances[currentEmpId, desttypeid] = newBalance.ToString();
		}
		#endregion
	}
}
