/*
 * Scrolling list of sentence editors built from one base sentence. Init clears the list, adds one
 * editor per value set, then adds one blank editor. When the last editor reports itself complete,
 * another blank one is appended, so a blank sentence is always at the end. Editors are stacked
 * downward by a running y offset, and their Tag holds their position for the change handler.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ProPTOUtils;

namespace Syvetix.ProPTO
{
	public class SentencesControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components;
		private string basicsentence;
		private ArrayList allvalues;
		/// <summary>
		/// Running top position for the next editor, which grows by each editor's height.
		/// </summary>
		private int y;
		private ArrayList sentences = new ArrayList();

		public SentencesControl()
		{
			InitializeComponent();
			this.AutoScroll = true;
		}

		public void Init(string basicsentence, ArrayList allvalues)
		{
			// Resets controls, list and offset so that a repeated Init starts at the top with no
			// old editors.
			this.Controls.Clear();
			this.sentences.Clear();
			this.y = 0;

			this.basicsentence = basicsentence;
			this.allvalues = allvalues;
			this.sentences = new ArrayList();
			this.RenderSentences();
		}

		private void RenderSentences()
		{
			//add all in the values provided.
			if (allvalues != null)
			{
				foreach(string[] vals in this.allvalues)
				{
					AddSentence(vals);
				}
			}

			//add one more with no values.
			AddSentence(null);
		}

		private void AddSentence(string[] values)
		{
			this.AutoScroll = false;
			this.ScrollControlIntoView(this);
			SentenceControl sc = new SentenceControl(basicsentence, values);
			sc.SentenceChanged += new SentenceChangedHandler(sc_SentenceChanged);
			sc.Location = new Point(0, this.y);
			sc.Width = this.Width - 50;
			// Position in the list, read back in sc_SentenceChanged. Init with two value sets
			// gives tags 0, 1 and 2.
			sc.Tag = this.sentences.Count;
			this.Controls.Add(sc);
			sentences.Add(sc);
			this.y += sc.Height;
			this.AutoScroll = true;
		}

		/// <summary>
		/// Updates every existing editor, then stores the sentence so that editors added later use
		/// it too.
		/// </summary>
		public void ChangeBaseSentence(string newsentence)
		{
			SuspendLayout();
			foreach(SentenceControl sc in this.sentences)
			{
				sc.ChangeBaseSentence(newsentence);
			}

			this.basicsentence = newsentence;
			ResumeLayout();
		}

		/// <summary>
		/// Returns a new array on each read. It includes the trailing blank editor.
		/// </summary>
		public SentenceControl[] Sentences
		{
			get
			{
				return (SentenceControl[])sentences.ToArray(typeof(SentenceControl));
			}
		}

		#region Component Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		private void sc_SentenceChanged(SentenceControl owner, string[] values)
		{
			int index = (int)owner.Tag;
			// Only completing the last editor adds one. With tags 0 to 2, completing tag 2 adds
			// tag 3, while later edits to tag 2 add nothing more.
			if (index == this.sentences.Count - 1 && owner.IsComplete)
			{
				AddSentence(null);
			}
		}
	}
}
