using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Set Heart Rate Pairing Mode")]
    //
    // Summary:
    //     Fitness Equipment command for setting the HR pairing mode.
    public class HrConfigurePairingMode : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.HrConfigurePairingMode; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 2; } }

        //
        // Summary:
        //     Gets or sets the mode.
        [DisplayName("Pairing Mode")]
        public FeModule.PairingMode Mode {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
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
            txBuffer[1] = (byte)mode;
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
            Mode = (FeModule.PairingMode)rxBuffer[1];
        }

        private FeModule.PairingMode mode;
    }
}
