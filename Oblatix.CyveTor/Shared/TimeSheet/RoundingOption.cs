namespace Oblatix.CyveTor.Shared.TimeSheet
{
    /// <summary>How a time sheet rounds its durations; kept as its number.</summary>
    public enum RoundingOption
    {
    }
}
