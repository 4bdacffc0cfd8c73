/*
 * Stand-in for the ANT managed library's ANT_Common: counts the simulated ANT USB sticks.
 */
using System;

namespace ANT_Managed_Library
{
    public static class ANT_Common
    {
        //
        // Summary:
        //     The number of sticks attached: ANT_STUB_DEVICES, else 1.
        public static int getNumDetectedUSBDevices()
        {
            int count;
            if (Int32.TryParse(Environment.GetEnvironmentVariable("ANT_STUB_DEVICES"), out count))
            {
                return count;
            }
            return 1;
        }

        //
        // Summary:
        //     There is nothing to log in the stand-in.
        public static void enableDebugLogs()
        {
        }
    }
}
