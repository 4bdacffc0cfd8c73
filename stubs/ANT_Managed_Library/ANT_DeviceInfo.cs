/*
 * Stand-in for the ANT managed library's ANT_DeviceInfo: the USB information of a simulated stick.
 */
namespace ANT_Managed_Library
{
    public class ANT_DeviceInfo
    {
        private readonly string serial;

        public ANT_DeviceInfo(string serial)
        {
            this.serial = serial;
        }

        public string printSerialString()
        {
            return serial;
        }
    }
}
