using System.ComponentModel;

namespace MelmeTec.FEModule
{
    /// <summary>
    /// Sets the FE equipment type.
    /// </summary>
    [DisplayName("Set Equipment Type Command")]
    public class FeSetEquipmentType : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.FeSetEquipmentType; } }


        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 2; } }

        /// <summary>
        /// Gets or sets the type of the FE.
        /// </summary>
        /// <value>
        /// The type of the FE.
        /// </value>
        [DisplayName("Fitness Equipment Type")]
        public FeModule.FeType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }

        }


        //
        // Summary:
        //     Encodes the specified byte array with the contents of this FeSetEquipmentType command
        //     message.
        //
        // Parameters:
        //   txBuffer:
        //     Byte array where this PCFE command/response is encoded to. The length of the
        //     array must be at least as long as the value returned by the 'MessageLength' property.
        public override void Encode(byte[] txBuffer)
        {
            // FeMessageId should be interpreted as the command Id when this message is encoded/sent
            base.Encode(txBuffer);
            txBuffer[1] = (byte)Type;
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
            Type = (FeModule.FeType)rxBuffer[1];
        }
        public FeSetEquipmentType() { }

        private FeModule.FeType type;
    }
}
