/*
 * Hooks printing handlers to a device event notifier and an auto-rotation monitor, then reads,
 * sets and toggles the rotation state. Each handler is attached before its Start call, and both
 * are stopped once a line is read from standard input.
 */
using System;
using AutoRotation;
using Control.Generic;

namespace Example
{
    /// <summary>
    /// Does a caller's part: prints the device's events and the auto-rotation state and its
    /// changes until a line is read from standard input.
    /// </summary>
    internal class Program
    {
        #region Private Methods

        private static void Main(string[] args)
        {
            EventNotifier notifier = new EventNotifier();
            notifier.ThresholdReached += delegate (object o, ThresholdReachedEventArgs e)
            {
                Console.WriteLine("ThresholdReached: {0} {1}", e.Type, e.Threshold);
            };
            notifier.Start();

            AutoRotate autoRotate = new AutoRotate();
            autoRotate.AutoRotationStateChanged += delegate (object o, EventArgs e)
            {
                // The handler takes plain EventArgs, so the cast to RotateEventArgs is what
                // reaches the new state.
                Console.WriteLine("AutoRotationStateChanged: {0}", ((RotateEventArgs)e).AutoRotateState);
            };
            autoRotate.Start();

            Console.WriteLine("GetAutoRotationState: {0}", autoRotate.GetAutoRotationState());
            autoRotate.SetAutoRotationState(false);
            Console.WriteLine("After SetAutoRotationState(false): {0}", autoRotate.GetAutoRotationState());
            // With no argument the call toggles the rotation lock as Win+O does, so after the
            // false above the next read shows rotation enabled again.
            autoRotate.SetAutoRotationState();
            Console.WriteLine("After SetAutoRotationState() (Win+O): {0}", autoRotate.GetAutoRotationState());

            Console.WriteLine("Device reports print as they come; press Enter to stop.");
            Console.ReadLine();
            autoRotate.Stop();
            notifier.Stop();
        }

        #endregion Private Methods
    }
}
