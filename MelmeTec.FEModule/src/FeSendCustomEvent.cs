using System;
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Send Custom Event Command")]
    public class FeSendCustomEvent : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.FeSendCustomEvent; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 7; } }

        //
        // Summary:
        //     Gets or sets the op code of fitness equipment command to be encoded.
        [DisplayName("Op Code")]
        public byte OpCode { get; set; }

        //
        // Summary:
        //     Gets or sets the 5-byte fitness equipment command payload to be encoded.
        [DisplayName("Custom Data")]
        public byte[] CustomData {
            get
            {
                return customData;
            }
            set
            {
                if (value.Length != CustomDataLength)
                {
                    throw new System.ArgumentException("Custom Data field should be exactly " + CustomDataLength.ToString() + " bytes in length");
                }
                else
                {
                    customData = value;
                }
            }
        }

        //
        // Summary:
        //     Encodes the specified byte array with the contents of FeSendCustomEvent command
        //     message.
        //
        // Parameters:
        //   txBuffer:
        //     Byte array where this PCFE command/response is encoded to. The length of the
        //     array must be at least as long as the value returned by the 'MessageLength' property.
        public override void Encode(byte[] txBuffer)
        {
            base.Encode(txBuffer);
            txBuffer[1] = OpCode;
            Array.Copy(CustomData, 0, txBuffer, 2, CustomDataLength);
        }

        //
        // Summary:
        //     Decodes the specified byte array and sets the values of these fitness equipment
        //     command/response.
        //
        // Parameters:
        //   rxBuffer:
        //     Byte array to be decoded.
        public override void Decode(byte[] rxBuffer)
        {
            OpCode = rxBuffer[1];
            customData = new byte[CustomDataLength];
            Array.Copy(rxBuffer, 2, CustomData, 0, CustomDataLength);
        }

        private byte[] customData;
        public const byte CustomDataLength = 5;
    }
}
