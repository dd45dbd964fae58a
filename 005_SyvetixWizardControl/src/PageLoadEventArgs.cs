namespace Syvetix.WizardControl
{
	/// <summary>
	/// This class defines the event arguments that are created
	/// when the wizard attempts to switch screens
	/// </summary>
	public class PageLoadEventArgs
	{
		private NavigationDirection direction;
		private bool cancel;


		#region Public Properties
		/// <summary>
		/// This specifies the direction in which the navigation is moving
		/// </summary>
		public NavigationDirection Direction
		{
			get
			{
				return this.direction;
			}

			// Direction can be reassigned after construction, so a handler may change the
			// direction that later code reads.
			set
			{
				this.direction = value;
			}
		}


		/// <summary>
		/// This keeps track of any cancels that were caused as a result
		/// of this event
		/// </summary>
		public bool Cancel
		{
			get
			{
				return cancel;
			}

			set
			{
				// Any handler can overwrite this value, so the last handler to write it decides
				// whether the move is cancelled.
				cancel = value;
			}
		}
		#endregion


		#region Constructor
		/// <summary>
		/// This sets up the PageLoadEventArgs object
		/// </summary>
		/// <param name="direction">The value that specifies the current
		/// navigation direction.</param>
		public PageLoadEventArgs(NavigationDirection direction)
		{
			this.direction = direction;
			// A move starts as allowed; a handler must set Cancel to true to stop the page change.
			this.cancel = false;
		}
		#endregion
	}
}
