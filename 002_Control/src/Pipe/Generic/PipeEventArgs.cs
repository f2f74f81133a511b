/*
 * Carries a pipe event type with an optional unsigned value, which is 0 when the one-argument
 * constructor is used.
 */
using System;

namespace Pipe.Generic
{
    public class PipeEventArgs : EventArgs
    {
        #region Public Constructors

        public PipeEventArgs(PipeEventType type)
        {
            Type = type;
            Value = 0;
        }

        public PipeEventArgs(PipeEventType type, uint value)
        {
            Type = type;
            Value = value;
        }

        #endregion Public Constructors

        #region Public Properties

        public PipeEventType Type { get; set; }
        public uint Value { get; set; }

        #endregion Public Properties
    }
}
