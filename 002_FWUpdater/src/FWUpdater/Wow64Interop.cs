/*
 * Kernel32 bindings that turn WOW64 file system redirection off and back on for the calling
 * thread.
 */
using System;
using System.Runtime.InteropServices;

namespace FWUpdater
{
    public class Wow64Interop
    {
        const string Kernel32dll = "Kernel32.Dll";

        /// <summary>
        /// The pointer receives the state that the revert call needs later.
        /// </summary>
        [DllImport(Kernel32dll, CharSet = CharSet.Auto, EntryPoint = "Wow64DisableWow64FsRedirection")]
        public static extern bool DisableWow64FSRedirection(ref IntPtr ptr);

        [DllImport(Kernel32dll, CharSet = CharSet.Auto, EntryPoint = "Wow64RevertWow64FsRedirection")]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);
    }
}
