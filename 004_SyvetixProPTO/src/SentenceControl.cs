/*
 * A user control that turns a template sentence into a row of labels and input controls laid out
 * left to right, and keeps the values array in step with the user's entries. The template is split
 * on '['. A section containing '~' becomes a drop-down whose choices are its '~'-separated parts.
 * Any other section becomes a label followed by a text box, except the last section, which gets no
 * text box. Each input's Tag holds its index into values, and the shared change handler writes the
 * new text there and raises SentenceChanged.
 */
namespace Syvetix.ProPTO
{
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Resources;
    using Syvetix.GSUtils;
    using Syvetix.WizardControl;
    using System.Windows.Forms;

    using Syvetix.ProPTO;

    public class SentenceControl : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.Container components = null;

        private string basesentence;
        /// <summary>
        /// One slot per input control, in layout order; existing entries prefill the controls, and
        /// the array grows when the sentence has more inputs.
        /// </summary>
        private string[] values;

        public SentenceControl(string basesentence, string[] values)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.basesentence = basesentence;
            this.values = values;
            
            RenderSentence();
        }

        public string[] Values
        {
            get { return values; }
        }

        /// <summary>
        /// Re-rendering keeps the current values array, so entries carry over to the new sentence
        /// by position.
        /// </summary>
        public void ChangeBaseSentence(string newsentence)
        {
            basesentence = newsentence;
            RenderSentence();
        }

        private void RenderSentence()
        {
            this.Controls.Clear();
            // Example: "Use [A~B[ days" splits into "Use ", "A~B" and " days". That gives label
            // "Use ", a text box at index 0, a drop-down with A and B at index 1, then label "
            // days" with no text box after it.
            string[] sections=basesentence.Split(new char[]{'['});

            int xpos=0, curindex=0;
            
            for(int secindex=0; secindex<sections.Length; secindex++)
            {
                string thissec=sections[secindex];
                if(thissec.IndexOf("~")!=-1)
                {
                    ComboBox cb=new ComboBox();
                    cb.DropDownStyle=ComboBoxStyle.DropDownList;
                    cb.Items.AddRange(thissec.Split(new char[]{'~'}));
                    cb.Location=new Point(xpos,0);
                    cb.Tag=curindex;
                    this.Controls.Add(cb);
                    // A missing slot is added as null and the control starts empty; Array.Resize
                    // also creates the array when values is null.
                    if(values==null || values.Length < curindex+1)
                    {
                        Array.Resize(ref values, curindex + 1);
                    }
                    else
                    {
                        cb.SelectedItem = values[curindex];
                    }
                    // The handler is attached after prefilling, so setting the initial selection
                    // does not write back or raise SentenceChanged during rendering; the text box
                    // below follows the same order.
                    cb.SelectedIndexChanged += new EventHandler(tb_TextChanged);
                    curindex++;
                    xpos += cb.Width;
                }
                else
                {
                    Label lab = new Label();
                    lab.AutoSize = true;
                    lab.Text=thissec;
                    lab.TextAlign=ContentAlignment.BottomLeft;
                    lab.Location=new Point(xpos,0);
                    // Label text containing "s/" is shown in green.
                    if(lab.Text.IndexOf("s/") != -1)
                    {
                        lab.ForeColor = Color.Green;
                    }
                    this.Controls.Add(lab);
                    xpos+=lab.Width;

                    if(secindex < sections.Length - 1)
                    {
                        TextBox tb = new TextBox();
                        if (values == null || values.Length < curindex + 1)
                        {
                            Array.Resize(ref values, curindex + 1);
                        }
                        else
                        {
                            tb.Text = values[curindex];
                        }
                        tb.Location = new Point(xpos, 0);
                        tb.Width = 30;
                        tb.Tag = curindex;
                        tb.TextChanged += new EventHandler(tb_TextChanged);
                        this.Controls.Add(tb);
                        curindex++;
                        xpos += tb.Width;
                    }
                }
            }
            
        }

        /// <summary>
        /// False if any slot is null or whitespace; a zero-length values array counts as complete.
        /// </summary>
        public bool IsComplete
        {
            get
            {
                foreach(string val in values)
                {
                    if(val == null || val.Trim() == string.Empty)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// True only when every slot is null or whitespace, so a zero-length array is both blank
        /// and complete.
        /// </summary>
        public bool IsBlank
        {
            get
            {
                foreach(string val in values)
                {
                    if(val != null && val.Trim() != string.Empty)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public event SentenceChangedHandler SentenceChanged;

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
            // 
            // SentenceControl
            // 
            this.Name = "SentenceControl";
            this.Size = new System.Drawing.Size(432, 32);
        }
        #endregion

        /// <summary>
        /// Shared by text boxes and drop-downs; for a drop-down, Text is the selected choice.
        /// </summary>
        private void tb_TextChanged(object sender, System.EventArgs e)
        {
            values[(int)((Control)sender).Tag] = ((Control)sender).Text;
            if (SentenceChanged != null)
            {
                // Subscribers receive the control's own values array, so later edits show through
                // any reference they keep.
                SentenceChanged(this, values);
            }
        }
    }
    
}
