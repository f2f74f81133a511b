/*
 * Turns the raw reports from BaseNotifier into typed ThresholdReached events. Each constructor
 * subscribes one handler to Notify. For Device reports the handler maps report byte 3 to an
 * EventType, and for AirMode reports it passes byte 3 on as the value. Reports of any other type
 * raise nothing.
 */
using System;

namespace Control.Generic
{
    public class EventNotifier : BaseNotifier
    {
        #region Public Constructors

        /// <summary>
        /// The base parameterless constructor is called implicitly, so the timeout is 1000 ms.
        /// </summary>
        public EventNotifier()
        {
            InitializeEventNotifier();
        }

        public EventNotifier(int millisecondsTimeout) : base(millisecondsTimeout)
        {
            InitializeEventNotifier();
        }

        #endregion Public Constructors

        #region Deconstructors

        ~EventNotifier()
        {
        }

        #endregion Deconstructors

        #region Public Events

        public event EventHandler<ThresholdReachedEventArgs> ThresholdReached;

        #endregion Public Events

        #region Private Methods

        private void InitializeEventNotifier()
        {
            Notify += delegate (object o, BaseNotifierEventArgs e)
            {
                // The type must equal Device or AirMode exactly. A type such as 0xC0 or 0x41,
                // which BaseNotifier lets through, matches neither.
                if (e.Type == BaseNotifierType.Device)
                {
                    // Reports are 64 bytes, so index 3 exists. Seven codes map to their own
                    // EventType with Threshold 0, for example 214 gives Dock. Any other code gives
                    // Normal with the code itself as Threshold, for example 100 gives Normal with
                    // 100.
                    switch (e.Data[3])
                    {
                        case 211:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.Stealth));
                            return;
                        case 214:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.Dock));
                            return;
                        case 229:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.BrightnessDec));
                            return;
                        case 230:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.BrightnessInc));
                            return;
                        case 253:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.ALS));
                            return;
                        case 215:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.AutoRotation));
                            return;
                        case 216:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.Touch));
                            return;
                        default:
                            OnThresholdReached(new ThresholdReachedEventArgs(EventType.Normal, e.Data[3]));
                            return;
                    }
                }
                else if (e.Type == BaseNotifierType.AirMode)
                {
                    // The raw byte 3 becomes the Threshold, for example 1 gives AirMode with 1.
                    OnThresholdReached(new ThresholdReachedEventArgs(EventType.AirMode, e.Data[3]));
                }
            };
        }

        private void OnThresholdReached(ThresholdReachedEventArgs e)
        {
            EventHandler<ThresholdReachedEventArgs> thresholdReached = ThresholdReached;
            if (thresholdReached != null)
            {
                // The sender is null, as in BaseNotifier, and the handler runs on the notifier's
                // background thread.
                thresholdReached(null, e);
            }
        }

        #endregion Private Methods
    }
}
