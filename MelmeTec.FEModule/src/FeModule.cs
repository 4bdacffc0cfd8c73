/*
 * Talks to a fitness equipment module over an ANT device with raw messages: commands go out under
 * message id 0xF0 and the module replies under 0xF1. Each command is encoded into a byte buffer
 * and passed to exchange, which holds a lock, records the awaited command id, writes the buffer
 * and blocks up to one second for the answer. DeviceResponse, attached to the device in the
 * constructor, sorts incoming 0xF1 messages by their first byte: command answers and version
 * replies wake the waiting caller, while custom events and heart rate packets are raised as
 * events. The constructor configures the channels and throws if the module doesn't accept that.
 */
using System;
using System.Threading;
using ANT_Managed_Library;

namespace MelmeTec.FEModule
{
    //
    // Summary:
    //     Host side of the fitness equipment module: sends the FE commands through an ANT device
    //     and reads the module's answers and messages back.
    public class FeModule
    {
        public enum FeMessageIds : byte
        {
            ConfigureChannels = 0x01,
            FeSetEquipmentType = 0x02,
            FeSetState = 0x03,
            FeSetFeMetrics = 0x04,
            FeSendCustomEvent = 0x05,
            HrConfigurePairingMode = 0x06,
            HrConfigureRssiThresholds = 0x07,
            HrConnectionRetryTimeout = 0x08,
            HrConfigureScanTimeout = 0x09,
            HrSetDeviceId = 0x0A,
            HrDisconnect = 0x0B,
            HrData = 0x0C,
            Version = 0x0D
        }

        public enum FeType : byte { TREADMILL = 19, ELLIPTICAL = 20, ROWER = 22, CLIMBER = 23, BIKE_IN_DOOR = 25 }

        public enum PairingMode : byte { PROXIMITY = 0, LIST = 1 }

        public enum Protocol : byte { ANT = 0, BLE = 1 }

        public enum CustomEvents : byte { REQUEST_WATER = 1, STOP_REQUEST_WATER = 2, FLIP = 3, ALERT_RECEIVED = 4, ALERT_ACKED = 5 }

        /// <summary>
        /// READY and IDLE are aliases of Reset, and INUSE of Start, so they encode to the same
        /// byte.
        /// </summary>
        public enum StateEvents : byte { Off = 1, Reset = 2, Start = 3, Pause = 4, READY = Reset, IDLE = Reset, INUSE = Start }

        public enum ResponseCode : byte { SUCCESS = 0, FAILED = 1 }

        public enum FeMetricFieldIds : byte
        {
            None = 0,
            Cadence = 1,
            HeartRate = 2,
            MetabolicEquivalent = 3,
            EnergyPerMinute = 4,
            ResistanceLevel = 5,
            ElapsedTime = 32,
            RemainingTime = 33,
            Speed = 34,
            StepRate = 35,
            NegativeElevationGain = 36,
            PositiveElevationGain = 37,
            StepCount = 38,
            StrideCount = 39,
            Floors = 40,
            StrokeCount = 41,
            Power = 42,
            AccumulatedPower = 43,
            TotalEnergy = 44,
            EnergyPerHour = 45,
            AverageSpeed = 46,
            Inclination = 47,
            AverageCadence = 48,
            AveragePower = 49,
            AverageStepRate = 50,
            Distance = 96
        }

        public class StateCommandResponse
        {
            public ResponseCode Code { get; set; }
        }

        public class ChipNotFECapableException : Exception
        {
        }

        // ANT message id the host sends FE messages with, and the one the module answers with.
        public const byte CommandId = 0xF0;
        public const byte FeResponseId = 0xF1;

        /// <summary>
        /// Initial thresholds FeManager uses before any RSSI setter runs.
        /// </summary>
        public const sbyte DefaultSearchingRssi = -80;
        public const sbyte DefaultPairingRssi = -50;

        private const int ResponseTimeout = 1000; // milliseconds

        public event Action<CustomEvents> CustomEventReceived = delegate { };
        public event Action<HeartRate> HrPacketReceived = delegate { };

        //
        // Summary:
        //     Subscribes to the device and turns on the ANT and BLE FE channels.
        //
        // Exceptions:
        //   ChipNotFECapableException:
        //     The module didn't answer the channel configuration with SUCCESS.
        public FeModule(ANT_Device device)
        {
            this.device = device;
            // Subscribed before the first command so its answer, which can arrive on the device's
            // thread, isn't missed.
            device.deviceResponse += DeviceResponse;
            try
            {
                var channels = new ConfigureChannels() { AntFitnessEquipmentTx = true, BlePeripheralFitnessEquipmentTx = true };
                if (sendCommand(channels).Code == ResponseCode.SUCCESS)
                {
                    return;
                }
            }
            catch (TimeoutException)
            {
            }
            // Reached on a non-SUCCESS code or a timeout; other exceptions from the write pass
            // through unchanged.
            throw new ChipNotFECapableException();
        }

        public StateCommandResponse setEquipmentType(FeType type)
        {
            return sendCommand(new FeSetEquipmentType() { Type = type });
        }

        public StateCommandResponse sendHrConfigurePairingMode(PairingMode mode)
        {
            return sendCommand(new HrConfigurePairingMode() { Mode = mode });
        }

        public StateCommandResponse sendHrConfigureRssiThresholds(sbyte searching, sbyte pairing)
        {
            return sendCommand(new HrConfigureRssiThresholds() { SearchTreshold = searching, PairTreshold = pairing });
        }

