/*
 * Runs a background thread that reads 64-byte reports from a device handle opened through DLL, and
 * raises Notify for each report whose byte 1 carries bit 0x40 or 0x80. The constructor opens the
 * handle, Start launches PumpMessage on a new thread, and Stop cancels the shared token source so
 * the loop ends after its current wait. The handle is closed only in the finalizer, after Stop.
 */
using System;
using System.Threading;

namespace Control.Generic
{
    public class BaseNotifier
    {
        #region Fields

        private int _handle;
        private CancellationTokenSource _source;
        private bool _started;
        /// <summary>
        /// Used both to open the handle and as the poll interval of each wait in PumpMessage. With
        /// Timeout.Infinite (-1) every wait blocks until a report arrives, so cancellation is seen
        /// only after the next report.
        /// </summary>
        private int _millisecondsTimeout;
        #endregion Fields

        #region Public Constructors

        public BaseNotifier() : this(1000)
        {
        }

        public BaseNotifier(int millisecondsTimeout)
        {
            _millisecondsTimeout = millisecondsTimeout;
            _handle = DLL.Create(_millisecondsTimeout);
            _source = new CancellationTokenSource();
            _started = false;
        }

        #endregion Public Constructors

        #region Destructor

        /// <summary>
        /// An exception that escapes a finalizer ends the process, so any failure from Stop or
        /// Close is discarded here.
        /// </summary>
        ~BaseNotifier()
        {
            try
            {
                Stop();
                DLL.Close(_handle);
            }
            catch
            {
            }
        }

        #endregion Destructor

        #region Public Events

        public event EventHandler<BaseNotifierEventArgs> Notify;

        #endregion Public Events

        #region Public Methods

        public void Start()
        {
            if (!_started)
            {
                // A source that an earlier Stop cancelled would end the new loop at once.
                _source = new CancellationTokenSource();
                Thread thread = new Thread(new ThreadStart(PumpMessage)) { Name = "Base.Notifier.cs" };
                thread.Start();
                _started = true;
            }
        }

        public void Stop()
        {
            if (_started)
            {
                _source.Cancel();
                _started = false;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void OnNotify(BaseNotifierEventArgs e)
        {
            EventHandler<BaseNotifierEventArgs> notify = Notify;
            if (notify != null)
            {
                // Handlers get a null sender and run on the pump thread, not on the thread that
                // called Start.
                notify(null, e);
            }
        }

        private void PumpMessage()
        {
            try
            {
                // The token is read once when the thread begins, so after Stop followed by Start
                // the old loop still sees its own cancelled token and exits.
                CancellationToken token = _source.Token;
                while (!token.IsCancellationRequested)
                {
                    byte[] package = new byte[64];
                    IAsyncResult asyncResult = DLL.BeginRead(_handle, package, 0, package.Length, null, null);
                    // A timed-out wait issues no new read; the loop waits again on the same
                    // pending read until data arrives or cancellation is requested.
                    while (!token.IsCancellationRequested)
                    {
                        if (asyncResult.AsyncWaitHandle.WaitOne(_millisecondsTimeout))
                        {
                            // A read of zero bytes, or a byte 1 without bit 0x40 or 0x80, drops
                            // the report and starts a new read. Since KbFilter is 0xC0, its test
                            // adds no case: 0x20 is dropped, while 0xC0 and 0x41 pass.
                            if (DLL.EndRead(_handle, asyncResult) <= 0 || ((package[1] & (int)BaseNotifierType.Device) == 0 && (package[1] & (int)BaseNotifierType.AirMode) == 0 && (package[1] & (int)BaseNotifierType.KbFilter) == 0))
                            {
                                break;
                            }
                            OnNotify(new BaseNotifierEventArgs((BaseNotifierType)package[1], package));
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Private Methods
    }
}
