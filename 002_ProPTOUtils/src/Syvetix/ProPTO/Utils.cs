/*
 * Validates and renews a product registration key, and supplies page helpers: code-to-text
 * mappings, a tab-separated grid export and a cached settings lookup. A key has its dashes removed
 * and is decrypted by KeyDecrypt into a digit string. ProPTOPlainKeyValid then parses that string
 * into a company id, an expiry and an employee limit. ProPTOEligibleForUpdates chains these steps
 * and, when the key has expired, asks a web service for a newer key and saves it to the registry.
 * Settings are cached in a static Hashtable that every caller shares and that is filled from the
 * database as names are first requested.
 */
namespace Syvetix.ProPTO
{
	using System;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	using System.Security.Cryptography;
	using System.Collections;
	using System.IO;
	using System.Web.UI.WebControls;
	using System.Data.SqlClient;
	using Microsoft.Win32;

	public class Utils
	{
		/// <summary>
		/// Setting values by name. The table is created on the first GetPTOSetting call and is
		/// never cleared, so a value read once, null included, is reused for the rest of the
		/// process.
		/// </summary>
		private static Hashtable PTOSettings;
		public Utils()
		{
		}
		public static string GetEmpTypeName(int i)
		{
			switch(i)
			{
				case 1:return "Full Time Regular";
				case 2:return "Full Time Temp";
				case 3:return "Part Time Regular";
				case 4:return "Part Time Temp";
				case 5:return "Intern";
				case 6:return "Other";
				default: return "Unknown";
			}
		}
		/// <summary>
		/// Any case of c1, c2 or c3 is lowercased and every other value is uppercased, e.g. "C2"
		/// gives "c2" and "abc" gives "ABC"; null throws.
		/// </summary>
		public static string GetDBCasedType(string type)
		{
			if(string.Compare(type, "c1", true)==0 || string.Compare(type, "c2", true)==0 || string.Compare(type,"c3",true)==0)
			{
				return type.ToLower();
			}
			return type.ToUpper();
		}
		
		/// <summary>
		/// Returns true only when the key decrypts and parses and, after any renewal attempt, is
		/// not expired; otherwise uperror holds a message. Any exception, including an invalid
		/// renewed key, is reported as an invalid key.
		/// </summary>
		public static bool ProPTOEligibleForUpdates(string reg, out string uperror)
		{
			uperror = null;
			if(reg == null || reg == String.Empty)
			{
				uperror =  "Pro PTO components have not been correctly installed. Please re-install.";return false;
			}
			reg = reg.Replace("-","");
			// Check key for validity
			bool err=false;
			// The length is checked after the dashes are removed.
			if(reg.Length != 15)
				err = true;
			else
			{
				try
				{
					string compid;
					int maxemp;
					DateTime exp;
					if(!ProPTOEncryptKeyValid(reg, out compid, out exp, out maxemp))
						err = true;
					else
					{
						// key subscription is valid; if expired, check for updates
						if(exp < DateTime.Now)
						{
							// Returns null when the fetched key fails validation, or the old key
							// when the service call throws.
							string newkey = ProPTOGetUpdatedRegKey(reg, compid);
						
							// Only a nonblank key that differs from the old one, ignoring dashes
							// and case, is re-parsed; otherwise exp keeps the old expiry and the
							// next check rejects it.
							if(newkey != null && newkey.Trim() != String.Empty && reg.Replace("-","").ToUpper() != newkey.Replace("-","").ToUpper())
							{
								if(!ProPTOEncryptKeyValid(newkey, out compid, out exp, out maxemp))
									throw new Exception("Invalid Key");
							}

							if(exp < DateTime.Now)
							{
					
								uperror = "Updates are available, but your registration key has expired.";return false;
							}
						}
					}
				}
				catch(Exception ex)
				{
					ex.ToString();
					err = true;
				}
			}
		
			if(err)
			{
				uperror = "Updates are available, but your registration key is invalid.";return false;
			}
			return true;
		}
		/// <summary>
		/// Requests the company's key from the web service and validates it. A valid key that
		/// differs from the old one is written to the registry, and a failed write is ignored. If
		/// int.Parse or the service call throws, oldkey is returned unchanged.
		/// </summary>
		private static string ProPTOGetUpdatedRegKey(string oldkey, string compid)
		{
			DateTime exp = DateTime.MinValue;
			string newkey = oldkey;
			Client_Setup_Part_2.proptoservice1.WebServices webSvc;
			try
			{
				int maxemp;

				webSvc = new Client_Setup_Part_2.proptoservice1.WebServices();
				newkey = webSvc.GetUpdatedRegKey("ProPTOEncryptKey", int.Parse(compid));
				if(!ProPTOEncryptKeyValid(newkey, out compid, out exp, out maxemp))
				{
					return null;
				}
				// update registry with new key
				Microsoft.Win32.RegistryKey regKey;
				// This comparison is exact, so a key that differs only in dashes or case is still
				// written.
				if(newkey != oldkey)
				{
					try
					{
						regKey = Registry.LocalMachine.OpenSubKey(@"Software\Syvetix\Professional PTO", true);
						regKey.SetValue("RegKey", newkey);
						regKey.Close();
					}
					catch(Exception ex)
					{
						ex.ToString();
						//***Error: Simply just don't save the key; no harm done***
					}
				}
			}
			catch(Exception ex)
			{
				ex.ToString();
				//***Problem checking for updated key***
			}
			return newkey;
		}
		/// <summary>
		/// Holds 32 symbols, so each letter encodes a value from 0 to 31, which is its index here.
		/// </summary>
		public static char[] alphabet = {'A','B','C','D','E',
							 'F','G','H','J','K',
							 'L','M','N','P','Q',
							 'R','S','T','U','V',
							 'W','X','Y','Z','2',
							 '3','4','5','6','7',
							 '8','9' };

