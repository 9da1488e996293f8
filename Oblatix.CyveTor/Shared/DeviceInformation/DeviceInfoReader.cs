/*
 * An empty implementation of the device reader interface, with no members.
 */
namespace Oblatix.CyveTor.Shared.DeviceInformation
{
    public class DeviceInfoReader : IDeviceInfoReader
    {
    }
}
