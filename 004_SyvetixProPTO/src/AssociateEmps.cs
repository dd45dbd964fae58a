/*
 * A wizard page that keeps two lists attached to the PTO code being built: individual employee IDs
 * and employee class IDs. On setup it binds both list boxes to the Emps and EmpClasses collections
 * of cs.TheCode. Clicking an image opens a DGLookup picker, and its chosen rows are merged into
 * the matching collection. The Remove buttons take the selected entries out. After every change it
 * saves through SaveEmpAssoc, sorts and rebinds; leaving the page also saves.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;

namespace Syvetix.ProPTO 
{
	/// <summary>
	/// Summary description for AssociateEmps.
	/// </summary>
	public class AssociateEmps : Syvetix.WizardControl.WizardPage
	{
		private System.Windows.Forms.Label laberr;
		
		/// <summary>
		/// Wizard state shared across pages. It is null until WizSetupPage runs, so every handler
		/// depends on the page having been set up first.
		/// </summary>
		CreateState cs;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox picEmps;
		private System.Windows.Forms.PictureBox picClasses;
		private System.Windows.Forms.ListBox empList;
		private System.Windows.Forms.ListBox empClassList;
		private System.Windows.Forms.Button btmRemoveEmp;
		private System.Windows.Forms.Button btnRemoveEmpClass;
		private System.Windows.Forms.LinkLabel linkExclude;



		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AssociateEmps()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Saves the associations whichever direction the user moves and always returns true, so
		/// this page never blocks navigation.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd)
		{
			cs.TheCode.SaveEmpAssoc();
			return true;
		}

		public override void WizSetupPage(NavigationDirection nd)
		{
			cs = (CreateState)State;
			DataBind();
		}

		/// <summary>
		/// Clearing DataSource first makes each list box rebind to a collection that was changed in
		/// place. An empty collection is left unbound, so its box shows nothing.
		/// </summary>
		public void DataBind()
		{
			empList.DataSource = null;
			if(cs.TheCode.Emps.Count > 0)
			{
				empList.ValueMember = "ID";
				empList.DisplayMember = "ID";
				empList.DataSource = cs.TheCode.Emps;
			}

			empClassList.DataSource = null;
			if(cs.TheCode.EmpClasses.Count > 0)
			{
				empClassList.ValueMember = "ID";
				empClassList.DisplayMember = "ID";
				empClassList.DataSource = cs.TheCode.EmpClasses;	
			}	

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
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AssociateEmps));
            this.laberr = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.picEmps = new System.Windows.Forms.PictureBox();
            this.picClasses = new System.Windows.Forms.PictureBox();
            this.empList = new System.Windows.Forms.ListBox();
            this.empClassList = new System.Windows.Forms.ListBox();
            this.btmRemoveEmp = new System.Windows.Forms.Button();
            this.btnRemoveEmpClass = new System.Windows.Forms.Button();
            this.linkExclude = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // laberr
            // 
            this.laberr.ForeColor = System.Drawing.Color.Red;
            this.laberr.Location = new System.Drawing.Point(8, 280);
            this.laberr.Name = "laberr";
            this.laberr.Size = new System.Drawing.Size(520, 23);
            this.laberr.TabIndex = 11;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.TabIndex = 12;
            this.label1.Text = "Employees";
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(296, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(154, 23);
            this.label2.TabIndex = 13;
            this.label2.Text = "Employee Classes";
            // 
            // picEmps
            // 
            this.picEmps.Image = ((System.Drawing.Image)(resources.GetObject("picEmps.Image")));
            this.picEmps.Location = new System.Drawing.Point(216, 8);
            this.picEmps.Name = "picEmps";
            this.picEmps.Size = new System.Drawing.Size(15, 15);
            this.picEmps.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picEmps.TabIndex = 17;
            this.picEmps.TabStop = false;
            this.picEmps.Click += new System.EventHandler(this.picEmps_Click);
            // 
            // picClasses
            // 
            this.picClasses.Image = ((System.Drawing.Image)(resources.GetObject("picClasses.Image")));
            this.picClasses.Location = new System.Drawing.Point(512, 8);
            this.picClasses.Name = "picClasses";
            this.picClasses.Size = new System.Drawing.Size(15, 15);
            this.picClasses.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picClasses.TabIndex = 18;
            this.picClasses.TabStop = false;
            this.picClasses.Click += new System.EventHandler(this.picClasses_Click);
            // 
            // empList
            // 
            this.empList.Location = new System.Drawing.Point(8, 24);
            this.empList.Name = "empList";
            this.empList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.empList.Size = new System.Drawing.Size(224, 212);
            this.empList.TabIndex = 19;
            // 
            // empClassList
            // 
            this.empClassList.Location = new System.Drawing.Point(296, 24);
            this.empClassList.Name = "empClassList";
            this.empClassList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.empClassList.Size = new System.Drawing.Size(224, 212);
            this.empClassList.TabIndex = 20;
            // 
            // btmRemoveEmp
            // 
            this.btmRemoveEmp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btmRemoveEmp.Location = new System.Drawing.Point(8, 240);
            this.btmRemoveEmp.Name = "btmRemoveEmp";
            this.btmRemoveEmp.TabIndex = 21;
            this.btmRemoveEmp.Text = "Remove";
            this.btmRemoveEmp.Click += new System.EventHandler(this.btmRemoveEmp_Click);
            // 
            // btnRemoveEmpClass
            // 
            this.btnRemoveEmpClass.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRemoveEmpClass.Location = new System.Drawing.Point(296, 240);
            this.btnRemoveEmpClass.Name = "btnRemoveEmpClass";
            this.btnRemoveEmpClass.TabIndex = 22;
            this.btnRemoveEmpClass.Text = "Remove";
            this.btnRemoveEmpClass.Click += new System.EventHandler(this.btnRemoveEmpClass_Click);
            // 
            // linkExclude
            // 
            this.linkExclude.Location = new System.Drawing.Point(384, 240);
            this.linkExclude.Name = "linkExclude";
            this.linkExclude.Size = new System.Drawing.Size(144, 23);
            this.linkExclude.TabIndex = 23;
            this.linkExclude.TabStop = true;
            this.linkExclude.Text = "Click to Exclude Employees";
            this.linkExclude.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkExclude_LinkClicked);
            // 
            // AssociateEmps
            // 
            this.Controls.Add(this.linkExclude);
            this.Controls.Add(this.btnRemoveEmpClass);
            this.Controls.Add(this.btmRemoveEmp);
            this.Controls.Add(this.empClassList);
            this.Controls.Add(this.empList);
            this.Controls.Add(this.picClasses);
            this.Controls.Add(this.picEmps);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.laberr);
            this.Name = "AssociateEmps";
            this.Size = new System.Drawing.Size(544, 312);
            this.WizDescription = "Finally, choose which employees are eligible to accrue PTO from this code.";
            this.WizTitle = "Associate Employees";
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Picks active employees (INACTIVE = 0). The query already has a where clause, so
		/// sqlHasWhere is true and DGLookup appends its filter with 'and'. Row columns 0 to 2 are
		/// the ID, first name and last name.
		/// </summary>
		private void picEmps_Click(object sender, System.EventArgs e)
		{
			try
			{
				DGLookup l =
					new DGLookup("select EMPLOYID as EmployeeID, " +
					"LTRIM(RTRIM(FRSTNAME)) as FirstName, " +
					"LTRIM(RTRIM(LASTNAME)) as LastName " +
					"from UPR00100 where INACTIVE = 0",
					"EMPLOYID", true);
				l.SelectionMode = SelectionMode.MultiSelect;
				l.ShowDialog();
	
				EmpListItem emp;
				foreach(DataRow dr in l.selected)
				{
					emp = new EmpListItem(dr[0].ToString(), dr[1].ToString() + " " + dr[2].ToString());
					// Skips entries that Emps already contains, so picking the same employee twice
					// leaves one copy.
					if(cs.TheCode.Emps.Contains(emp) == false)
					{
						cs.TheCode.Emps.Add(emp);
					}
				}
				// Saved before sorting and rebinding. An exception anywhere in this block is only
				// logged.
				cs.TheCode.SaveEmpAssoc();

				cs.TheCode.Emps.Sort();
				DataBind();
			}
			catch(Exception ee)
			{
				GSUtils.Logger.WriteToLog(ee, "Selecting employees error");
			}
		}

		/// <summary>
		/// Same flow for employee classes. This query has no where clause, so the filter is added
		/// with 'where', and only column 0, the class ID, is kept.
		/// </summary>
		private void picClasses_Click(object sender, System.EventArgs e)
		{
			try
			{
				DGLookup l =
					new DGLookup("select EMPLCLAS AS ID, DSCRIPTN, RTRIM(LTRIM(EMPLCLAS)) + '-' + DSCRIPTN AS display" +
                                " from UPR41200", "EMPLCLAS", false);
				l.SelectionMode = SelectionMode.MultiSelect;
				l.ShowDialog();
	
				EmpListItem emp;
				foreach(DataRow dr in l.selected)
				{
					emp = new EmpListItem(dr[0].ToString());
					if(cs.TheCode.EmpClasses.Contains(emp) == false)
					{
						cs.TheCode.EmpClasses.Add(emp);
					}
				}
				cs.TheCode.SaveEmpAssoc();

				cs.TheCode.EmpClasses.Sort();
				DataBind();
			}
			catch(Exception ee)
			{
				GSUtils.Logger.WriteToLog(ee, "Selecting employee classes error");
			}
		}

		/// <summary>
		/// Copied first because clearing the selection and removing items would change the live
		/// SelectedItems collection while it is being walked.
		/// </summary>
		private void btmRemoveEmp_Click(object sender, System.EventArgs e)
		{
			ArrayList removeItems = new ArrayList(empList.SelectedItems);
			empList.SelectedItem = null;
			foreach(EmpListItem rem in removeItems)
			{
				cs.TheCode.Emps.Remove(rem);
			}
			cs.TheCode.SaveEmpAssoc();

			cs.TheCode.Emps.Sort();
			DataBind();

		}

		private void btnRemoveEmpClass_Click(object sender, System.EventArgs e)
		{
			ArrayList removeItems = new ArrayList(empClassList.SelectedItems);
			empClassList.SelectedItem = null;
			foreach(EmpListItem rem in removeItems)
			{
				cs.TheCode.EmpClasses.Remove(rem);
			}
			cs.TheCode.SaveEmpAssoc();

			cs.TheCode.EmpClasses.Sort();
			DataBind();
		}

		private void linkExclude_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			ExcludedEmps excEmps = new ExcludedEmps(cs.TheCode.CodeId);
			excEmps.ShowDialog();
		}
	}
}
