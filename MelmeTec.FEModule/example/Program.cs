// Drives a fitness equipment module on the first ANT stick, as a caller of the library does:
//   dotnet run --project MelmeTec.FEModule/example -- [equipment type] [heart rate]
using System;
using ANT_Managed_Library;
using MelmeTec.FEModule;

class Program
{
    static void Main(string[] args)
    {
        // The first argument must name an FeType member exactly, such as ROWER, or Enum.Parse
        // throws; with no arguments an indoor bike with heart rate 0 is simulated.
        var type = args.Length > 0 ? (FeModule.FeType)Enum.Parse(typeof(FeModule.FeType), args[0]) : FeModule.FeType.BIKE_IN_DOOR;
        byte heartRate = args.Length > 1 ? byte.Parse(args[1]) : (byte)0;

        // The using block disposes the device on every exit, including exceptions such as
        // ChipNotFECapableException from FeModule's constructor.
        using (var device = new ANT_Device())
        {
            var fe = new FeModule(device);
            Console.WriteLine("Version: " + fe.sendVersionRequest().Version);

            Print("setEquipmentType " + type, fe.setEquipmentType(type));
            // Reset is sent before Start, then one metric set with elapsed time 0 and the given
            // heart rate.
            Print("sendFeSetStateCommand Reset", fe.sendFeSetStateCommand(FeModule.StateEvents.Reset));
            Print("sendFeSetStateCommand Start", fe.sendFeSetStateCommand(FeModule.StateEvents.Start));

            var metrics = new FeSetFeMetrics();
            metrics.AddFEMetric((byte)FeModule.FeMetricFieldIds.ElapsedTime, 0);
            metrics.AddFEMetric((byte)FeModule.FeMetricFieldIds.HeartRate, heartRate);
            Print("sendFeMetrics", fe.sendFeMetrics(metrics));
        }
    }

    static void Print(string command, FeModule.StateCommandResponse response)
    {
        Console.WriteLine(command + ": " + response.Code);
    }
}
