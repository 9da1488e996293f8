namespace Oblatix.CyveTor.Client.Main.Plugins
{
    /// <summary>Where in the day view a command is offered.</summary>
    public enum TimelineCommandLocation
    {
        Background,
        ItemBackground,
        Item,
        ItemLabel,
        Title,
        Search,
        SummaryItem
    }
}
