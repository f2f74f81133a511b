// Stand-in for Windows: the managed part of stubs/Win32, compiled by Win32.targets into each
// project that imports it. It lets the native stand-in set .NET wait handles.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Win32Stub
{
    /// <summary>
    /// Native code cannot set a .NET wait handle, so the stand-in's user32.dll calls SetEvent for
    /// the event that RegNotifyChangeKeyValue armed.
    /// </summary>
    internal static class EventSetter
    {
        #region Fields

        private delegate void SetEventCallback(IntPtr handle);

        // Held here so that the delegate lives as long as the native library may call it.
        private static SetEventCallback _callback;

        #endregion Fields

        #region Methods

        [DllImport("user32.dll")]
        private static extern void Win32Stub_SetEventCallback(SetEventCallback callback);

        [ModuleInitializer]
        internal static void Register()
        {
            _callback = new SetEventCallback(SetEvent);
            Win32Stub_SetEventCallback(_callback);
        }

        private static void SetEvent(IntPtr handle)
        {
            // The wrapper does not own the handle, so disposing it leaves the event to its owner.
            using (EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset))
            {
                waitHandle.SafeWaitHandle = new SafeWaitHandle(handle, false);
                waitHandle.Set();
            }
        }

        #endregion Methods
    }
}
