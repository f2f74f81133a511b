using System;
using System.Collections.Concurrent;
using AutoRotation;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Windows stand-in's state and AutoRotate's stop signal belong to the whole process, so
    /// these cases stay in one class, never run side by side, and leave rotation enabled.
    /// </summary>
    public class AutoRotateTests
    {
        [Fact]
        public void SetAutoRotationState_SetsTheStateThatGetReads()
        {
            AutoRotate autoRotate = new AutoRotate();
            Assert.Equal(tagAR_STATE.AR_ENABLED, autoRotate.GetAutoRotationState());
            Assert.True(autoRotate.SetAutoRotationState(false));
            Assert.Equal(tagAR_STATE.AR_DISABLED, autoRotate.GetAutoRotationState());
            Assert.True(autoRotate.SetAutoRotationState(true));
            Assert.Equal(tagAR_STATE.AR_ENABLED, autoRotate.GetAutoRotationState());
        }

        [Fact]
        public void SetAutoRotationState_WinO_TogglesTheLock()
        {
            AutoRotate autoRotate = new AutoRotate();
            autoRotate.SetAutoRotationState();
            Assert.Equal(tagAR_STATE.AR_DISABLED, autoRotate.GetAutoRotationState());
            autoRotate.SetAutoRotationState();
            Assert.Equal(tagAR_STATE.AR_ENABLED, autoRotate.GetAutoRotationState());
        }

        [Fact]
        public void Start_RaisesEachChangeUntilStopped()
        {
            AutoRotate autoRotate = new AutoRotate();
            BlockingCollection<bool> states = new BlockingCollection<bool>();
            autoRotate.AutoRotationStateChanged += delegate (object o, EventArgs e)
            {
                states.Add(((RotateEventArgs)e).AutoRotateState);
            };
            autoRotate.Start();

            autoRotate.SetAutoRotationState(false);
            Assert.True(Receive(states, false));
            autoRotate.SetAutoRotationState(true);
            Assert.True(Receive(states, true));

            autoRotate.Stop();
            autoRotate.SetAutoRotationState();
            autoRotate.SetAutoRotationState();
            bool state;
            Assert.False(states.TryTake(out state, 300));
        }

        /// <summary>
        /// Waits for an event that carries the expected state. A change made before the monitor
        /// thread watched the key may come first, read at a time of its own.
        /// </summary>
        private static bool Receive(BlockingCollection<bool> states, bool expected)
        {
            bool state;
            while (states.TryTake(out state, 5000))
            {
                if (state == expected)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
