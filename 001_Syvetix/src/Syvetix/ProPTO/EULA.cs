/*
 * Wizard page that shows a fixed license text in a read-only rich text box and holds the wizard on
 * this page until the agreement check box is ticked. Each time the page is set up, WizSetupPage
 * matches the Next button to the check box and reloads the text. While the page is shown, the
 * check box's CheckedChanged handler keeps Next in step as the user ticks or clears it.
 * WizLeavingPage reads the same check box, so its Checked value is the one piece of state all
 * three paths share. The constructor must call InitializeComponent before it sets the title and
 * description, because that call creates the controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Syvetix.WizardControl;
using System.Runtime.InteropServices;
using System.Configuration.Install;
using Microsoft.Win32;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// Summary description for EULA.
	/// </summary>
	public class EULA : Syvetix.WizardControl.WizardPage
	{
		/// <summary>
		/// Panel docked to fill the page; it parents the check box, the text box and the picture
		/// box, so those three are positioned relative to it.
		/// </summary>
		private System.Windows.Forms.Panel pan4;
		/// <summary>
		/// Agreement check box; its Checked value decides both whether Next is enabled and whether
		/// WizLeavingPage returns true. The designer does not set Checked, so it starts unchecked
		/// and a first visit begins with Next disabled.
		/// </summary>
		private System.Windows.Forms.CheckBox chkagree;
		/// <summary>
		/// Read-only box for the license text; it is empty after InitializeComponent and is filled
		/// in WizSetupPage.
		/// </summary>
		private System.Windows.Forms.RichTextBox richEULA;
		/// <summary>
		/// Picture box placed at the top right of the panel; this class attaches no image or
		/// handler to it.
		/// </summary>
		private System.Windows.Forms.PictureBox pictureBox10;
		/// <summary>
		/// Designer container released in Dispose; it stays null here because InitializeComponent
		/// adds no components to it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls first, so the title and description are set on a page whose controls
		/// already exist.
		/// </summary>
		public EULA()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.WizDescription = "Please read and consent to the EULA below";
			this.WizTitle = "License Agreement";
		}

		/// <summary>
		/// Runs when the wizard sets up this page; the direction nd is not read. The check box
		/// keeps its state between visits, so a user who ticked it and returns to the page finds
		/// Next already enabled, while a first visit finds it disabled.
		/// </summary>
		public override void WizSetupPage(NavigationDirection nd)
		{
			// Sets Next from the current check box state rather than assuming it is unchecked,
			// because the page may be set up more than once.
			if(!chkagree.Checked)
			{
				this.WizButtonsDisableNext();
			}
			else
			{
				this.WizButtonsEnableNext();
			}
			// Reassigns the whole text on every setup, so earlier content is replaced, not
			// appended. The verbatim string keeps its line breaks and tab characters as written,
			// and its curly quotation marks need no escaping. Because the text goes through Text,
			// it is shown as plain text and is not parsed as RTF.
			this.richEULA.Text = 
				@"April 2004
LICENSE AGREEMENT

CONTOSO WORKS
PROFESSIONAL PTO

IMPORTANT - READ CAREFULLY: This License Agreement (“AGREEMENT”) is a
legal agreement between you (either an individual or a single business entity) 
(“You”) and Contoso Works, Inc. (“We”) for the software identified above, 
which includes computer software and may include associated media, printed 
materials, and “online” or electronic documentation, all referred to as 
“Software”. An amendment or addendum to this AGREEMENT may accompany the 
Software.

YOU AGREE TO BE BOUND BY THE TERMS OF THIS AGREEMENT BY
INSTALLING, COPYING, OR OTHERWISE USING THE SOFTWARE. IF YOU DO
NOT AGREE, DO NOT INSTALL OR USE THE SOFTWARE.

1. LICENSE. We grant you the following non-exclusive and non-transferable rights to
use the enclosed Software:
a. Copies. You may make a reasonable number of backup copies of the Software.
All copies are subject to the provisions of this AGREEMENT. You must maintain
an accurate record of the location of the copies of the Software that we may
inspect at any time. You must include our copyright notice on all copies.
b. User Restrictions. You may copy the Software onto an unlimited number of 
computers provided that all software so installed is only used in reference
to the allotted registration keys issued to you.
c. Company Restrictions. You may use the Software only to process your data or
data of your “Affiliates.” An “Affiliate” is an entity which is Controlled By you
and which has its own set of accounting records. “Controlled By” means
ownership of at least 50% of the voting shares. The Software may not be used to
process the data of any other entity or to operate a service bureau.
d. Ownership. We retain ownership of the Software and accompanying
documentation and all rights not specifically granted to you. You may not modify,
adapt, translate, reverse engineer, decompile, disassemble or create derivative
works based on the Software, except and only to the extent that it is expressly
permitted by applicable law notwithstanding this limitation.

2. ENHANCEMENT PROGRAM. You have also purchased a one-year subscription to
the Software Enhancement Program. We will provide you with all refinements and
added features to the software, including current generation products successive to the
product licensed, which are commercially released during the one-year subscription
period beginning with the date of the license. By subscribing to a Software Enhancement 
Program, you agree to be listed	(by business name only) in the Contoso Works 
public customer list.

3. SUPPORT. Support for the Software is available through Contoso Works. The support
plan is subject to change and will be governed by the active support plan associated with
the current enhancement program.

4. TERMINATION. You may terminate this AGREEMENT by destroying or returning
the Software and all copies thereof. We may terminate this AGREEMENT if you
breach any material representation, warranty, obligation or provision of this
AGREEMENT and fail to cure such breach within thirty (30) days of notice from us.
In the event you have licensed the software on a subscription basis, you agree to pay
the applicable license fees for the entire subscription period agreed between the
parties. You may not terminate the AGREEMENT prior to the end of term unless you
pay the fees for the remaining term of the subscription license. We may terminate this
AGREEMENT if you fail to make the required subscription payments. Upon
termination, you will promptly return all copies of the Software. Termination of this
AGREEMENT does not affect or terminate any agreement or commitments you may
have with other entities, including, but not limited to, application service providers or
leasing companies.

5. LIMITED WARRANTY. For software licensed in the US, we warrant that the Software will 
perform substantially in accordance with its documentation for a period of ONE (1) YEAR 
from the date of receipt. If an implied warranty or condition is created by your 
state/jurisdiction and federal or state/provincial law prohibits disclaimer of it, you 
also have an implied warranty or condition, BUT ONLY AS TO DEFECTS AS DESCRIBED ABOVE 
DISCOVERED DURING THE PERIOD OF THIS LIMITED ONE YEAR WARRANTY. AS TO ANY DEFECTS
DISCOVERED AFTER THE ONE (1) YEAR PERIOD, THERE IS NO WARRANTY OF ANY KIND. Some 
states/jurisdictions do not allow limitations on how long an implied warranty or 
condition lasts, so the above limitation may not apply to you. Any supplements or updates 
to the Software, including without limitation, any (if any) service packs or hot fixes 
provided to you after the expiration of the one year Limited Warranty period are not 
covered by any warranty or condition, express, implied or statutory. For software licensed 
outside the US, please refer to the warranty booklet provided with the software printed
materials.

6. LIMITATION ON REMEDIES; NO CONSEQUENTIAL OR OTHER DAMAGES.
Your exclusive remedy for any breach of this Limited Warranty is as set forth below.
Except for any refund we elect, YOU ARE NOT ENTITLED TO ANY DAMAGES,
INCLUDING BUT NOT LIMITED TO CONSEQUENTIAL DAMAGES, if the
Software does not meet our Limited Warranty, and, to the maximum extent allowed
by applicable law, even if any remedy fails of its essential purpose. The terms of
Section 9 below (“Exclusion of Incidental, Consequential and Certain Other
Damages”) are also incorporated into this Limited Warranty. Some states/jurisdictions
do not allow the exclusion or limitation of incidental or consequential damages, so the
above limitation or exclusion may not apply to you. This Limited Warranty gives you
specific legal rights. You may have others which vary from state/jurisdiction to
state/jurisdiction.

7. YOUR EXCLUSIVE REMEDY. Our entire liability and your exclusive remedy will
be, at our option from time to time exercised subject to applicable law, (a) return of
the price paid (if any) for the Software, or (b) repair or replacement of the Software,
that does not meet this Limited Warranty and that is returned to us with a copy of your
receipt. You will receive the remedy we elect without charge, except that you are
responsible for any expenses you may incur, e.g. cost of shipping the Software to us.
This Limited Warranty is void if failure of the Software has resulted from accident,
abuse, misapplication, abnormal use or a virus. Any replacement Software will be
warranted for the remainder of the original warranty period or ninety (90) days,
whichever is longer. 

8. DISCLAIMER OF WARRANTIES. The Limited Warranty that appears above is the
only express warranty made to you and is provided in lieu of any other express
warranties created by any documentation or packaging. Except for the Limited
Warranty and to the maximum extent permitted by applicable law, we provide the
Software and any support services AS IS AND WITH ALL FAULTS, and hereby
disclaim all other warranties and conditions, either express, implied or statutory,
including, but not limited to, any implied warranties, duties or conditions of
merchantability, of fitness for a particular purpose, of accuracy or completeness of
responses, of results, of workmanlike effort, of lack of viruses, and of lack of
negligence, all with regard to the Software, and the provision of or failure to provide
support services.

9. EXCLUSION OF INCIDENTAL, CONSEQUENTIAL AND CERTAIN OTHER DAMAGES. To the maximum 
extent permitted by applicable law, in no event will we be liable for any special, 
incidental, indirect, or consequential damages whatsoever (including, but not limited 
to, damages for loss of profits or confidential or other information, for business 
interruption, for personal injury, for loss of privacy, for failure to meet any duty 
including of good faith or of reasonable care, for negligence, and for any other 
pecuniary or other loss whatsoever) arising out of or in any way related to the use 
of or inability to use the SOFTWARE, the provision of or failure to provide Support 
Services, or otherwise under or in connection with any provision of this AGREEMENT, 
even in the event of our fault, tort (including negligence), strict liability, breach 
of contract or breach of warranty, even if we have been advised of the possibility of 
such damages.

10. LIMITATION OF LIABILITY AND REMEDIES. Notwithstanding any damages that
you might incur for any reason whatsoever (including, without limitation, all damages
referenced above and all direct or general damages), our entire liability under any
provision of this AGREEMENT and your exclusive remedy for all of the foregoing
(except for any remedy of repair or replacement we elect with respect to any breach of
the Limited Warranty) will be limited to the amount actually paid by you for the
Software. The foregoing limitations, exclusions and disclaimers (including Sections
6, 7 and 8 above) will apply to the maximum extent permitted by applicable law, even
if the remedy fails its essential purpose.

11. APPLICABLE LAW. If you license this Software in the United States this
AGREEMENT is governed by the laws of the State of Florida and, in respect of
any dispute which may arise hereunder, you consent to the jurisdiction of the federal
and state courts sitting in Duval County, Florida. 

12. ENTIRE AGREEMENT. This AGREEMENT (including any addendum or amendment there to) is 
the entire agreement relating to the Software and the support services (if any) and it 
supersedes all prior or contemporaneous oral or written communications, proposals and 
representations with respect to the Software or any other subject matter covered by 
this AGREEMENT. To the extent the terms of our policies or programs for support services 
conflict with the terms of this AGREEMENT, the terms of this AGREEMENT will control. In 
the event that any of the terms of this AGREEMENT are in conflict with any rule of law 
or statutory provision or otherwise unenforceable under the laws or regulations of any 
government or subdivision thereof, such terms will be deemed stricken from this AGREEMENT.";
			// Calls the base implementation only after this page has set its button state and
			// text.
			base.WizSetupPage (nd);
		}

		/// <summary>
		/// Returns true only while the check box is ticked. The direction argument is ignored, so
		/// with the box cleared this returns false for a backward move as well as a forward one,
		/// and with it ticked it returns true for both.
		/// </summary>
		public override bool WizLeavingPage(NavigationDirection nd)
		{			
			if(!chkagree.Checked)
			{
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed resources are released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				// components can be null, and this check keeps Dispose from throwing a
				// NullReferenceException.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base call is made in both cases so the base class can release its own resources,
			// including the child controls it owns.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pan4 = new System.Windows.Forms.Panel();
			this.chkagree = new System.Windows.Forms.CheckBox();
			this.richEULA = new System.Windows.Forms.RichTextBox();
			this.pictureBox10 = new System.Windows.Forms.PictureBox();
			this.pan4.SuspendLayout();
			this.SuspendLayout();
			// 
			// pan4
			// 
			this.pan4.BackColor = System.Drawing.SystemColors.Control;
			this.pan4.Controls.Add(this.chkagree);
			this.pan4.Controls.Add(this.richEULA);
			this.pan4.Controls.Add(this.pictureBox10);
			this.pan4.Cursor = System.Windows.Forms.Cursors.Default;
			this.pan4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pan4.Location = new System.Drawing.Point(0, 0);
			this.pan4.Name = "pan4";
			this.pan4.Size = new System.Drawing.Size(528, 312);
			this.pan4.TabIndex = 8;
			this.pan4.Tag = "4";
			// 
			// chkagree
			// 
			this.chkagree.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.chkagree.Location = new System.Drawing.Point(16, 272);
			this.chkagree.Name = "chkagree";
			this.chkagree.Size = new System.Drawing.Size(392, 24);
			this.chkagree.TabIndex = 3;
			this.chkagree.Text = "I have read and accept all the terms of the license agreement above.";
			this.chkagree.CheckedChanged += new System.EventHandler(this.chkagree_CheckedChanged);
			// 
			// richEULA
			// 
			this.richEULA.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.richEULA.Location = new System.Drawing.Point(8, 16);
			this.richEULA.Name = "richEULA";
			this.richEULA.ReadOnly = true;
			this.richEULA.Size = new System.Drawing.Size(496, 248);
			this.richEULA.TabIndex = 2;
			this.richEULA.Text = "";
			// 
			// pictureBox10
			// 
			this.pictureBox10.Location = new System.Drawing.Point(472, 16);
			this.pictureBox10.Name = "pictureBox10";
			this.pictureBox10.Size = new System.Drawing.Size(72, 50);
			this.pictureBox10.TabIndex = 0;
			this.pictureBox10.TabStop = false;
			// 
			// EULA
			// 
			this.Controls.Add(this.pan4);
			this.Name = "EULA";
			this.Size = new System.Drawing.Size(528, 312);
			this.pan4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Keeps Next in step with the check box while the page is visible, so the setting made in
		/// WizSetupPage is not the only update: ticking enables Next at once and clearing disables
		/// it again.
		/// </summary>
		private void chkagree_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same mapping as in WizSetupPage: checked enables Next, unchecked disables it.
			if(chkagree.Checked)
				this.WizButtonsEnableNext();
			else
				this.WizButtonsDisableNext();
		}
		#endregion
	}
}
