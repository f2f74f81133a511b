/*
 * Carries one notification: its type, taken from report byte 1, and its own copy of the report
 * bytes.
 */
using System;

namespace Control.Generic
{
    public class BaseNotifierEventArgs : EventArgs
    {
        #region Public Constructors

        public BaseNotifierEventArgs()
        {
            Type = BaseNotifierType.Unknown;
            Data = new byte[0];
        }
            
        /// <summary>
        /// Data is copied, so later changes to the caller's buffer do not reach handlers. A null
        /// data throws on data.Length.
        /// </summary>
        public BaseNotifierEventArgs(BaseNotifierType type, byte[] data)
        {
            Type = type;
            Data = new byte[data.Length];
            Array.Copy(data, Data, data.Length);
        }

        #endregion Public Constructors

        #region Public Properties

        public byte[] Data { get; set; }
        public BaseNotifierType Type { get; set; }

        #endregion Public Properties
    }
}
