// Stand-in for the device's control library: a stream on the file that stands for the device.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Control.Hid
{
    /// <summary>
    /// Reads and writes the device file without buffering, so each write reaches it at once; on a
    /// FIFO each 64-byte write is one report. The device file needs no waiting, so wait is unused.
    /// </summary>
    public class HidStream : FileStream
    {
        #region Public Constructors

        public HidStream(string instancePath, bool wait)
            : base(instancePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Each read stands alone, as on a device read with overlapped I/O: a read left pending
        /// and never ended does not hold back the next one.
        /// </summary>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            return TaskToAsyncResult.Begin(Task.Run(delegate () { return Read(buffer, offset, count); }), callback, state);
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            return TaskToAsyncResult.End<int>(asyncResult);
        }

        #endregion Public Methods
    }
}
