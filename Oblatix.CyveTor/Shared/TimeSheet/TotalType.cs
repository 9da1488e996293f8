namespace Oblatix.CyveTor.Shared.TimeSheet
{
    /// <summary>What a time sheet totals by; kept as its number.</summary>
    public enum TotalType
    {
    }
}
