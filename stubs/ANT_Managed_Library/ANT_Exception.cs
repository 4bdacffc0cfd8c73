/*
 * Stand-in for the ANT managed library's ANT_Exception.
 */
using System;

namespace ANT_Managed_Library
{
    public class ANT_Exception : Exception
    {
        public ANT_Exception(string message) : base(message)
        {
        }
    }
}
