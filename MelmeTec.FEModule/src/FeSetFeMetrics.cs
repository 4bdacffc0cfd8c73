using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MelmeTec.FEModule
{
    //
    // Summary:
    //     Class representing the Command representing data corresponding to a Fitness Device
    [DisplayName("Set Fe Metrics Command")]
    public class FeSetFeMetrics : FeCommand
    {
        //
        // Summary:
        //     Create an instance of the Set Fe Metrics command
        //
        // Returns:
        //     FeSetFeMetrics: Instance of the Set Fe Metrics Command

        public FeSetFeMetrics()
        {
            payload = new byte[0]; // actual payload
            messageLength = (byte)(payload.Length + 1); // update message length to include mandatory FeMessageId
        }

        [DisplayName("FE Message ID")]
        public override FeModule.FeMessageIds FeMessageId { get { return FeModule.FeMessageIds.FeSetFeMetrics; } }
        [DisplayName("Message Length")]
        public override byte MessageLength { get { serializeMetrics(); return messageLength; }  }
        [DisplayName("Payload")]
        public byte[] Payload { get { return payload; } }

        //
        // Summary:
        //    List of data values to be be provided to the actual 'Set Fe Metrics' command.
        //
        //    This property is the place to provide Fe Metrics data; the encoding is done when the command is encoded.
        public List<KeyValue> Metrics { get { return metrics; } set { metrics = value; } }

        //
        // Summary:
        //    Utility funtion to add fe metrics data to the fe metrics list
        //
        // Parameters:
        //    fieldID - Field ID of the data
        //    value   - value of the data
        public void AddFEMetric(byte fieldID, uint value)
        {
            Metrics.Add(new KeyValue(fieldID, value));
        }

        //
        // Summary:
        //    Utility function to create a byte array of metrics on encode
        //
        // Details:
        //    This function will obtain the size of the total payload based on the metrics present in the metrics list
        //    and will create a serialized list of metrics
        private void serializeMetrics()
        {
            payload = new byte[0]; // reset payload everytime
            messageLength = (byte)(payload.Length + 1);
            foreach(KeyValue kValue in Metrics)
            {
                serializeMetric(kValue.Key, kValue.Value);
            }
        }

        void serializeMetric(byte fieldID, uint value)
        {
            byte bytesInMetricPayload = 0; // number of bytes for current metric; need to add a single byte for the field ID
            byte[] interimData = null; // temporary buffer for encoding

            if (fieldID == 0)
            {
                //Field Id == 0 implies no data and hence nothing is to be encoded
                return;
            }

            if (fieldID >= 1 && fieldID < 32)
            {
                bytesInMetricPayload = (byte)(payload.Length + 2); // field ID + 1 data byte
                interimData = new byte[bytesInMetricPayload];
                payload.CopyTo(interimData, 0);
                interimData[bytesInMetricPayload-2] = fieldID;
                interimData[bytesInMetricPayload-1] = (byte)((value & 0x000000FF));
            }
            else if (fieldID >= 32 && fieldID < 96)
            {
                bytesInMetricPayload = (byte)(payload.Length + 3); // field ID + 2 data bytes
                interimData = new byte[bytesInMetricPayload];
                payload.CopyTo(interimData, 0);
                interimData[bytesInMetricPayload-3] = fieldID;
                interimData[bytesInMetricPayload-2] = (byte)((value & 0x000000FF));
                interimData[bytesInMetricPayload-1] = (byte)((value & 0x0000FF00) >> 8);
            }
            else if (fieldID >= 96 && fieldID <= 127)
            {
                bytesInMetricPayload = (byte)(payload.Length + 4); // field ID + 3 data bytes
                interimData = new byte[bytesInMetricPayload];
                payload.CopyTo(interimData, 0);
                interimData[bytesInMetricPayload-4] = fieldID;
                interimData[bytesInMetricPayload-3] = (byte)((value & 0x000000FF));
                interimData[bytesInMetricPayload-2] = (byte)((value & 0x0000FF00) >> 8);
                interimData[bytesInMetricPayload-1] = (byte)((value & 0x00FF0000) >> 16);
            }

            // if some metrics were written to the payload then use the updated metrics in the payload
            if(bytesInMetricPayload != 0)
            {
                messageLength = (byte)(bytesInMetricPayload + 1); // including the commandID
                payload = interimData;
            }
        }

        //
        // Summary:
        //     Encodes the specified byte array with the contents of this fitness equipment command/response.
        //
        // Parameters:
        //   txBuffer:
        //     Byte array where this PCFE command/response is encoded to. The length of the array must
        //     be at least as long as the value returned by the 'MessageLength' property.
        public override void Encode(byte[] txBuffer)
        {
            serializeMetrics(); // create a byte array in payload
            base.Encode(txBuffer); // encodes the message id
            for (int i = 0; i < Payload.Length; i++) // payloadLength = totalLength - 1 (1 = FeMessageId)
            {
                txBuffer[i + 1] = Payload[i];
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
            // Not required for FE module
            //  The FE module will always be sending the command to the peripheral and does not receive the command from there
            //  Hence Decoding this command is not needed
        }

        private byte messageLength;
        private byte[] payload;
        private List<KeyValue> metrics = new List<KeyValue>();
    }
}
