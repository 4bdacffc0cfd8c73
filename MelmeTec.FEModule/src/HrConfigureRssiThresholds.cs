using System.ComponentModel;

namespace MelmeTec.FEModule
{
    [DisplayName("Set Pairing Proximity")]
    //
    // Summary:
    //     FitnessEquipment command for setting the heart rate proximity (Rssi) threshold.
    public class HrConfigureRssiThresholds : FeCommand
    {

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.HrConfigureRssiThresholds; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { return 3; } }

        //
        // Summary:
        //     Gets or sets the searching proximity threshold.
        [DisplayName("Searching Threshold")]

        public sbyte SearchTreshold {
            get
            {
                return searchThreshold;
            }
            set
            {
                searchThreshold = value;
            }
        }

        //
        // Summary:
        //     Gets or sets the pairing proximity threshold.
        [DisplayName("Pairing Threshold")]

        public sbyte PairTreshold {
            get
            {
                return pairThreshold;
            }
            set
            {
                pairThreshold = value;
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
            txBuffer[1] = (byte)searchThreshold;
            txBuffer[2] = (byte)pairThreshold;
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
            SearchTreshold = (sbyte)rxBuffer[1];
            PairTreshold = (sbyte)rxBuffer[2];
        }

        private sbyte searchThreshold;
        private sbyte pairThreshold;
    }
}
