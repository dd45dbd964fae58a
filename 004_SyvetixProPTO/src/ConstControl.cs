/*
 * Windows Forms control that edits a constant PTO accrual rule on a Schedule: an amount earned for
 * every number of time spans worked. UpdateSchedule loads the schedule's two amounts and two spans
 * into text boxes and drop-down lists. Leaving either text box writes both amounts back, and
 * changing either list writes both spans back, so edits go straight into the held schedule.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Syvetix.ProPTO {
    public class ConstControl : System.Windows.Forms.UserControl {
        private System.Windows.Forms.Label labstart;
        private System.Windows.Forms.Label labruleamount2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbEarnAmount1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cbEarnSpan1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tbEarnAmount2;
        private System.Windows.Forms.ComboBox cbEarnSpan2;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Both handlers write into this object, so it must be set before any of them fires; the
        /// constructor sets it through UpdateSchedule.
        /// </summary>
        public Schedule schedule;

        public ConstControl(Schedule s) {

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            UpdateSchedule(s);
            // If the stored span matched no item, FindStringExact gave -1. Selecting index 0 then
            // fires the reattached handler, which writes both spans into the schedule.
            if (cbEarnSpan1.SelectedIndex < 0) cbEarnSpan1.SelectedIndex = 0;
            if (cbEarnSpan2.SelectedIndex < 0) cbEarnSpan2.SelectedIndex = 0;

        }

        public void UpdateSchedule(Schedule s) {
            schedule = s;
            // The format keeps up to seven decimals and drops trailing zeros, so 1.5000 shows as
            // "1.5".
            tbEarnAmount1.Text = s.EarnAmount1.ToString("0.#######");
            tbEarnAmount2.Text = s.EarnAmount2.ToString("0.#######");
            // The handlers are detached while the selections are loaded so that loading does not
            // write back into the schedule.
            cbEarnSpan1.SelectedIndexChanged -= new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
            cbEarnSpan2.SelectedIndexChanged -= new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
            cbEarnSpan1.SelectedIndex = cbEarnSpan1.FindStringExact(s.EarnSpan1);
            // EarnSpan2 is turned into its list text before lookup, unlike EarnSpan1, which is
            // stored as the text itself.
            cbEarnSpan2.SelectedIndex = cbEarnSpan2.FindStringExact(Utils.GetTextFromSpan(s.EarnSpan2));
            cbEarnSpan1.SelectedIndexChanged += new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
            cbEarnSpan2.SelectedIndexChanged += new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if(components != null) {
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
        private void InitializeComponent() {
            this.labstart = new System.Windows.Forms.Label();
            this.labruleamount2 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbEarnAmount1 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbEarnSpan1 = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbEarnSpan2 = new System.Windows.Forms.ComboBox();
            this.tbEarnAmount2 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labstart
            // 
            this.labstart.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.labstart.Location = new System.Drawing.Point(8, 2);
            this.labstart.Name = "labstart";
            this.labstart.Size = new System.Drawing.Size(192, 23);
            this.labstart.TabIndex = 0;
            this.labstart.Text = "All employees with this code will earn";
            this.labstart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labruleamount2
            // 
            this.labruleamount2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labruleamount2.Location = new System.Drawing.Point(240, 2);
            this.labruleamount2.Name = "labruleamount2";
            this.labruleamount2.Size = new System.Drawing.Size(24, 23);
            this.labruleamount2.TabIndex = 3;
            this.labruleamount2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.label2.Location = new System.Drawing.Point(32, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 23);
            this.label2.TabIndex = 5;
            this.label2.Text = "for every";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbEarnAmount1
            // 
            this.tbEarnAmount1.Location = new System.Drawing.Point(192, 0);
            this.tbEarnAmount1.Name = "tbEarnAmount1";
            this.tbEarnAmount1.Size = new System.Drawing.Size(56, 20);
            this.tbEarnAmount1.TabIndex = 6;
            this.tbEarnAmount1.Text = "";
            this.tbEarnAmount1.Leave += new System.EventHandler(this.tbEarnAmount1_Leave);
            // 
            // label3
            // 
            this.label3.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.label3.Location = new System.Drawing.Point(352, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 23);
            this.label3.TabIndex = 7;
            this.label3.Text = "of PTO for every";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbEarnSpan1
            // 
            this.cbEarnSpan1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEarnSpan1.Items.AddRange(new object[] {
            "Hours",
            "Days",
            "Weeks",
            "Years",
            "AvgWks",
            "SchWks"});
            this.cbEarnSpan1.Location = new System.Drawing.Point(256, 0);
            this.cbEarnSpan1.Name = "cbEarnSpan1";
            this.cbEarnSpan1.Size = new System.Drawing.Size(96, 21);
            this.cbEarnSpan1.TabIndex = 8;
            this.cbEarnSpan1.SelectedIndexChanged += new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.ImageAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.label4.Location = new System.Drawing.Point(256, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(104, 23);
            this.label4.TabIndex = 10;
            this.label4.Text = "that they work.";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbEarnSpan2
            // 
            this.cbEarnSpan2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbEarnSpan2.Items.AddRange(new object[] {
            "Hours",
            "Days",
            "Weeks",
            "Month End",
            "Monthiversary",
            "Years",
            "Hours/Life"});
            this.cbEarnSpan2.Location = new System.Drawing.Point(160, 24);
            this.cbEarnSpan2.Name = "cbEarnSpan2";
            this.cbEarnSpan2.Size = new System.Drawing.Size(96, 21);
            this.cbEarnSpan2.TabIndex = 12;
            this.cbEarnSpan2.SelectedIndexChanged += new System.EventHandler(this.cbEarnSpan2_SelectedIndexChanged);
            // 
            // tbEarnAmount2
            // 
            this.tbEarnAmount2.Location = new System.Drawing.Point(96, 24);
            this.tbEarnAmount2.Name = "tbEarnAmount2";
            this.tbEarnAmount2.Size = new System.Drawing.Size(56, 20);
            this.tbEarnAmount2.TabIndex = 11;
            this.tbEarnAmount2.Text = "";
            this.tbEarnAmount2.Leave += new System.EventHandler(this.tbEarnAmount1_Leave);
            // 
            // ConstControl
            // 
            this.Controls.Add(this.cbEarnSpan2);
            this.Controls.Add(this.tbEarnAmount2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.cbEarnSpan1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbEarnAmount1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labruleamount2);
            this.Controls.Add(this.labstart);
            this.Name = "ConstControl";
            this.Size = new System.Drawing.Size(568, 48);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Both text boxes share this handler, and it parses both on every leave. Text that fails
        /// to parse is ignored, so the schedule keeps its old value while the box shows the
        /// rejected text.
        /// </summary>
        private void tbEarnAmount1_Leave(object sender, System.EventArgs e) {
            try {
                schedule.EarnAmount1 = decimal.Parse(tbEarnAmount1.Text);
            } catch { }
            try {
                schedule.EarnAmount2 = decimal.Parse(tbEarnAmount2.Text);
            } catch { }
        }

        /// <summary>
        /// Both lists share this handler, so both spans are written whichever list changed.
        /// </summary>
        private void cbEarnSpan2_SelectedIndexChanged(object sender, System.EventArgs e) {
            schedule.EarnSpan1 = cbEarnSpan1.Text;
            schedule.EarnSpan2 = Utils.GetSpanFromText(cbEarnSpan2.Text);
        }
    }
}
