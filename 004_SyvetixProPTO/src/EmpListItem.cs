using System;

namespace Syvetix.ProPTO
{
	/// <summary>
	/// A list entry pairing an id (employee, class, pay code, PTO type or date id) with a display
	/// name. Two items are equal when their ids are, so ArrayList.Contains and Remove find an item
	/// by id, and Sort orders by id. ID and Name are properties so that list and combo boxes can
	/// bind them through ValueMember and DisplayMember.
	/// </summary>
	public class EmpListItem : IComparable
	{
		private string id;
		private string name;

		public EmpListItem(string id) : this(id, null)
		{
		}

		public EmpListItem(string id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public string ID
		{
			get { return id; }
		}

		/// <summary>
		/// The name given, or the id when none was.
		/// </summary>
		public string Name
		{
			get { return (name == null || name == string.Empty) ? id : name; }
		}

		/// <summary>
		/// "ID - Name" for list boxes without a DisplayMember, or just the id when there is no
		/// name.
		/// </summary>
		public override string ToString()
		{
			if (name == null || name == string.Empty)
				return id;
			return id + " - " + name;
		}

		public override bool Equals(object obj)
		{
			EmpListItem other = obj as EmpListItem;
			if (other == null)
				return false;
			return string.Equals(this.id, other.id);
		}

		public override int GetHashCode()
		{
			return id == null ? 0 : id.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			EmpListItem other = obj as EmpListItem;
			if (other == null)
				return 1;
			return string.Compare(this.id, other.id, StringComparison.Ordinal);
		}
	}
}
