/*
 * Stand-in for the ANT managed library's ANT_Response: one message from the stick.
 */
namespace ANT_Managed_Library
{
    public class ANT_Response
    {
        public byte responseID;
        public byte[] messageContents;
    }
}
