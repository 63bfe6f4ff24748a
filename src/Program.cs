/*
 * Console dashboard that redraws internet status, last ping round-trip time, CPU usage, CPU idle
 * time and available memory about once a second. Each pass of Main's endless loop moves the cursor
 * to the top-left corner and probes the web with an HTTP request. It pings only if that probe
 * succeeded, samples three performance counters, and writes one formatted block over the previous
 * frame. The steps share results through static fields, so checkNet must run before printStats in
 * every pass.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Threading;

namespace serverStat
{
    class Program
    {
        /// <summary>
        /// These are rate counters that compare against the previous sample, so the first NextValue
        /// call usually reads 0 and later passes show real values.
        /// </summary>
        public static PerformanceCounter perfCpu = new PerformanceCounter("Processor Information", "% Processor Time", "_Total");
        public static PerformanceCounter perfCpuIdle = new PerformanceCounter("Processor Information", "% Idle Time", "_Total");
        public static PerformanceCounter perfMem = new PerformanceCounter("Memory", "Available MBytes");

        public static bool isConnected;
        public static Ping ping;
        public static PingReply reply;
        public static string stats;
        public static string internetConStat;

        public static int mem;
        public static int cpuPerc;
        public static int cpuIdlePerc;

        static void Main(string[] args)
        {
            Console.Title = "serverStat v:1.0 by jalvilin";
            Console.Write("MAY BEEP 1 TIME TO INITIALIZE...");
            Console.Clear();

            while (true)
            {
                try
                {
                    // The screen is overwritten instead of cleared, and the trailing spaces in the
                    // template cover digits left over from a longer previous value.
                    Console.CursorLeft = 0;
                    Console.CursorTop = 0;
                    Console.CursorVisible = false;

                    checkNet();
                    if (isConnected)
                    {
                        getPing();
                    }
                    getPerf();
                    printStats();

                    Thread.Sleep(1000);
                }
                catch (Exception)
                {
                    // An exception skips the rest of the pass, so the screen keeps the last frame
                    // until the next pass succeeds.
                    Thread.Sleep(1000);
                }
            }
        }

        public static void checkNet()
        {
            try
            {
                WebRequest webReq = WebRequest.Create("http://www.google.com");
                // A timeout, a failed name lookup or an error status throws WebException, which
                // marks the link as down.
                webReq.Timeout = 500;

                using (WebResponse webResp = webReq.GetResponse())
                {
                    webResp.Close();
                }

                isConnected = true;
            }
            catch (WebException)
            {
                isConnected = false;
            }
        }
        public static void getPing()
        {
            ping = ping ?? new Ping();
            // Reply is only replaced while connected, so after a drop the last round-trip time
            // stays on screen. It reads N/A until the first successful ping, and after a failed one.
            reply = ping.Send("google.com", 1000);
        }

        public static void getPerf()
        {
            // The cast truncates, so 87.9 shows as 87.
            mem = (int)perfMem.NextValue();
            cpuPerc = (int)perfCpu.NextValue();
            cpuIdlePerc = (int)perfCpuIdle.NextValue();
        }

        public static void printStats()
        {
            if (isConnected == true)
            {
                internetConStat = "Y";
            }
            else
            {
                internetConStat = "N";
                // Beeps on every pass while the link is down.
                Console.Beep();
            }

            // GB uses integer division, so 3500 MB shows as 3 GB.
            stats = string.Format(
@"
═════════════════════════════════╦══════════════════════════════╗
serverStat version1.0 by jalvilin ║ Please donate via PAYPAL at: ║
RUNNING; DELAY: 1SEC             ║ donate@jalvilin.net           ║
════════════════════════════╦════╩══════════════════════════════╝

INTERNET CONNECTED:{0}   
   
════════════════════════════╣

LAST PING:{1}   
            
════════════════════════════╣

CPU USAGE:{2}%       
       
════════════════════════════╣

CPU IDLE TIME%:{3}      
    
════════════════════════════╣

MEMORY AVAILABLE:{4}MB,{5}GB       

════════════════════════════╣"
, internetConStat, reply != null && reply.Status == IPStatus.Success ? reply.RoundtripTime.ToString() : "N/A", cpuPerc, cpuIdlePerc, mem, mem / 1024);

            Console.WriteLine(stats);
        }
    }
}
