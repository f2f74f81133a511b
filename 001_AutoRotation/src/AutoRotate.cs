using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace AutoRotation
{
    /// <summary>
    /// Watches the auto-rotation registry key on a background thread and reports whether rotation
    /// is enabled. It can also set the state directly or toggle the rotation lock through a
    /// keyboard shortcut.
    /// </summary>
    public class AutoRotate
    {
        public event EventHandler AutoRotationStateChanged;

        /// <summary>
        /// This is static, so every instance shares it. Stop on any instance signals all monitor
        /// threads to exit, and Start on any instance clears the signal for all of them.
        /// </summary>
        private static ManualResetEvent _eventTerminate = new ManualResetEvent(false);

        /// <summary>
        /// Runs on the monitor thread. Exceptions thrown here surface on that thread, not in the
        /// caller of Start.
        /// </summary>
        private void MonitorThread()
        {
            IntPtr localMachineKey = new IntPtr(unchecked((int)0x80000002));
            IntPtr hKey;
            int err = NativeMethods.RegOpenKeyEx(localMachineKey,
                                     "Software\\Microsoft\\Windows\\Currentversion\\AutoRotation",
                                     0,
                                     272,
                                     out hKey);
            if (err != 0) throw new Win32Exception(err, "RegOpenKeyEx error");
            // Registry change notifications are delivered by signalling this event, which
            // resets itself after each wait.
            AutoResetEvent notifyEvent = new AutoResetEvent(false);
            try
            {
                // The order matters because WaitAny returns the array index. 0 means the key
                // changed and 1 means termination was requested.
                WaitHandle[] handles = new WaitHandle[] { notifyEvent, _eventTerminate };

                REG_NOTIFY_CHANGE notifyFilter = REG_NOTIFY_CHANGE.LAST_SET;

                // The notification fires once per registration, so it is re-armed on every pass.
                // WaitOne(0) only polls the stop signal and does not block.
                while (!_eventTerminate.WaitOne(0, true))
                {
                    // Only value writes are watched, and subkeys are excluded. The final true
                    // makes the call return at once and signal notifyEvent later.
                    err = NativeMethods.RegNotifyChangeKeyValue(hKey,
                                                   false,
                                                   notifyFilter,
                                                   notifyEvent.SafeWaitHandle.DangerousGetHandle(),
                                                   true);
                    if (err != 0) throw new Win32Exception(err);
                    // Blocks until either the key changes or Stop is called. Index 1 falls through
                    // to the loop test, which then sees the stop signal and exits.
                    int index = WaitHandle.WaitAny(handles);
                    switch (index)
                    {
                        case 0:
                            RotateEventArgs rotArgs = new RotateEventArgs();

                            // The state is re-read rather than taken from the registry. Any flag
                            // other than AR_ENABLED reports rotation as off.
                            tagAR_STATE arState = GetAutoRotationState();
                            rotArgs.AutoRotateState = (arState == tagAR_STATE.AR_ENABLED);

                            // Handlers run on the monitor thread, not on the thread that
                            // subscribed.
                            OnAutoRotationStateChanged(rotArgs);
                            break;

                        default:
                            break;
                    }
                }
            }
            finally
            {
                // The key is closed, and then the event released, whether the loop ends normally
                // or through an exception.
                if (hKey != IntPtr.Zero)
                {
                    NativeMethods.RegCloseKey(hKey);
                }
                notifyEvent.Dispose();
            }
        }

        private Thread _thread;

        public void Start()
        {
            // This must happen before the thread starts, or a stop signal left over from an
            // earlier Stop would end the new loop immediately.
            _eventTerminate.Reset();

            _thread = new Thread(new ThreadStart(MonitorThread));
            _thread.Name = "Win8 AutoRotation";
            // As a background thread, it does not keep the process alive if Stop is never called.
            _thread.IsBackground = true;

            _thread.Start();
        }

        public void Stop()
        {
            // If Start was never called, Stop does nothing.
            if (_thread != null) 
            {
                _eventTerminate.Set();                
                _thread.Join(); // block calling thread until _thread exits.
            }
        }

        /// <summary>
        /// Get the Orientaion Lock State 
        /// returns Orientaion Lock State i.e("AR_DISABLED", "AR_DOCKED", "AR_ENABLED", "AR_MULTIMON", "AR_NOSENSOR",etc)
        /// </summary>
        /// <returns>tagAR_STATE</returns>
        public tagAR_STATE GetAutoRotationState()
        {
            // The native call overwrites this value. If the call fails, the state cannot be read,
            // which is reported as AR_NOT_SUPPORTED.
            tagAR_STATE tagARObj = tagAR_STATE.AR_ENABLED;
            if (!NativeMethods.GetAutoRotationState(ref tagARObj))
            {
                tagARObj = tagAR_STATE.AR_NOT_SUPPORTED;
            }
            return tagARObj;
        }

        /// <summary>
        /// Sets the state of the screen auto rotation. 
        /// </summary>
        /// <param name="bAutorotate">if set to <c>true</c> [b autorotate].</param>
        /// <returns></returns>
        public bool SetAutoRotationState(bool bAutorotate)
        {
            return NativeMethods.SetAutoRotation(bAutorotate);
        }

        /// <summary>
        /// Toggles the Windows 8 orientation lock by sending the 
        /// Win + O keyboard shortcut.
        /// </summary>
        public void SetAutoRotationState()
        {
            // Sends Win down, O down, Win up, O up. Both keys are held together before either is
            // released. SendInput injects the four events as one uninterrupted sequence.
            INPUT[] inputs = new INPUT[4];
            inputs[0].type = (uint)InputType.INPUT_KEYBOARD;
            inputs[0].iu.ki.wVk = 0x5B; // VK_LWIN
 
            inputs[1].type = (uint)InputType.INPUT_KEYBOARD;
	        inputs[1].iu.ki.wVk = 0x4F; // O

            inputs[2].type = (uint)InputType.INPUT_KEYBOARD;
            inputs[2].iu.ki.wVk = 0x5B; // VK_LWIN
	        inputs[2].iu.ki.dwFlags = (uint)KEYEVENTF.KEYEVENTF_KEYUP;

            inputs[3].type = (uint)InputType.INPUT_KEYBOARD;
	        inputs[3].iu.ki.wVk = 0x4F; // O
	        inputs[3].iu.ki.dwFlags = (uint)KEYEVENTF.KEYEVENTF_KEYUP;

            // The size passed must match the native INPUT size. The union layout in InputUnion
            // makes sure of that.
            NativeMethods.SendInput(4, inputs, Marshal.SizeOf(typeof(INPUT)));
        }

        protected virtual void OnAutoRotationStateChanged(RotateEventArgs e)
        {
            // The handler is copied to a local first so an unsubscribe on another thread cannot
            // null it between the check and the call.
            EventHandler handler = AutoRotationStateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public class RotateEventArgs : EventArgs
    {
        public bool AutoRotateState;
    }

    public class NativeMethods
    {
        /// <summary>
        /// Gets a value indicating whether Auto Rotation is enabled. 
        /// Use this to handle orientation specific behavior in your 
        /// applications when the device is not rotating between 
        /// Landscape and Portrait orientaion due to multi-monitor 
        /// scenario. This could be the case when someone is connected 
        /// to another monitor while simultaneously reading on the Win8 
        /// device. There could be certain items in the app the user 
        /// doesn't want to be changed while the device AutoRotates. 
        /// Exposes the Auto Rotation state of the device.
        /// </summary>
        /// <returns>is true if AutoRotate is not Disabled by external factors</returns>
        [DllImport("user32.dll", EntryPoint = "GetAutoRotationState")]
        [return: MarshalAs(UnmanagedType.Bool)]
        [SuppressMessage("Microsoft.Interoperability", "CA1400:PInvokeEntryPointsShouldExist", Justification = "Suppression is OK here.")]
        internal static extern bool GetAutoRotationState(ref tagAR_STATE input);

        /// <summary>
        /// Sets the Auto Rotate state. User32.dll is not documented 
        /// and this API might not be supported.
        /// </summary>
        /// <param name="bEnable">if set to <c>true</c> [b enable].</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "#2507")]
        [return: MarshalAs(UnmanagedType.Bool)]
        [SuppressMessage("Microsoft.Interoperability", "CA1400:PInvokeEntryPointsShouldExist", Justification = "Suppression is OK here.")]
        internal static extern bool SetAutoRotation(bool bEnable);

        /// <summary>
        /// Sends the input.
        /// </summary>
        /// <param name="nInput">The n input.</param>
        /// <param name="pInput">The p input.</param>
        /// <param name="cbSize">Size of the cb.</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        internal static extern Int32 SendInput(UInt32 nInput,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)]
            INPUT[] pInput,
          Int32 cbSize);

        /// <summary>
        /// RegOpenKeyEx
        /// </summary>
        /// <param name="hKey"></param>
        /// <param name="subKey"></param>
        /// <param name="options"></param>
        /// <param name="samDesired"></param>
        /// <param name="phkResult"></param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern int
        RegOpenKeyEx(IntPtr hKey, string subKey, uint options, int samDesired,
        out IntPtr phkResult);

        /// <summary>
        /// RegCloseKey
        /// </summary>
        /// <param name="hKey"></param>
        /// <returns></returns>
        [DllImport("advapi32.dll", SetLastError = true)]
        internal static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// RegNotifyChangeKeyValue
        /// </summary>
        /// <param name="hKey"></param>
        /// <param name="watchSubtree"></param>
        /// <param name="notifyFilter"></param>
        /// <param name="hEvent"></param>
        /// <param name="asynchronous"></param>
        /// <returns></returns>
        [DllImport("Advapi32.dll")]
        internal static extern int
        RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, REG_NOTIFY_CHANGE notifyFilter, IntPtr hEvent, bool asynchronous);

    }
}
