// Stand-in for the device's control library: the device is the file named by HID_DEVICE.
using System;

namespace Control
{
    public class Global
    {
        #region Public Methods

        /// <summary>
        /// The device's instance path is the path of the file that stands for it.
        /// </summary>
        public static string GetInstancePath()
        {
            return Environment.GetEnvironmentVariable("HID_DEVICE");
        }

        #endregion Public Methods
    }
}