		/// <summary>
		/// Each middle character is XORed with the next value from a Random seeded by the first
		/// character. The previous decoded value and the position are then subtracted, and the
		/// decimal form is appended to the result. Decoding depends on Random giving the same
		/// sequence for the same seed.
		/// </summary>
		private static string KeyDecrypt( string enc )
		{
			enc = enc.Replace("-","");
			string answer = "";
			//
			// 1. The first letter gives the rotation amount; strip it and
			//    undo the rotation of the remaining letters
			//
			char chr = enc[0];
			int numchr = LetterToNum(chr);
			enc = enc.Substring(1);
			numchr %= enc.Length;
			// Together with the next line this rotates right by numchr, e.g. "ABCDE" with numchr 2
			// becomes "DEABC".
			enc = enc.Substring( enc.Length - numchr ) + enc;
			enc = enc.Substring( 0, enc.Length-numchr );
			//
			// 2. Use the first "true" letter to seed a random number generator
			//
			int seed = LetterToNum(enc[0]);
			Random rand = new Random( seed );
			//
			// 3. Apply the inverse operations of the encryption and convert
			//    the letters back into numbers as we go
			//
			int sum=0;
			int checksum = 0;
			int lastdescrambled = seed;		// We become the seed
			// Covers every character except the seed at the start and the check digit at the end,
			// e.g. a 14-character body yields 12 values.
			for( int i=0; i<enc.Length-2; i++ )
			{
				chr = enc[ i+1 ];
				int numnormal = LetterToNum( chr );
				checksum += numnormal;
				int mod = rand.Next( 32 );
				int newnum = numnormal ^ mod;
				int descrambled = newnum - lastdescrambled - i;	//Negate offset, too
				// Reappend the digits.
				answer += descrambled;
				sum += descrambled;
				lastdescrambled = descrambled;
			}

			//
			// 3a. Get the check digit.
			//
			int checkdigit = LetterToNum(enc[enc.Length-1]);
			// The checksum sums the raw letter values before unscrambling. The last letter must
			// equal that sum mod 32, otherwise the method throws.
			int modcheckdigit = checksum % 32;
			if(modcheckdigit != checkdigit)
				throw new Exception("Check Digit Mismatch");

			return answer;
		}

		private static int LetterToNum( char letter )
		{
			for( int i=0; i<alphabet.Length; i++ )
				if( alphabet[ i ] == letter )
					return i;
			return -1;
		}

		private static char NumToLetter( int num )
		{
			return alphabet[ num ];
		}

