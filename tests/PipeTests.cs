/*
 * Runs the pipe client against a real named pipe server: text reaches the service's event pipe
 * intact, and with no server a send gives up after its timeout.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using Pipe.Generic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Both cases use the one pipe name, so they stay in one class and never run side by side.
    /// </summary>
    public class PipeTests
    {
        [Fact]
        public async Task Send_DeliversTextToTheServiceEventPipe()
        {
            using (NamedPipeServerStream server = new NamedPipeServerStream("THService_PipeName_Event", PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                // The wait for a connection starts before Send, so the server is already listening
                // when the client connects, and it is awaited only after Send returns.
                Task connected = server.WaitForConnectionAsync();
                new PipeClient().Send("[0x01]   [0x1A]   [0xFF]", 2000);
                await connected.WaitAsync(TimeSpan.FromSeconds(5));

                StreamReader reader = new StreamReader(server);
                string received = await reader.ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(5));
                Assert.Equal("[0x01]   [0x1A]   [0xFF]", received);
            }
        }

        [Fact]
        public void Send_WithNoServer_ReturnsAfterItsTimeoutAndDropsTheMessage()
        {
            Stopwatch watch = Stopwatch.StartNew();
            new PipeClient().Send("dropped", 300);
            watch.Stop();

            // The 250 ms floor leaves slack below the 300 ms timeout, and the 5000 ms ceiling
            // catches a send that hangs.
            Assert.InRange(watch.ElapsedMilliseconds, 250, 5000);
        }
    }
}
