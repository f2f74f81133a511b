using System;
using System.IO.Pipes;
using System.Text;

namespace Pipe.Generic
{
    internal class PipeClient
    {
        private string _pipeName_Event = "THService_PipeName_Event";

        #region Public Methods

        public void Send(string SendStr, int TimeOut = 1000)
        {
            try
            {
                NamedPipeClientStream pipeClient;
                pipeClient = new NamedPipeClientStream(".", _pipeName_Event, PipeDirection.Out, PipeOptions.Asynchronous);
                // Connect throws TimeoutException when no server is listening within TimeOut
                // milliseconds; that case is caught below, so the message is dropped without an
                // error.
                pipeClient.Connect(TimeOut); //1000
                Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(SendStr);
                // The stream is passed as the async state so AsyncSend can end the write and
                // dispose it; Send itself never closes it.
                pipeClient.BeginWrite(bytes, 0, bytes.Length, new AsyncCallback(AsyncSend), pipeClient);
            }
            catch (TimeoutException)
            {
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runs on a pool thread after the write finishes. Every exception is swallowed, so a
        /// broken pipe only drops that one message, and the stream is still released.
        /// </summary>
        private void AsyncSend(IAsyncResult iar)
        {
            try
            {
                NamedPipeClientStream pipeClient = (NamedPipeClientStream)iar.AsyncState;
                pipeClient.EndWrite(iar);
                pipeClient.Flush();
                pipeClient.Close();
                pipeClient.Dispose();
            }
            catch (Exception)
            {
                ((NamedPipeClientStream)iar.AsyncState).Dispose();
            }
        }

        #endregion Private Methods
    }
}
