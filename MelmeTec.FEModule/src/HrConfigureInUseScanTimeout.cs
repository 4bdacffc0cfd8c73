using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Set Heart Rate Scan Timeout")]
    //
    // Summary:
    //     Fitness Equipment command for setting the HR scan timeout.
    public class HrConfigureInUseScanTimeout : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.HrConfigureScanTimeout; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 2; } }

        //
        // Summary:
        //     Gets or sets the timeout.
        [DisplayName("Scan Timeout")]
        public byte Timeout {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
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
            txBuffer[1] = timeout;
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
            Timeout = rxBuffer[1];
        }

        private byte timeout;
    }
}