        public StateCommandResponse sendCustomEvent(CustomEvents evt)
        {
            // The event is sent with a zero-filled payload of FeSendCustomEvent.CustomDataLength
            // bytes.
            return sendCommand(new FeSendCustomEvent() { OpCode = (byte)evt, CustomData = new byte[FeSendCustomEvent.CustomDataLength] });
        }

        public StateCommandResponse sendFeMetrics(FeSetFeMetrics metrics)
        {
            return sendCommand(metrics);
        }

        public StateCommandResponse sendHrSetDeviceId(HrSetDeviceId id)
        {
            return sendCommand(id);
        }

        public StateCommandResponse sendHrDisconnectCommand()
        {
            return sendCommand(new HrDisconnectCommand());
        }

        public StateCommandResponse sendFeSetStateCommand(StateEvents state)
        {
            // Built by hand rather than through FeCommand: two bytes, message id then state, e.g.
            // Start gives {0x03, 0x03}.
            return sendMessage(FeMessageIds.FeSetState, new byte[] { (byte)FeMessageIds.FeSetState, (byte)state });
        }

        public VersionCommand sendVersionRequest()
        {
            var request = new FeRequest() { Command = FeMessageIds.Version };
            byte[] txBuffer = new byte[request.MessageLength];
            request.Encode(txBuffer);
            var version = new VersionCommand();
            // Throws TimeoutException if no version reply arrives within ResponseTimeout.
            version.Decode(exchange(FeMessageIds.Version, txBuffer));
            return version;
        }

        /// <summary>
        /// Encodes the command into a buffer of its MessageLength and sends it under its own
        /// FeMessageId, so the answer is matched to that id.
        /// </summary>
        private StateCommandResponse sendCommand(FeCommand command)
        {
            byte[] txBuffer = new byte[command.MessageLength];
            command.Encode(txBuffer);
            return sendMessage(command.FeMessageId, txBuffer);
        }

        // The answer is FeRequest's layout followed by the response code.
        private StateCommandResponse sendMessage(FeMessageIds id, byte[] txBuffer)
        {
            return new StateCommandResponse() { Code = (ResponseCode)exchange(id, txBuffer)[3] };
        }

        //
        // Summary:
        //     Writes one message and waits for the module's answer to it. One message at a time:
        //     the answer may come before the write returns or later on the device's thread.
        private byte[] exchange(FeMessageIds id, byte[] txBuffer)
        {
            // Serializes callers so only one command is outstanding; answer and awaited are shared
            // with the device's thread.
            lock (commandLock)
            {
                answer = null;
                awaited = id;
                // Cleared before the write, because resetting after it could erase the signal of
                // an answer that arrived during the write.
                answered.Reset();
                device.writeRawMessageToDevice(CommandId, txBuffer);
                // Waits ResponseTimeout, 1000 ms; on timeout the caller gets a TimeoutException
                // instead of a buffer.
                if (!answered.WaitOne(ResponseTimeout))
                {
                    throw new TimeoutException("No answer from the FE module to " + id);
                }
                return answer;
            }
        }

        /// <summary>
        /// Runs for every response the device reports; anything not under FeResponseId is ignored.
        /// </summary>
        private void DeviceResponse(ANT_Response response)
        {
            if (response.responseID != FeResponseId)
            {
                return;
            }
            byte[] rxBuffer = response.messageContents;
            switch (rxBuffer[0])
            {
                // A generic answer whose FeRequest fields name the command it belongs to.
                case FeResponseId:
                    var request = new FeRequest();
                    request.Decode(rxBuffer);
                    Answer(request.Command, rxBuffer);
                    break;
                case (byte)FeMessageIds.Version:
                    Answer(FeMessageIds.Version, rxBuffer);
                    break;
                case (byte)FeMessageIds.FeSendCustomEvent:
                    var customEvent = new FeSendCustomEvent();
                    customEvent.Decode(rxBuffer);
                    CustomEventReceived((CustomEvents)customEvent.OpCode);
                    break;
                // Bytes 1 to 4 hold mode, protocol, heart rate and a signed RSSI; bytes 5 to 10
                // form the 48-bit ID low byte first, e.g. 01 02 00 00 00 00 gives 0x0201 = 513.
                case (byte)FeMessageIds.HrData:
                    HrPacketReceived(new HeartRate()
                    {
                        Mode = (HeartRateConnectMode)rxBuffer[1],
                        Protocol = (HeartRateSensorTypes)rxBuffer[2],
                        ComputedHeartRate = rxBuffer[3],
                        Rssi = (sbyte)rxBuffer[4],
                        ID = (ulong)rxBuffer[5] | (ulong)rxBuffer[6] << 8 | (ulong)rxBuffer[7] << 16 | (ulong)rxBuffer[8] << 24 | (ulong)rxBuffer[9] << 32 | (ulong)rxBuffer[10] << 40,
                        RawPacket = rxBuffer,
                        ReceivedTime = DateTime.Now
                    });
                    break;
            }
        }

        /// <summary>
        /// Only the awaited id wakes the caller; answers for any other id are dropped.
        /// </summary>
        private void Answer(FeMessageIds id, byte[] rxBuffer)
        {
            if (id == awaited)
            {
                answer = rxBuffer;
                answered.Set();
            }
        }

        private readonly ANT_Device device;
        private readonly object commandLock = new object();
        private readonly ManualResetEvent answered = new ManualResetEvent(false);
        /// <summary>
        /// Volatile because the device's thread writes it and the calling thread reads it after the
        /// wait.
        /// </summary>
        private volatile byte[] answer;
        private FeMessageIds awaited;
    }
}
