/*
 * Describes an installable package by name, decimal version, database kind and optional install
 * folder, and formats it for display.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;
using Microsoft.Win32;

using Syvetix.WizardControl;

namespace Syvetix.ProPTO
{
    #region Package
    
    public class Package
	{
		public string installdir;
		public decimal version;
		public string name;

		public string db;
        
        public Package(string name, decimal version, string db)
		{
            this.name = name;
            this.version = version;
            
            this.db = db;
            if (this.db == null)
                this.db = string.Empty;

            // Normalizes the database text: anything containing sql becomes SQL, checked before
            // msde, so text with both gives SQL; anything else becomes empty.
            if(this.db.ToLower().IndexOf("sql") != -1)
            {
                this.db = "SQL";
			}						
			else if(this.db.ToLower().IndexOf("msde") != -1)
			{
                this.db = "MSDE";
			}						
            else
            {
                this.db = "";
            }
        }

        public Package(string name, decimal version, string installdir, string db) :
            this(name, version, db)
		{
			this.installdir = installdir;
        }

        public override string ToString()
        {
            // For name X, version 7.5 and db SQL this gives "X 7.5 SQL"; with an empty db it gives
            // "X 7.5".
            return this.name + " " + this.version.ToString() + (this.db.Trim() == string.Empty ? "" : " " + this.db);
		}
    }
#endregion
}
