/*
 * Stand-in for the ANT managed library's ANT_Device: a simulated ANT USB stick with the
 * fitness-equipment module behind it. The module answers every message before
 * writeRawMessageToDevice returns; the device side (writtenMessages, simulateResponse,
 * simulateConnectionLost) lets tests and tries see what the host wrote and speak for the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ANT_Managed_Library
{
    public class ANT_Device : IDisposable
    {
        public enum serialErrorCode
        {
            SerialWriteError,
            SerialReadError,
            DeviceConnectionLost,
            MessageLost_CrcError,
            MessageLost_QueueOverflow,
            MessageLost_TooLarge,
            MessageLost_InvalidChannel
        }

        public delegate void dSerialErrorHandler(ANT_Device sender, serialErrorCode error, bool isCritical);
        public delegate void dDeviceResponseHandler(ANT_Response response);

        public event dSerialErrorHandler serialError = delegate { };
        public event dDeviceResponseHandler deviceResponse = delegate { };

        private const string Version = "STUB 1.0.0";
        private const byte ResponseId = 0xF1;
        private const byte CommandId = 0xF0;
        private const byte VersionId = 0x0D;

        private static readonly List<ANT_Device> openDevices = new List<ANT_Device>();

        //
        // Summary:
        //     Each message that the host wrote: the message id, then the data.
        public List<byte[]> writtenMessages = new List<byte[]>();

        private readonly int number;
        private bool connectionLost;

        //
        // Summary:
        //     Opens the lowest-numbered stick that isn't open.
        public ANT_Device()
        {
            lock (openDevices)
            {
                number = 0;
                while (openDevices.Any(d => d.number == number))
                {
                    number++;
                }
                if (number >= ANT_Common.getNumDetectedUSBDevices())
                {
                    throw new ANT_Exception("No unopened ANT USB device found");
                }
                openDevices.Add(this);
            }
        }

        public void Dispose()
        {
            lock (openDevices)
            {
                openDevices.Remove(this);
            }
        }

        public ANT_DeviceInfo getDeviceUSBInfo()
        {
            return new ANT_DeviceInfo((12345000 + number).ToString());
        }

        public void ResetUSB()
        {
        }

        public void ResetSystem()
        {
        }

        //
        // Summary:
        //     The simulated module answers the version request with its version, and any other
        //     message with SUCCESS for the message's id. A lost stick answers nothing.
        public bool writeRawMessageToDevice(byte msgID, byte[] msgData)
        {
            if (connectionLost)
            {
                return false;
            }
            lock (writtenMessages)
            {
                writtenMessages.Add(new[] { msgID }.Concat(msgData).ToArray());
            }
            if (msgData.SequenceEqual(new byte[] { ResponseId, CommandId, VersionId }))
            {
                simulateResponse(ResponseId, new[] { VersionId }.Concat(Encoding.ASCII.GetBytes(Version)).ToArray());
            }
            else
            {
                simulateResponse(ResponseId, new byte[] { ResponseId, CommandId, msgData[0], 0 });
            }
            return true;
        }

        public void simulateResponse(byte responseID, byte[] messageContents)
        {
            deviceResponse(new ANT_Response { responseID = responseID, messageContents = messageContents });
        }

        public void simulateConnectionLost()
        {
            connectionLost = true;
            serialError(this, serialErrorCode.DeviceConnectionLost, true);
        }
    }
}
