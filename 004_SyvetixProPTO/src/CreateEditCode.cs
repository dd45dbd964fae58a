/*
 * Shows a full-size wizard in a dialog that is centred on its parent, and closes the dialog when
 * the wizard quits. The constructor runs the designer setup first. It then creates the wizard,
 * docks it and hooks the quit event. Next it sets the default colours and fonts. Init with a
 * CreateFactory is the last step.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PTO.Data;
using Syvetix.WizardControl;
using Syvetix.WizardControl.WizardFactories;

#endregion

namespace Syvetix.ProPTO
{
    public class CreateEditCode : System.Windows.Forms.Form
    {
        private Syvetix.WizardControl.WizardControl wizcon;
        private System.ComponentModel.Container components = null;

        public CreateEditCode()
        {
            InitializeComponent();
            // Created after InitializeComponent so the form's size and icon are already set; Dock
            // Fill keeps it filling the client area on resize.
            wizcon = new WizardControl.WizardControl();
            wizcon.Dock = DockStyle.Fill;
            this.Controls.Add(wizcon);
            // The handler ignores which button ended the wizard, so any quit closes the form.
            wizcon.OnWizardQuit += new WizardFinishDelegate(wizcon_OnWizardQuit);

            wizcon.DefaultContentColor = System.Drawing.Color.AliceBlue;

            wizcon.DefaultDescriptionFont = new System.Drawing.Font("Microsoft Sans Serif", ((System.Single)(8)));
            wizcon.DefaultDescriptionFontColor = System.Drawing.Color.Black;

            wizcon.DefaultHeadingColor = System.Drawing.Color.White;

            wizcon.DefaultNavigationColor = System.Drawing.Color.AliceBlue;

            wizcon.DefaultSplitBottomColor = Color.Navy;
            wizcon.DefaultSplitFadeColor = Color.Empty;
            wizcon.DefaultSplitTopColor = Color.Navy;

            CreateFactory cf = new CreateFactory();

            // Called only after every default and the quit handler are in place.
            wizcon.Init(cf);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The wizard is in Controls, so the base form disposes it; only the designer container
            // needs handling here.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CreateEditCode));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(728, 462);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CreateEditCode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create or Edit PTO Code";
        }
        #endregion

        private void wizcon_OnWizardQuit(object sender, WizardButton lastbutton)
        {
            this.Close();            
        }
    }
}
