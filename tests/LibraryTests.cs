/*
 * Checks the FE library against the simulated ANT stick. Each command must put its id first and
 * survive an encode, decode and re-encode round trip, and requests and metrics must match fixed
 * byte layouts. A module must refuse a silent stick and time out once answers stop. The last tests
 * cover how sensor ids print and the property names KeyValue reports.
 */
using System;
using System.Collections.Generic;
using ANT_Managed_Library;
using MelmeTec.FEModule;
using Xunit;
using static MelmeTec.FEModule.FeModule;

namespace FitnessEquipmentSimulator.Tests
{
    // The library's commands and the rules the simulator's jobs rest on.
    public class LibraryTests
    {
        /// <summary>
        /// Most entries set fields to non-default values, so a field that Decode skips shows up as
        /// a mismatch on re-encoding. Activator.CreateInstance needs a public parameterless
        /// constructor on every listed type.
        /// </summary>
        public static TheoryData<FeCommand> Commands = new TheoryData<FeCommand>
        {
            new ConfigureChannels() { BlePeripheralFitnessEquipmentTx = true },
            new FeSendCustomEvent() { OpCode = 3, CustomData = new byte[] { 1, 2, 3, 4, 5 } },
            new FeSetEquipmentType() { Type = FeType.ROWER },
            new HrConfigureConnectionTimeout() { Timeout = 30 },
            new HrConfigureInUseScanTimeout() { Timeout = 12 },
            new HrConfigurePairingMode() { Mode = PairingMode.LIST },
            new HrConfigureRssiThresholds() { SearchTreshold = -80, PairTreshold = -50 },
            new HrDisconnectCommand(),
            new HrSetDeviceId() { Protocol = Protocol.BLE, DeviceId = 0xAABBCCDDEEFF },
            new VersionCommand() { Version = "1.2.3" },
        };

        [Theory]
        [MemberData(nameof(Commands))]
        public void CommandEncodesItsIdAndDecodesItsOwnValues(FeCommand command)
        {
            byte[] encoded = new byte[command.MessageLength];
            command.Encode(encoded);
            Assert.Equal((byte)command.FeMessageId, encoded[0]);

            // A fresh instance of the same type starts from defaults, so only what Decode reads
            // back from the bytes can make the second encoding equal the first.
            var decoded = (FeCommand)Activator.CreateInstance(command.GetType());
            decoded.Decode(encoded);
            byte[] again = new byte[decoded.MessageLength];
            decoded.Encode(again);
            Assert.Equal(encoded, again);
        }

        [Fact]
        public void RequestEncodesItsLayoutAndDecodesItsCommand()
        {
            // The three bytes are the response id, the command id and the requested message id,
            // the same layout the simulated stick looks for when it answers a version request.
            byte[] encoded = new byte[3];
            new FeRequest() { Command = FeMessageIds.HrData }.Encode(encoded);
            Assert.Equal(new byte[] { FeResponseId, CommandId, (byte)FeMessageIds.HrData }, encoded);

            var decoded = new FeRequest();
            decoded.Decode(encoded);
            Assert.Equal(FeMessageIds.HrData, decoded.Command);
        }

        /// <summary>
        /// The value 0x123456 is expected low byte first and cut to a width set by the field id:
        /// one byte up to 31, two from 32, three at 96, and for field 0 nothing at all, not even
        /// the id.
        /// </summary>
        [Theory]
        [InlineData(0, new byte[] { 0x04 })]
        [InlineData(31, new byte[] { 0x04, 31, 0x56 })]
        [InlineData(32, new byte[] { 0x04, 32, 0x56, 0x34 })]
        [InlineData(96, new byte[] { 0x04, 96, 0x56, 0x34, 0x12 })]
        public void MetricsCarryTheBytesOfTheirFieldIdRange(byte fieldId, byte[] expected)
        {
            var metrics = new FeSetFeMetrics();
            metrics.AddFEMetric(fieldId, 0x123456);

            byte[] encoded = new byte[metrics.MessageLength];
            metrics.Encode(encoded);
            Assert.Equal(expected, encoded);
        }

        [Fact]
        public void CustomEventRefusesDataThatIsNotFiveBytes()
        {
            Assert.Throws<ArgumentException>(() => new FeSendCustomEvent() { CustomData = new byte[4] });
        }

        [Fact]
        public void ModuleOnAStickThatDoesNotAnswerIsNotFeCapable()
        {
            using (var stick = new ANT_Device())
            {
                stick.simulateConnectionLost();
                Assert.Throws<ChipNotFECapableException>(() => new FeModule(stick));
            }
        }

        [Fact]
        public void CommandWithoutAnAnswerTimesOut()
        {
            using (var stick = new ANT_Device())
            {
                // The module is built while the stick still answers, so only the command sent
                // after the loss goes unanswered.
                var fe = new FeModule(stick);
                stick.simulateConnectionLost();
                Assert.Throws<TimeoutException>(() => fe.sendHrDisconnectCommand());
            }
        }

        /// <summary>
        /// A BLE id is expected to show all eight bytes of the ulong in hex, lowest byte first and
        /// colon-separated, so the two unused top bytes appear as 00.
        /// </summary>
        [Theory]
        [InlineData(HeartRateSensorTypes.ANT, 0x123456UL, "78934")]
        [InlineData(HeartRateSensorTypes.BLE, 0xAABBCCDDEEFFUL, "FF:EE:DD:CC:BB:AA:00:00")]
        public void SensorIdStringFollowsItsProtocol(HeartRateSensorTypes protocol, ulong id, string expected)
        {
            var sensor = new HeartRateSensor(new HeartRate() { Protocol = protocol, ID = id, RawPacket = new byte[0] });
            Assert.Equal(expected, sensor.idString);
        }

        [Fact]
        public void KeyValueRaisesPropertyChangedWithThePropertyName()
        {
            // Setting Key and then Value must report exactly those names, in that order.
            var names = new List<string>();
            var keyValue = new KeyValue();
            keyValue.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            keyValue.Key = 3;
            keyValue.Value = 500;
            Assert.Equal(new[] { "Key", "Value" }, names);
        }
    }
}
