namespace MelmeTec.FEModule
{
    //
    // Summary:
    //     Radio protocol of a heart rate sensor.
    public enum HeartRateSensorTypes { ANT = 0, BLE = 1 };

    //
    // Summary:
    //     Whether a heart rate packet is a scan response or the connected sensor's data.
    public enum HeartRateConnectMode { SCAN_RESPONSE = 0, CONNECTED = 1 };
}
