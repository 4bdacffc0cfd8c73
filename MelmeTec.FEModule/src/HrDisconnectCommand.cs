using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Disconnect Command")]
    //
    // Summary:
    //     Fitness Equipment command for sending a HR disconnect command.
    public class HrDisconnectCommand : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.HrDisconnect; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 1; } }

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
        }
    }
}
