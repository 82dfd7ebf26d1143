/*
 * Imports Windows OutputDebugStringW to send text to an attached debugger.
 */
using System.Runtime.InteropServices;

namespace BriteTia.Tools
{
    class Win32
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern void OutputDebugStringW(string lpOutputString);
    }
}
