using System.Runtime.InteropServices;

namespace TValue6Engine2
{
    static class UnsafeStuff
    {
        [DllImport("Kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
        internal static extern bool GlobalMemoryStatusEx();
    }
}
