/*
 * Turns heart-rate readings from the fitness-equipment module into sensor records that the UI
 * lists and shows. The constructor formats an ID string according to the protocol and keeps the
 * first eight bytes of the raw packet as hex. UpdateValues later refreshes only RSSI, heart rate,
 * timestamp and protocol. Equality, hashing and ordering all use the 64-bit id alone, so two
 * readings from the same sensor count as the same record.
 */
using System;
using System.Linq;
using MelmeTec.FEModule;

namespace FitnessEquipmentSimulator
{
    public class HeartRateSensor : IComparable
    {
        /// <summary>
        /// Age in seconds after which a sensor's reading is treated as stale by the display and by
        /// the session timer.
        /// </summary>
        public const int HeartRateTimeout = 15;
        public UInt64 id;
        public String idString;
        public int rssi;
        public int heartRate;
        public String name;
        public int type;
        public DateTime lastHeardFrom;
        public String lastRawPacket;

        /// <summary>
        /// Indexed by the protocol value stored in type, both in ToString and GetTypeString.
        /// </summary>
        private static string[] s_HeartRateTypes = new[] {"ANT", "BLE"};
        private const int PAYLOAD_SIZE = 8;
        private const double NINETY_PERCENT = .9;
        private const double TEN_PERCENT = .1;

        public HeartRateSensor(HeartRate hr)
        {
            rssi = hr.Rssi;
            heartRate = hr.ComputedHeartRate;
            name = "----";
            type = (int) hr.Protocol;

            id = hr.ID;
            if (hr.Protocol == HeartRateSensorTypes.ANT)
            {
                // Keeps the low 16 bits and moves bits 20–23 down into bits 16–19, then prints the
                // result in decimal; for example, 0xA01234 becomes 0x0A1234, which is 660020.
                idString = ((id & 0xFFFF) | ((id & 0xF00000) >> 4)).ToString();
            }
            else
            {
                // The eight bytes of the id, in the machine's byte order, become colon-separated
                // hex pairs.
                var bytes = BitConverter.GetBytes(id);
                idString = BitConverter.ToString(bytes).Replace("-", ":");
            }
            lastHeardFrom = hr.ReceivedTime;
            // Only the first eight packet bytes are kept, as dash-separated hex; this string is
            // set once and never refreshed.
            lastRawPacket = BitConverter.ToString(hr.RawPacket.Take(PAYLOAD_SIZE).ToArray());
        }

        /// <summary>
        /// The idString, name and lastRawPacket fields keep the values set at construction.
        /// </summary>
        public void UpdateValues(HeartRate hr)
        {
            rssi = hr.Rssi;
            heartRate = hr.ComputedHeartRate;
            lastHeardFrom = hr.ReceivedTime;
            type = (int)hr.Protocol;
        }

        public override string ToString()
        {
            return idString + " " + s_HeartRateTypes[type] + " " + rssi + " : " + lastRawPacket;
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj is HeartRateSensor && id.Equals(((HeartRateSensor) obj).id);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        /// <summary>
        /// Orders by id ascending; a null or non-sensor argument throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as HeartRateSensor;
            if (other != null)
            {
                if (id == other.id)
                    return 0;
                if (id > other.id)
                    return 1;
                return -1;
            }
            throw new ArgumentException("Object is not a HeartRateSensor");
        }

        public string GetTypeString()
        {
            return s_HeartRateTypes[type];
        }

        /// <summary>
        /// ANT sensors show their numeric heart rate; any other protocol shows name, which is
        /// "----" unless it is set elsewhere.
        /// </summary>
        public string GetHrOrName()
        {
            if (type == (int) HeartRateSensorTypes.ANT)
                return heartRate.ToString();
            return name;
        }
    }
}
