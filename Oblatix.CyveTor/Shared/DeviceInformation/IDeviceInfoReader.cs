namespace Oblatix.CyveTor.Shared.DeviceInformation
{
    /// <summary>What is known of the device the program runs on; the migration asks nothing of it yet.</summary>
    public interface IDeviceInfoReader
    {
    }
}
