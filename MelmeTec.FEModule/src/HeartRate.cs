using System;

namespace MelmeTec.FEModule
{
    //
    // Summary:
    //     Contains data about heart rate events.
    public class HeartRate
    {
        //
        // Summary:
        //     Gets or sets the mode in which the sensor was connected.
        public HeartRateConnectMode Mode { get; set; }

        //
        // Summary:
        //     Gets or sets the heart rate sensor type.
        public HeartRateSensorTypes Protocol { get; set; }

        //
        // Summary:
        //     Return whether the device has a friendly name that was found during the scanning
        //     process or not.
        public bool FriendlyNameAvailable { get; set; }

        //
        // Summary:
        //     Gets or sets the calculated heart rate in beats per minute.
        public byte ComputedHeartRate { get; set; }

        //
        // Summary:
        //     Gets or sets the received signal strength indicator.
        public sbyte Rssi { get; set; }

        //
        // Summary:
        //     Gets or sets the ID of the heart rate sensor.
        public ulong ID { get; set; }

        //
        // Summary:
        //     Gets or sets the R-R interval in milliseconds.
        public ushort RrInterval { get; set; }

        //
        // Summary:
        //     Gets or sets the battery status indicator.
        public byte BatteryStatus { get; set; }

        //
        // Summary:
        //     Gets the sensor friendly name.
        public string FriendlyName { get; set; }

        //
        // Summary:
        //     Return the time at which the data was received.
        public DateTime ReceivedTime { get; set; }

        //
        // Summary:
        //     If you decided to keep the raw packet you can access it with this method.
        public byte[] RawPacket { get; set; }
    }
}
