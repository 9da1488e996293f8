namespace Oblatix.CyveTor.Client.Views
{
    /// <summary>The button a window was closed with.</summary>
    public enum MessageButtons
    {
        Ok,
        Cancel,
        Yes,
        No
    }
}