		/// <summary>
		/// Returns false instead of throwing when the key is null or blank or when decryption or
		/// parsing fails. On false the out values keep their defaults.
		/// </summary>
		public static bool ProPTOEncryptKeyValid(string regkey, out string compid, out DateTime expires, out int maxemps)
		{
			compid = null;
			expires = DateTime.MinValue;
			maxemps = 0;

			try
			{
				if(regkey == null || regkey.Trim() == String.Empty)
					return false;
				string plainkey = KeyDecrypt(regkey);
				if(plainkey == null)
					return false;
				return ProPTOPlainKeyValid(plainkey, out compid, out expires, out maxemps);
			}
			catch(Exception ex)
			{
				ex.ToString();
				return false;
			}
		}
		/// <summary>
		/// Characters 0-4 are the company id and must parse as an int. Characters 5-8 are a day
		/// count from a fixed base date, and 9-11 are the employee limit in hundreds, e.g. "005"
		/// gives 500.
		/// </summary>
		private static bool ProPTOPlainKeyValid(string plain, out string compid, out DateTime expires, out int maxemps)
		{
			compid=null; expires = DateTime.MinValue; maxemps = 0;
			try
			{
				compid = plain.Substring(0,5);
				int.Parse(compid);
				int expday = int.Parse(plain.Substring(5,4));
				expires = (new DateTime(2000,1,1)).AddDays(expday);
				maxemps = int.Parse(plain.Substring(9,3))*100;
			}
			catch(Exception ex)
			{
				ex.ToString();
				compid = null;
				expires = DateTime.MinValue;
				maxemps = 0;
				return false;
			}
			return true;
		}
		/// <summary>
		/// Writes the visible columns as tab-separated text with an .xls extension into the
		/// directory part of dir. An existing file is deleted first; if the delete throws, the loop
		/// counter is appended and the delete retried, so the names grow cumulatively: "report",
		/// then "report1", then "report12". Returns the file name that was used.
		/// </summary>
		public static string WriteGridToExcel(string requestedname, string dir, DataGrid grid, string title)
		{
			string finalname = requestedname;
			string ext = ".xls";
			int num=0;
			while((++num) > 0)
			{
				try
				{
					if(File.Exists(System.IO.Path.GetDirectoryName(dir)+"\\"+finalname+ext))
						File.Delete(System.IO.Path.GetDirectoryName(dir)+"\\"+finalname+ext);
					break;
				}
				catch
				{
					finalname += num.ToString();
				}
			}
			finalname+=ext;
			StreamWriter suck;

			suck = new StreamWriter(System.IO.Path.GetDirectoryName(dir)+"\\"+finalname);
			suck.WriteLine(title);
			suck.WriteLine("Date: "+DateTime.Now.ToShortDateString());
			suck.WriteLine();
			suck.WriteLine();
			foreach(DataGridColumn dgc in grid.Columns)
			{
				if(dgc.Visible)
				{
					suck.Write(dgc.HeaderText.ToUpper());
					suck.Write("\t");
				}
			}
			suck.WriteLine();
			foreach(DataGridItem dgi in grid.Items)
			{
				for(int i=0; i<dgi.Cells.Count; i++)
				{
					TableCell tc = dgi.Cells[i];
					// Cells are matched to columns by position, so every row needs one cell per
					// column.
					if(grid.Columns[i].Visible)
					{
						suck.Write(tc.Text+"\t");
					}
				}
				suck.WriteLine();
			}
			suck.Close();
			return finalname;
		}
		/// <summary>
		/// The match is exact and case-sensitive, and any other text throws.
		/// </summary>
		public static string GetRateIdFromText(string text)
		{
			switch(text)
			{
				case "Days/Week":
					return "DPW";
				case "Days/Year":
					return "DPY";
				case "Hours/Day":
					return "HPD";
				case "Hours/Week":
					return "HPW";
				case "Weeks/Year":
					return "WPY";
				case "Hours/Year":
					return "HPY";
				case "Hours/Life":
					return "HPL";
				default:
					throw new Exception("Invalid time rate encountered: "+text);
			}
		}
		/// <summary>
		/// Case-insensitive aliases map to two ids, and any other text is uppercased.
		/// </summary>
		public static string GetSpanFromText(string text)
		{
			if(text==null)return null;
			switch(text.ToLower())
			{
				case "month ends":
				case "month end":
					return "MONEND";
				case "monthiversary":
				case "monthiversaries":
					return "MONXPS";
			}
			return text.ToUpper();
		}
		public static string GetTextFromSpan(string id)
		{
			if(id==null)return null;
			switch(id.ToUpper())
			{
				case "MONEND":
					return "Month End";
				case "MONXPS":
					return "Monthiversary";
			}
			// Any other id gets its first letter uppercased and the rest lowercased, e.g. "ANNIV"
			// gives "Anniv".
			return id.Substring(0,1).ToUpper()+id.Substring(1).ToLower();
		}
		/// <summary>
		/// Divides by about one twelfth, then rounds, and returns the month count only when the
		/// quotient is within .001 of a whole number; otherwise it returns -1. For example, 0.5
		/// gives 6.00002 and returns 6, and 0.3 gives 3.6 and returns -1. The division error grows
		/// with size, so 25 gives 300.0012 and returns -1.
		/// </summary>
		public static int GetMonthsFromFractionalYear(decimal fracYear)
		{
			decimal months = fracYear/.083333M;
			int wholemonths = (int)Math.Floor(decimal.Round(months));
			decimal frac = months - (decimal)wholemonths;
			if(frac >= -.001M && frac <= .001M)
				return wholemonths;
			return -1;
		}
		public static string GetPTOSetting(string name, SqlConnection conn)
		{
			if(PTOSettings == null)
				PTOSettings = new Hashtable();
			// A row that is missing or holds a non-string val is cached as null. An exception
			// returns null without caching, so the next call tries again, and an uncached name
			// with a null conn returns null.
			if(!PTOSettings.ContainsKey(name) && conn != null)
			{
				// get it
				try
				{
					SqlCommand cmd = new SqlCommand("select val from ptosettings where name = @name",conn);
					cmd.Parameters.AddWithValue("@name", name);
					object val = cmd.ExecuteScalar();
					string sval = val as string;
					PTOSettings.Add(name, sval);
				}
				catch
				{
					return null;
				}
			}
			return (string)PTOSettings[name];
		}
	}
}
