using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Version Command")]
    //
    // Summary:
    //     The host can use Fitness Equipment - Specific Command / Response Message IDs to
    //     control the operating mode of the ANT connection or so the Host can query the
    //     state of the ANT connection. The host can assume ownership of the ANT connection
    //     by sending configuration commands like assigning the channel and setting the
    //     channel ID. The host can also query stored information related to the ANT connection
    //     like the main ANT ID. The host can access other network services through the Request
    //     data page and can use Custom Event Control Command to send data page encoded messages
    //     to the FE for various types of FE Control.
    //
    // Remarks:
    //     Fitness Equipment Specific Command/Response messaging creates a common interface for
    //     Hosts to control and retrieve status from Fitness Equipment.
    public class VersionCommand : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.Version; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 12; } }

        //
        // Summary:
        //     Gets or sets the fitness equipment version.
        [DisplayName("Version")]
        public string Version {
            get
            {
                return version;
            }
            set
            {
                version = value;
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
            for (int i = 0; i < version.Length; i++)
            {
                txBuffer[i + 1] = (byte)version[i];
            }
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
            Version = "";
            for (int i = 1; i < rxBuffer.Length; i++)
            {
                Version += (char)rxBuffer[i];
            }
        }

        private string version = "";
    }
}
