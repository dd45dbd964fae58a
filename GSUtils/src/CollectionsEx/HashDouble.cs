namespace Syvetix.CollectionsEx
{
	using System.Collections;

	/// <summary>
	/// A table keyed by two keys (e.g. employee and PTO type): a Hashtable of Hashtables
	/// </summary>
	public class HashDouble
	{
		private Hashtable outer = new Hashtable();


		#region Public Properties
		/// <summary>
		/// The first keys
		/// </summary>
		public ICollection Keys
		{
			get
			{
				return this.outer.Keys;
			}
		}


		/// <summary>
		/// The value under both keys; null when there is none. Setting adds or replaces it
		/// </summary>
		public object this[object key1, object key2]
		{
			get
			{
				Hashtable inner = this.GetInnerHash(key1);
				return inner == null ? null : inner[key2];
			}

			set
			{
				this.Inner(key1)[key2] = value;
			}
		}
		#endregion


		#region Public Methods
		/// <summary>
		/// Adds a value; throws, as Hashtable.Add does, when both keys already have one
		/// </summary>
		public void Add(object key1, object key2, object value)
		{
			this.Inner(key1).Add(key2, value);
		}


		/// <summary>
		/// True when there is a value under both keys
		/// </summary>
		public bool Contains(object key1, object key2)
		{
			Hashtable inner = this.GetInnerHash(key1);
			return inner != null && inner.Contains(key2);
		}


		/// <summary>
		/// The second keys and values under the first key; null when it has none
		/// </summary>
		public Hashtable GetInnerHash(object key1)
		{
			return (Hashtable)this.outer[key1];
		}
		#endregion


		#region Private Methods
		/// <summary>
		/// The inner table of the first key, made when missing
		/// </summary>
		private Hashtable Inner(object key1)
		{
			Hashtable inner = this.GetInnerHash(key1);
			if (inner == null)
			{
				inner = new Hashtable();
				this.outer.Add(key1, inner);
			}

			return inner;
		}
		#endregion
	}
}
