// Stand-in for the device's control library: a stream on the file that stands for the device.
using System.IO;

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
    }
}
