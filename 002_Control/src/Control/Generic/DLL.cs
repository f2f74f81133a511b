/*
 * Loads an assembly built for the process bitness through reflection, and wraps instances of its
 * HidStream type behind small integer handles. Create builds a stream and stores it in a shared
 * map under the next handle. The Read, Write and Begin/End methods look that instance up and
 * forward the call through InvokeMember, and Close calls the stream's Close and removes the entry.
 * Create and Close take one lock between them, while the other methods read the map without it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Control.Generic
{
    public class DLL
    {
        #region Private Fields

        private static Assembly _dll;
        private static Type _hidStream;
        private static Type _global;
        /// <summary>
        /// Last handle issued. It starts at 0, so the first Create returns 1.
        /// </summary>
        private static int _handle;
        private static object _sync;
        private static IDictionary<int, object> _clients;

        #endregion Private Fields

        #region Static Constructors

        static DLL()
        {
            // Any failure while loading leaves the type fields null. The lock and the map below
            // are still set up.
            try
            {
                _dll = GetAssembly();
                _hidStream = _dll.GetType("Control.Hid.HidStream");
                _global = _dll.GetType("Control.Global");
            }
            catch (Exception)
            {
            }

            _handle = 0;
            _sync = new object();
            // Lookups take no lock, so the map must stay safe to read while Create or Close
            // changes it.
            _clients = new ConcurrentDictionary<int, object>();
        }

        #endregion Static Constructors

        #region Public Methods

        public static int Create(int millisecondsTimeout)
        {
            // The instance path is fetched outside the lock, and each new stream's constructor
            // gets it together with the wait flag.
            object instancePath = _global.InvokeMember("GetInstancePath", BindingFlags.Public | BindingFlags.Static | BindingFlags.InvokeMethod, null, null, null);
            lock (_sync)
            {
                // Handles wrap after 0x3F, so the range is 1..63. Close frees a number; reusing one
                // that is still open makes Add throw ArgumentException.
                if (_handle >= 0x3F)
                {
                    _handle = 0;
                }
                // wait is false only for Timeout.Infinite (-1); any other timeout, 0 included,
                // sets it to true.
                bool wait = false;
                if (millisecondsTimeout != Timeout.Infinite)
                {
                    wait = true;
                }
                // Example: with _handle at 63 the check above resets it to 0, so this adds and
                // returns handle 1.
                _clients.Add(++_handle, Activator.CreateInstance(_hidStream, new object[] { instancePath, wait }));
                return _handle;
            }
        }

        public static IAsyncResult BeginRead(int handle, byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            object instance;
            if (_clients.TryGetValue(handle, out instance))
            {
                // Returns the stream's own IAsyncResult, which must be passed to EndRead on the
                // same handle. An unknown handle throws a plain Exception, and in
                // BaseNotifier.PumpMessage that ends the read loop.
                return (IAsyncResult)_hidStream.InvokeMember("BeginRead", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { buffer, offset, count, callback, state });
            }
            throw new Exception();
        }

        public static IAsyncResult BeginWrite(int handle, byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            object instance;
            if (_clients.TryGetValue(handle, out instance))
            {
                return (IAsyncResult)_hidStream.InvokeMember("BeginWrite", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { buffer, offset, count, callback, state });
            }
            throw new Exception();
        }

        public static void Close(int handle)
        {
            lock (_sync)
            {
                object instance;
                if (_clients.TryGetValue(handle, out instance))
                {
                    _hidStream.InvokeMember("Close", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, null);
                    _clients.Remove(handle);
                }
            }
        }

        public static int EndRead(int handle, IAsyncResult asyncResult)
        {
            object instance;
            if (_clients.TryGetValue(handle, out instance))
            {
                return (int)_hidStream.InvokeMember("EndRead", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { asyncResult });
            }
            throw new Exception();
        }

        public static void EndWrite(int handle, IAsyncResult asyncResult)
        {
            object instance;
            if (_clients.TryGetValue(handle, out instance))
            {
                _hidStream.InvokeMember("EndWrite", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { asyncResult });
                return;
            }
            throw new Exception();
        }

        public static int Read(int handle, byte[] buffer, int count)
        {
            object instance;
            if (_clients.TryGetValue(handle, out instance))
            {
                // Reading always starts at buffer offset 0. Unlike the Begin/End methods, an
                // unknown handle gives 0 here instead of an exception.
                return (int)_hidStream.InvokeMember("Read", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { buffer, 0, count });
            }
            return 0;
        }

        public static void Write(int handle, byte[] buffer, int count)
        {
            object instance;
            // An unknown handle is skipped without any error, and writing starts at offset 0.
            if (_clients.TryGetValue(handle, out instance))
            {
                _hidStream.InvokeMember("Write", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, instance, new object[] { buffer, 0, count });
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static bool Is64bit()
        {
            // Pointer size is 8 in a 64-bit process and 4 in a 32-bit one, and it picks which
            // build of the assembly to load.
            return IntPtr.Size == 8;
        }

        /// <summary>
        /// 二代呼叫DLL接Noti，因呼叫物件不同
        /// 所以另外建置一個來調用THAcpiBusControl DLL的Hid
        /// 依執行環境載入x64或x86的THAcpiBusControl DLL
        /// </summary>
        private static Assembly GetAssembly()
        {
            string dllPath = string.Empty;
            // The file is looked up in the application base directory. Assembly.LoadFrom throws if
            // the file is absent, and the static constructor absorbs that.
            if (Is64bit())
            {
                dllPath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, @"THAcpiBusControl_x64.dll");
            }
            else
            {
                dllPath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, @"THAcpiBusControl_x86.dll");
            }
            return Assembly.LoadFrom(dllPath);
        }

        #endregion Private Methods
    }
}
