/*
 * Encodes and decodes a two-byte channel-configuration message. Byte 0 holds the message ID,
 * written by the base encoder. Byte 1 packs two transmit flags: the ANT flag in bit 0 and the BLE
 * peripheral flag in bit 1. Encode sets or clears only those two bits, so any other bits of byte 1
 * keep whatever the caller's buffer already held. Decode reads the two bits back.
 */
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    /// <summary>
    /// Configures the ANT FE channel and the BLE Peripheral FE service.
    /// </summary>
    public class ConfigureChannels : FeCommand
    {

        /// <summary>
        /// Gets the FE message identifier.
        /// </summary>
        /// <value>
        /// The FE message identifier.
        /// </value>
        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId
        {
            get
            {
                return FeModule.FeMessageIds.ConfigureChannels;
            }
        }

        public override byte MessageLength
        {
            get
            {
                // One ID byte plus one flag byte; Encode and Decode both index byte 1, so shorter
                // buffers throw.
                return 2;
            }
        }

        public bool AntFitnessEquipmentTx
        {
            get
            {
                return antFitnessEquipmentTx;
            }
            set
            {
                antFitnessEquipmentTx = value;
            }
        }

        public bool BlePeripheralFitnessEquipmentTx
        {
            get
            {
                return blePeripheralFitnessEquipmentTx;
            }
            set
            {
                blePeripheralFitnessEquipmentTx = value;
            }
        }

        public override void Encode(byte[] txBuffer)
        {
            // The base class writes the message ID into byte 0 before the flags are merged into
            // byte 1.
            base.Encode(txBuffer);
            SetBit(ref txBuffer[1], 0, AntFitnessEquipmentTx);
            SetBit(ref txBuffer[1], 1, BlePeripheralFitnessEquipmentTx);
        }

        /// <summary>
        /// Byte 0 and bits 2 to 7 of byte 1 are ignored.
        /// </summary>
        public override void Decode(byte[] rxBuffer)
        {
            AntFitnessEquipmentTx = GetBoolean(rxBuffer[1], 0);
            BlePeripheralFitnessEquipmentTx = GetBoolean(rxBuffer[1], 1);
        }

        void SetBit(ref byte target, int pos, bool value)
        {
            // With pos 1 the mask is 0x02; clearing uses ~mask (0xFD), so a target of 0x03 becomes
            // 0x01.
            byte mask = (byte)(1 << pos);
            if(value)
            {
                // Set the bit
                target = (byte)(target | mask);
            }
            else
            {
                // Clear the bit
                target = (byte)(~mask & target);
            }
        }

        bool GetBoolean(byte source, int pos)
        {
            byte mask = (byte)(1 << pos);
            // Only the selected bit is tested, so a source of 0x02 at pos 1 gives true.
            if((source & mask) != 0)
            {
                return true;
            }
            return false;
        }


        // members
        private bool antFitnessEquipmentTx;
        private bool blePeripheralFitnessEquipmentTx;
    }
}
