using System.Dynamic;

namespace Shared.Storage.Reporting
{
    /// <summary>A group list as the report tables of a database keep it, with its groups' ids in their order.</summary>
    public class ReportGroupList
    {
        public int GroupListId { get; set; }
        public byte ReportGroupType { get; set; }
        public string KeyHash { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public bool? IsBillable { get; set; }
        public int? CommonId { get; set; }
        public string SourceId { get; set; }
        public int[] GroupIds { get; set; }
        public RandomSequence CurrentChangeId { get; set; }
        public ExpandoObject Other { get; set; }
    }
}
