using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace serverStat.Tests
{
    // One class, so the tests that share Program's static fields and Console never run in parallel.
    public class ProgramTests
    {
        private static string PrintStats()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Program.printStats();
            return output.ToString();
        }

        [Fact]
        public void PrintStatsShowsEachValue()
        {
            Program.isConnected = true;
            Program.reply = null;
            Program.cpuPerc = 42;
            Program.cpuIdlePerc = 58;
            Program.mem = 3500;

            string stats = PrintStats();
            Assert.Contains("INTERNET CONNECTED:Y", stats);
            Assert.Contains("LAST PING:N/A", stats);
            Assert.Contains("CPU USAGE:42%", stats);
            Assert.Contains("CPU IDLE TIME%:58", stats);
            Assert.Contains("MEMORY AVAILABLE:3500MB,3GB", stats);

            Program.isConnected = false;
            Assert.Contains("INTERNET CONNECTED:N", PrintStats());
        }

        [Fact]
        public void CheckNetFollowsWhetherTheSiteAnswers()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Thread server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (StreamReader reader = new StreamReader(client.GetStream()))
                        {
                            while (!string.IsNullOrEmpty(reader.ReadLine()))
                            {
                            }
                            byte[] response = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            client.GetStream().Write(response, 0, response.Length);
                        }
                    }
                }
                catch (SocketException)
                {
                }
            });
            server.IsBackground = true;
            server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);

            // The first request of a run can outlast the 500 ms timeout while .NET warms up;
            // the program's own loop tries again each second.
            Program.checkNet();
            Program.checkNet();
            Assert.True(Program.isConnected);

            listener.Stop();
            server.Join();
            Program.checkNet();
            Assert.False(Program.isConnected);
        }

        [Fact]
        public void GetPingKeepsTheReplyThatPrintStatsShows()
        {
            Program.isConnected = true;
            Program.getPing();

            Assert.Equal(IPStatus.Success, Program.reply.Status);
            Assert.Contains("LAST PING:" + Program.reply.RoundtripTime, PrintStats());

            // A ping given no time to answer fails, and its round-trip time of 0 is no time to show.
            Program.reply = new Ping().Send("google.com", 0);
            Assert.Contains("LAST PING:N/A", PrintStats());
        }

        [Fact]
        public void GetPerfReadsMemoryAndCpuShares()
        {
            Program.getPerf();
            Thread.Sleep(1000);
            Program.getPerf();

            Assert.True(Program.mem > 0);
            // Busy and idle are read a moment apart, so their sum is near 100, not exact.
            Assert.InRange(Program.cpuPerc + Program.cpuIdlePerc, 95, 105);
        }
    }
}
