/*
 * Drives the simulator end to end through Information's shared instance against simulated ANT
 * sticks, and each test inspects the messages written to the stick. Connect chooses the first
 * listed stick and reads the opened ANT_Device out of FeManager's private field. Tests can then
 * read what the library wrote and speak for the module through simulateResponse or
 * simulateConnectionLost. Because the instance and the list of open sticks outlive each test,
 * Dispose puts the shared state back and frees the stick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using ANT_Managed_Library;
using MelmeTec.FEModule;
using Xunit;
using static MelmeTec.FEModule.FeModule;

// The stand-in's sticks and Information's one instance are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FitnessEquipmentSimulator.Tests
{
    // The simulator's jobs, through Information and FeManager on the stand-in's sticks.
    public class SimulatorTests : IDisposable
    {
        private readonly Information info = Information.Instance;
        private ANT_Device stick;

        // Picks the first stick as ConfigPanel does and returns it.
        private ANT_Device Connect()
        {
            info.SetAntDevice(info.GetAntDeviceList()[0]);
            return ConnectedStick();
        }

        private ANT_Device ConnectedStick()
        {
            // The field is declared on FeManager, and reading it from info works because the
            // instance is a FeManager. If m_antDevice is renamed, GetField returns null and this
            // fails only at run time.
            stick = (ANT_Device)typeof(FeManager).GetField("m_antDevice", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(info);
            return stick;
        }

        /// <summary>
        /// Compares whole messages, id byte included, against every write so far, so order and
        /// repeats don't matter.
        /// </summary>
        private static bool Written(ANT_Device device, params byte[] message)
        {
            return device.writtenMessages.Any(m => m.SequenceEqual(message));
        }

        private static byte[] HrPacket(HeartRateConnectMode mode, HeartRateSensorTypes protocol, byte heartRate, ulong id)
        {
            // The layout is message id, connect mode, protocol, heart rate and a fixed byte of
            // -60, then the low six bytes of the id in BitConverter's order, lowest first on
            // little-endian hosts.
            return new byte[] { (byte)FeMessageIds.HrData, (byte)mode, (byte)protocol, heartRate, unchecked((byte)-60) }
                .Concat(BitConverter.GetBytes(id).Take(6)).ToArray();
        }

        /// <summary>
        /// Disposing the stick removes it from the open list, so the next test's ANT_Device
        /// constructor gets stick number 0 again.
        /// </summary>
        public void Dispose()
        {
            info.InUse = false;
            if (info.StatePower)
            {
                info.TogglePower();
            }
            info.FieldID1 = 0;
            info.ReleaseStick();
            info.GfitVersion = "";
            stick?.Dispose();
        }

        [Fact]
        public void ListsTheSticksAndConnectsToTheChosenOne()
        {
            // With two sticks, the serials are 12345000 and 12345001, and the list is expected to
            // end with a "None" entry, which makes three items.
            Environment.SetEnvironmentVariable("ANT_STUB_DEVICES", "2");
            try
            {
                List<string> sticks = info.GetAntDeviceList();
                Assert.Equal(3, sticks.Count);
                Assert.NotEqual(sticks[0], sticks[1]);
                Assert.Equal("None", sticks[2]);

                info.SetAntDevice("None");
                Assert.Equal("", info.GfitVersion);

                sticks = info.GetAntDeviceList();
                Assert.Equal(3, sticks.Count);
                info.SetAntDevice(sticks[1]);
                ANT_Device device = ConnectedStick();
                Assert.Equal(sticks[1], device.getDeviceUSBInfo().printSerialString());
                // The first write after opening must be the channel configuration, and the version
                // string then comes from the stick's reply to the version request.
                Assert.Equal(new byte[] { CommandId, (byte)FeMessageIds.ConfigureChannels, 0x03 }, device.writtenMessages[0]);
                Assert.Equal("STUB 1.0.0", info.GfitVersion);
            }
            finally
            {
                // Clearing the variable makes getNumDetectedUSBDevices fall back to one stick for
                // the tests that follow.
                Environment.SetEnvironmentVariable("ANT_STUB_DEVICES", null);
            }
        }

        [Fact]
        public void ConfiguresTheModule()
        {
            ANT_Device device = Connect();
            // Read before the thresholds change, because each threshold setter is expected to send
            // both values: the first message still carries the old pairing value and the second
            // carries both new ones.
            sbyte pairing = info.RssiThresholdPairing;

            info.FeType = "Trainer";
            info.HrSelectionType = FeManager.HrSelectionOptions.LIST;
            info.RssiThresholdSearching = -70;
            info.RssiThresholdPairing = -40;

            Assert.True(Written(device, CommandId, 0x02, (byte)FeType.BIKE_IN_DOOR));
            Assert.True(Written(device, CommandId, 0x06, (byte)PairingMode.LIST));
            Assert.True(Written(device, CommandId, 0x07, unchecked((byte)-70), (byte)pairing));
            Assert.True(Written(device, CommandId, 0x07, unchecked((byte)-70), unchecked((byte)-40)));
            Assert.Equal("Trainer", info.FeType);
            Assert.Equal(FeManager.HrSelectionOptions.LIST, info.HrSelectionType);
            Assert.Equal(-70, info.RssiThresholdSearching);
            Assert.Equal(-40, info.RssiThresholdPairing);
        }

        [Fact]
        public void AutoConfiguresTheMetricsOfTheEquipmentType()
        {
            ANT_Device device = Connect();
            info.FeType = "Rower";

            info.SendAutoConfigureFieldIds();

            var sent = device.writtenMessages.Skip(device.writtenMessages.Count - 2).ToList();
            // Each entry is a field id and a zero value, with two value bytes for ids of 32 and
            // above and one below. The rower's set is split across the last two messages.
            Assert.Equal(new byte[] { CommandId, 0x04, 32, 0, 0, 33, 0, 0, 2, 0, 44, 0, 0, 45, 0, 0, 46, 0, 0, 3, 0, 4, 0, 5, 0, 48, 0, 0, 49, 0, 0 }, sent[0]);
            Assert.Equal(new byte[] { CommandId, 0x04, 1, 0, 42, 0, 0, 34, 0, 0, 41, 0, 0, 96, 0, 0, 0 }, sent[1]);
        }

        [Fact]
        public void SendsAManualMetricWithTheElapsedTime()
        {
            ANT_Device device = Connect();
            info.ElaspedTime = 0x0102;

            info.FieldID1 = (byte)FeMetricFieldIds.HeartRate;
            info.FieldID1Value = 130;

            // Field 0x20 carries the elapsed time 0x0102 low byte first (0x02, 0x01), ahead of the
            // heart rate field, which is expected as id 2 with one byte.
            Assert.Equal(new byte[] { CommandId, 0x04, 0x20, 0x02, 0x01, 2, 130 }, device.writtenMessages.Last());
        }

        [Fact]
        public void PowersUpRunsAWorkoutAndPowersDown()
        {
            ANT_Device device = Connect();

            info.TogglePower();
            Assert.Equal(StateEvents.Reset, info.State);
            Assert.Equal("Ready", info.GetStateString());

            info.Cadence = byte.MaxValue;
            info.InUse = true;
            Assert.Equal(StateEvents.Start, info.State);
            Assert.Equal("In Use", info.GetStateString());
            Assert.Equal(1, info.Speed);
            // Polls for up to about three seconds (30 × 100 ms) for the background update to
            // change the cadence, and stops early once it does.
            for (int i = 0; i < 30 && info.Cadence == byte.MaxValue; i++)
            {
                Thread.Sleep(100);
            }
            // At the top the simulated cadence turns back down, without wrapping to 0.
            Assert.Equal(byte.MaxValue - 1, info.Cadence);
            for (int i = 0; i < 30 && info.ElaspedTime == 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(info.ElaspedTime > 0);

            info.InUse = false;
            Assert.Equal(StateEvents.Pause, info.State);
            Assert.Equal("Finished", info.GetStateString());

            info.Reset();
            Assert.Equal(StateEvents.Reset, info.State);

            info.TogglePower();
            Assert.Equal(StateEvents.Off, info.State);
            Assert.Equal("Off", info.GetStateString());

            // Each write whose id byte is the set-state message adds its next byte as a state,
            // which gives the full sequence the workout produced.
            var states = device.writtenMessages.Where(m => m[1] == (byte)FeMessageIds.FeSetState).Select(m => (StateEvents)m[2]);
            Assert.Equal(new[] { StateEvents.Reset, StateEvents.Start, StateEvents.Pause, StateEvents.Reset, StateEvents.Off }, states);
        }

        [Fact]
        public void ListsPairsAndClearsHeartRateSensors()
        {
            ANT_Device device = Connect();
            // The sensors arrive out of id order, and the list is expected sorted by id, so
            // sensors[1] is the ANT sensor 0x222222.
            device.simulateResponse(FeResponseId, HrPacket(HeartRateConnectMode.SCAN_RESPONSE, HeartRateSensorTypes.ANT, 70, 0x222222));
            device.simulateResponse(FeResponseId, HrPacket(HeartRateConnectMode.SCAN_RESPONSE, HeartRateSensorTypes.BLE, 80, 0x111111));

            List<HeartRateSensor> sensors = info.PossibleHrSensors;
            Assert.Equal(new ulong[] { 0x111111, 0x222222 }, sensors.Select(s => s.id));

            info.PairToHeartRateSensor(sensors[1]);
            Assert.True(Written(device, CommandId, 0x0A, (byte)Protocol.ANT, 0x22, 0x22, 0x22, 0, 0, 0));
            Assert.Same(sensors[1], info.SelectedHr);

            // A CONNECTED packet for the paired id updates SelectedHr's heart rate on the same
            // object.
            device.simulateResponse(FeResponseId, HrPacket(HeartRateConnectMode.CONNECTED, HeartRateSensorTypes.ANT, 95, 0x222222));
            Assert.Equal(95, info.SelectedHr.heartRate);

            info.ClearSelectedHeartRate();
            Assert.Equal(new byte[] { CommandId, 0x0B }, device.writtenMessages.Last());
            Assert.Null(info.SelectedHr);
        }

        [Fact]
        public void RequestsWaterFlipsAndFollowsTheAttentionFlag()
        {
            ANT_Device device = Connect();

            info.RequestWater = true;
            // Each custom event is its code followed by four zero bytes, which makes the five
            // bytes of data that FeSendCustomEvent requires.
            Assert.Equal(new byte[] { CommandId, 0x05, (byte)CustomEvents.REQUEST_WATER, 0, 0, 0, 0, 0 }, device.writtenMessages.Last());
            info.RequestWater = false;
            Assert.Equal(new byte[] { CommandId, 0x05, (byte)CustomEvents.STOP_REQUEST_WATER, 0, 0, 0, 0, 0 }, device.writtenMessages.Last());
            info.SendFlipCommand();
            Assert.Equal(new byte[] { CommandId, 0x05, (byte)CustomEvents.FLIP, 0, 0, 0, 0, 0 }, device.writtenMessages.Last());

            // Alerts from the module arrive as responses that start with the custom event id: a
            // received alert sets AttentionRequested and an acknowledged one clears it.
            device.simulateResponse(FeResponseId, new byte[] { 0x05, (byte)CustomEvents.ALERT_RECEIVED, 0, 0, 0, 0, 0 });
            Assert.True(info.AttentionRequested);
            device.simulateResponse(FeResponseId, new byte[] { 0x05, (byte)CustomEvents.ALERT_ACKED, 0, 0, 0, 0, 0 });
            Assert.False(info.AttentionRequested);
        }

        [Fact]
        public void LosingTheStickDisconnectsAndStopsWriting()
        {
            ANT_Device device = Connect();
            bool disconnected = false;
            Action listener = () => disconnected = true;
            // The listener is removed in finally, because the shared instance would otherwise keep
            // calling it in later tests.
            info.DeviceDisconnect += listener;
            try
            {
                device.simulateConnectionLost();
                Assert.True(disconnected);

                int written = device.writtenMessages.Count;
                info.FeType = "Treadmill";
                info.SendFlipCommand();
                Assert.Equal(written, device.writtenMessages.Count);
            }
            finally
            {
                info.DeviceDisconnect -= listener;
            }
        }
    }
}
