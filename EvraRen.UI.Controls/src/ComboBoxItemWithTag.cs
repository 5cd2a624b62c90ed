/*
 * Pairs a display string with an arbitrary object for list controls, which show it through
 * ToString.
 */
namespace EvraRen.UI.Controls
{
	public class ComboBoxItemWithTag
	{
		public ComboBoxItemWithTag(string description, object tag)
		{
			Description = description;
			Tag = tag;
		}

		public string Description { get; set; }

		public object Tag { get; set; }

		public override string ToString()
		{
			return Description;
		}

		/// <summary>
		/// Equality and hashing use Description only, so items with the same text but different
		/// Tags count as equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var cbi = obj as ComboBoxItemWithTag;
			if (cbi == null)
			{
				return false;
			}

			return cbi.Description == Description;
		}

		public override int GetHashCode()
		{
			return Description != null ? Description.GetHashCode() : 0;
		}
	}
}
