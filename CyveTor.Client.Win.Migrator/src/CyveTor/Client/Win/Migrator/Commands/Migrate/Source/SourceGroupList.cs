/*
 * Immutable description of a group list: an id, a nullable color and the ids of its member groups.
 * The second constructor also sets the key, name, list order and a system flag, and turns a color
 * string into an RGB value.
 */
using Oblatix.CyveTor.Shared.Helpers;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public class SourceGroupList
	{
		readonly int _GroupListId;
		readonly bool _DeleteWhenNotUsed;
		/// <summary>
		/// Null means that no color is set, unlike SourceGroup, which uses 0.
		/// </summary>
		readonly int? _Color;
		readonly int[] _GroupIds;

		public int GroupListId
		{
			get { return _GroupListId; }
		}

		public bool DeleteWhenNotUsed
		{
			get { return _DeleteWhenNotUsed; }
		}

		public int? Color
		{
			get { return _Color; }
		}

		public int[] GroupIds
		{
			get { return _GroupIds; }
		}

		public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
		{
			_GroupListId = groupListId;
			_DeleteWhenNotUsed = deleteWhenNotUsed;
			_Color = color;
			// The array is kept by reference, so later changes to the caller's array show through
			// GroupIds.
			_GroupIds = groupIds;
		}

		public string Key { get; }
		public string Name { get; }
		public int OrderInList { get; }
		public bool IsSystem { get; }
		public int? ParentGroupListId { get; }

		/// <summary>
		/// A null or empty color gives a null Color instead of 0. DeleteWhenNotUsed is always false
		/// along this path.
		/// </summary>
		public SourceGroupList(int groupListId, string key, string name, int orderInList, string color, bool isSystem, int[] groupIds)
			: this(groupListId, false, string.IsNullOrEmpty(color) ? (int?)null : ColorHelper.ToRgb(color), groupIds)
		{
			Key = key;
			Name = name;
			OrderInList = orderInList;
			IsSystem = isSystem;
		}
	}
}
