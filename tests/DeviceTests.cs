using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Control.Generic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DLL keeps static state and reads HID_DEVICE when it creates a handle, so these cases stay in
    /// one class and never run side by side. Each makes its own FIFO to stand for the device.
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void EventNotifier_TypesDeviceAndAirModeReports()
        {
            string device = MakeDevice();
            BlockingCollection<string> events = new BlockingCollection<string>();
            EventNotifier notifier = new EventNotifier(100);
            notifier.ThresholdReached += delegate (object o, ThresholdReachedEventArgs e)
            {
                events.Add(e.Type + " " + e.Threshold);
            };
            notifier.Start();
            try
            {
                // The 0xC0 and 0x00 reports come before the last one and must give nothing.
                Send(device, Report(0x40, 211), Report(0x40, 214), Report(0x40, 229), Report(0x40, 230),
                     Report(0x40, 253), Report(0x40, 215), Report(0x40, 5), Report(0x80, 42),
                     Report(0xC0, 211), Report(0x00, 211), Report(0x40, 216));

                string[] expected = new string[]
                {
                    "Stealth 0", "Dock 0", "BrightnessDec 0", "BrightnessInc 0", "ALS 0",
                    "AutoRotation 0", "Normal 5", "AirMode 42", "Touch 0"
                };
                string[] received = new string[expected.Length];
                for (int i = 0; i < expected.Length; i++)
                {
                    Assert.True(events.TryTake(out received[i], 5000));
                }
                Assert.Equal(expected, received);
                Assert.False(events.TryTake(out received[0], 300));
            }
            finally
            {
                notifier.Stop();
            }
        }

        [Fact]
        public void BaseNotifier_PassesDeviceAndAirModeReportsUntilStopped()
        {
            string device = MakeDevice();
            BlockingCollection<BaseNotifierEventArgs> reports = new BlockingCollection<BaseNotifierEventArgs>();
            BaseNotifier notifier = new BaseNotifier(100);
            notifier.Notify += delegate (object o, BaseNotifierEventArgs e)
            {
                reports.Add(e);
            };
            notifier.Start();

            byte[] deviceReport = Report(0x40, 211);
            deviceReport[63] = 0x7F;
            Send(device, deviceReport, Report(0x00, 1), Report(0x80, 2));

            BaseNotifierEventArgs report;
            Assert.True(reports.TryTake(out report, 5000));
            Assert.Equal(BaseNotifierType.Device, report.Type);
            Assert.Equal(deviceReport, report.Data);
            // The 0x00 report is dropped, so the AirMode one comes next.
            Assert.True(reports.TryTake(out report, 5000));
            Assert.Equal(BaseNotifierType.AirMode, report.Type);
            Assert.Equal(2, report.Data[3]);

            notifier.Stop();
            Thread.Sleep(500);
            Send(device, Report(0x40, 211));
            Assert.False(reports.TryTake(out report, 500));

            // Started again, it delivers again. The report sent while stopped comes first, unless
            // a read was left pending at Stop and took it.
            notifier.Start();
            Send(device, Report(0x80, 3));
            do
            {
                Assert.True(reports.TryTake(out report, 5000));
            }
            while (report.Type == BaseNotifierType.Device);
            Assert.Equal(3, report.Data[3]);
            notifier.Stop();
        }

        [Fact]
        public void Dll_ReadsAndWritesTheDeviceByHandle()
        {
            MakeDevice();
            int handle = DLL.Create(1000);
            byte[] report = Report(0x40, 211);
            byte[] buffer = new byte[64];

            DLL.Write(handle, report, report.Length);
            Assert.Equal(64, DLL.Read(handle, buffer, buffer.Length));
            Assert.Equal(report, buffer);

            DLL.EndWrite(handle, DLL.BeginWrite(handle, Report(0x80, 7), 0, 64, null, null));
            Assert.Equal(64, DLL.EndRead(handle, DLL.BeginRead(handle, buffer, 0, buffer.Length, null, null)));
            Assert.Equal(0x80, buffer[1]);
            Assert.Equal(7, buffer[3]);
            DLL.Close(handle);

            // Closed handles are free again, so numbers can wrap past 63. Notifiers of other cases
            // hold theirs until finalized, after their threads end.
            Thread.Sleep(500);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            for (int i = 0; i < 64; i++)
            {
                DLL.Close(DLL.Create(1000));
            }

            Assert.Equal(0, DLL.Read(-1, buffer, buffer.Length));
            Assert.Throws<Exception>(() => DLL.BeginRead(-1, buffer, 0, buffer.Length, null, null));
        }

        #region Helpers

        /// <summary>
        /// Makes a FIFO for the device stand-in and points HID_DEVICE at it.
        /// </summary>
        private static string MakeDevice()
        {
            string path = Path.Combine(Path.GetTempPath(), "hid-" + Guid.NewGuid().ToString("N"));
            Process mkfifo = Process.Start("mkfifo", path);
            mkfifo.WaitForExit();
            Assert.Equal(0, mkfifo.ExitCode);
            Environment.SetEnvironmentVariable("HID_DEVICE", path);
            return path;
        }

        private static byte[] Report(byte type, byte code)
        {
            byte[] report = new byte[64];
            report[1] = type;
            report[3] = code;
            return report;
        }

        /// <summary>
        /// Writes each report in one write, as the device delivers one report a read.
        /// </summary>
        private static void Send(string device, params byte[][] reports)
        {
            using (FileStream stream = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 0))
            {
                foreach (byte[] report in reports)
                {
                    stream.Write(report, 0, report.Length);
                }
            }
        }

        #endregion Helpers
    }
}
