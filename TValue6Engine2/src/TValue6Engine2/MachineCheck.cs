/*
 * Win32 interop for querying system memory through Kernel32's GlobalMemoryStatusEx, which fills a
 * MEMORYSTATUSEX passed by reference and returns false on failure.
 */
using System.Runtime.InteropServices;

namespace TValue6Engine2
{
    static class UnsafeStuff
    {
        /// <summary>
        /// Sequential layout keeps the fields in the native struct's order; dwLength must be set to
        /// the struct's size before the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("Kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
        internal static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);
    }
}
