using System;
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Set Heart Rate Channel ID")]
    //
    // Summary:
    //     Fitness Equipment command for setting the HR channel ID.
    public class HrSetDeviceId : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.HrSetDeviceId; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 8; } }

        //
        // Summary:
        //     Gets or sets the protocol type.
        [DisplayName("Protocol")]
        public FeModule.Protocol Protocol {
            get
            {
                return protocol;
            }
            set
            {
                protocol = value;
            }
        }

        //
        // Summary:
        //     Gets or sets the 48-bit ANT device ID.
        [DisplayName("Device ID")]
        public ulong DeviceId {
            get
            {
                return deviceId;
            }
            set
            {
                deviceId = value;
            }
        }


        //
        // Summary:
        //     Encodes the specified byte array with the contents of this PCFE command/response.
        //
        // Parameters:
        //   txBuffer:
        //     Byte array where this PCFE command/response is encoded to. The length of the
        //     array must be at least as long as the value returned by the 'MessageLength' property.
        public override void Encode(byte[] txBuffer)
        {
            base.Encode(txBuffer);
            txBuffer[1] = (byte)protocol;
            byte[] data = BitConverter.GetBytes(deviceId);
            txBuffer[2] = data[0];
            txBuffer[3] = data[1];
            txBuffer[4] = data[2];
            txBuffer[5] = data[3];
            txBuffer[6] = data[4];
            txBuffer[7] = data[5];
        }

        //
        // Summary:
        //     Decodes the specified byte array and sets the values of this fitness equipment
        //     command/response.
        //
        // Parameters:
        //   rxBuffer:
        //     Byte array to be decoded.
        public override void Decode(byte[] rxBuffer)
        {
            Protocol = (FeModule.Protocol)rxBuffer[1];
            DeviceId = (ulong)rxBuffer[2] | (ulong)rxBuffer[3] << 8 | (ulong)rxBuffer[4] << 16 | (ulong)rxBuffer[5] << 24 | (ulong)rxBuffer[6] << 32 | (ulong)rxBuffer[7] << 40;
        }

        private ulong deviceId;
        private FeModule.Protocol protocol;
    }
}
