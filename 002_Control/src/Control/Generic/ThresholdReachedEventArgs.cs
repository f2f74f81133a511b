/*
 * Carries one typed event from EventNotifier. Threshold holds report byte 3 for Normal and AirMode
 * events and 0 for the rest.
 */
using System;

namespace Control.Generic
{
    public class ThresholdReachedEventArgs : EventArgs
    {
        #region Public Constructors

        public ThresholdReachedEventArgs(EventType type)
        {
            Type = type;
            Threshold = 0;
        }

        public ThresholdReachedEventArgs(EventType type, int value)
        {
            Type = type;
            Threshold = value;
        }

        #endregion Public Constructors

        #region Public Properties

        public EventType Type { get; set; }
        public int Threshold { get; set; }

        #endregion Public Properties
    }
}
