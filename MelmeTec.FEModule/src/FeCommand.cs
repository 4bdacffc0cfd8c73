using System;
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    public abstract class FeCommand
    {
        //
        // Summary:
        //     Gets the fitness equipment message identifier associated with this command or
        //     response.
        [DisplayName("FE Message ID")]
        public abstract FeModule.FeMessageIds FeMessageId { get; }

        //
        // Summary:
        //     Gets the length of PCFE byte array when encoded.
        [DisplayName("Message Length")]
        public abstract byte MessageLength { get; }

        //
        // Summary:
        //     Encodes the specified byte array with the contents of this PCFE command/response.
        //
        // Parameters:
        //   txBuffer:
        //     Byte array where this PCFE command/response is encoded to. The length of the
        //     array must be at least as long as the value returned by the 'MessageLength' property.
        public virtual void Encode(byte[] txBuffer)
        {
            txBuffer[0] = (byte)FeMessageId;
        }

        //
        // Summary:
        //     Decodes the specified byte array and sets the values of this fitness equipment
        //     command/response.
        //
        // Parameters:
        //   rxBuffer:
        //     Byte array to be decoded.
        public abstract void Decode(byte[] rxBuffer);
    }
}
