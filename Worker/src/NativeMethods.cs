/*
 * Declares the kernel32 call that returns the handle of the process's console window.
 */
namespace Worker
{
    using System;
    using System.Runtime.InteropServices;

    internal static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();
    }
}
