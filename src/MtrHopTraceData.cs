/*
 * Holds live statistics for one traceroute hop and keeps them updated by pinging the target with
 * that hop's TTL about once a second until cancelled. Each instance's Trace runs on its own. Rows
 * are read from MainWindow.GridTraceData, and the instance at the last hop can shorten the trace
 * by decrementing MainWindow.MaxTasks when the final two rows share a host. Any error ends the
 * loop and marks the main window's trace state.
 */
namespace pelvaNor
{
    #region
    
    using System.Diagnostics;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using System;

    #endregion

    /// <summary>Трейсинг для МТР засланный в отдельный поток</summary>
    public class MtrHopTraceData
    {
        private static readonly MainWindow MwControl = MainWindow.MainWindowControl;
        
        public int HopTtl { get; set; }

        public string Host { get; set; }

        public int Loss { get; set; }

        public int Sent { get; set; }

        public int Recv { get; set; }

        public long Best { get; set; }

        public int Avrg { get; set; }

        public long Wrst { get; set; }

        public long Last { get; set; }

        public string Name { get; set; }
        
        public IPStatus Status { get; set; }

        /// <summary>
        /// async void, so callers cannot await it or observe its exceptions. It stops on
        /// cancellation, after a network error, or after removing a duplicate last hop.
        /// </summary>
        public async void Trace(int ttl, string ipAddress, string serverIp, CancellationToken token)
        {
            HopTtl = ttl;
            Host = ipAddress == "noresponse" ? "No response from host" : ipAddress;
            Name = "";

            var ping = new Ping();
            // Setting TTL to the hop number makes the device at that distance answer.
            var pingOptions = new PingOptions
            {
                Ttl = HopTtl,
                DontFragment = true
            };

            var pingWatch = new Stopwatch();
            var delayWatch = new Stopwatch();
            var total = 0;
            
            while (!token.IsCancellationRequested)
            {
                try
                {
                    pingWatch.Start();
                    var reply = await ping.SendPingAsync(serverIp, 3000, MwControl.Buffer, pingOptions);
                    pingWatch.Stop();

                    var elapsedTime = pingWatch.ElapsedMilliseconds;
                    // Pads each round to about one second: a 200 ms reply waits until the delay
                    // stopwatch reaches 800 ms, while replies of 1000 ms or more start the next
                    // ping at once.
                    if (elapsedTime < 1000)
                    {
                        delayWatch.Start();
                        while (true)
                        {
                            if (delayWatch.ElapsedMilliseconds >= 1000 - elapsedTime)
                            {
                                break;
                            }
                            await Task.Delay(1);
                        }
                        delayWatch.Stop();
                        delayWatch.Reset();                        
                    }
                    
                    Sent++;
                    if (reply != null)
                    {
                        Status = reply.Status;
                        var address = reply.Address;
                        switch (reply.Status)
                        {
                            // TtlExpired comes from the device at this hop's distance and counts
                            // as a reply just like Success; every other status counts only as
                            // sent.
                            case IPStatus.Success:
                            case IPStatus.TtlExpired:
                                Recv++;
                                Last = elapsedTime;
                                total += (int)elapsedTime;
                                if (Recv != 0)
                                { 
                                    Avrg = total / Recv; 
                                }

                                // Recv == 1 seeds Best with the first time, since Best starts at 0
                                // and would otherwise never be lowered.
                                if (Best > elapsedTime || Recv == 1)
                                {
                                    Best = elapsedTime;
                                }

                                if (Wrst < elapsedTime)
                                {
                                    Wrst = elapsedTime;
                                }
                                if (address != null && address.ToString() != "0.0.0.0")
                                {
                                    Host = reply.Address?.ToString();
                                }
                                break;
                            default:
                                if (address != null && address.ToString() != "0.0.0.0")
                                {
                                    Host = reply.Address?.ToString();
                                }
                                break;
                        }
                    }
                    else
                    {
                        Host = "No response from host";
                    }

                    // Integer loss percentage: 3 replies out of 4 sent gives 100 - 300/4 = 25.
                    Loss = 100 - (100 * Recv) / Sent;
                    // Reset is needed because Start resumes the stopwatch; without it each round's
                    // time would include all earlier rounds.
                    pingWatch.Reset();
                    // Pruning applies only when MaxHop is 30. Only the instance whose TTL equals
                    // MaxTasks acts: when its row and the previous row share a responding host, it
                    // removes the last hop and the loop then stops. Each continue skips the break
                    // below and pings again.
                    if (MwControl.MaxHop != 30) continue;
                    var lastHop = MwControl.MaxTasks;
                    if (MwControl.GridTraceData[lastHop - 1].Host == "No response from host") continue;
                    if (HopTtl != lastHop || MwControl.GridTraceData[lastHop - 1].Host != MwControl.GridTraceData[lastHop - 2].Host) continue;
                    MwControl.MaxTasks--;
                    await Task.Run(MwControl.GridDataHopRemove);
                }
                catch (Exception)
                {
                    // Any exception ends the loop; Dispatcher.Invoke runs the button update on the
                    // window's UI thread.
                    MwControl.TraceActive = true;
                    Host = "Network error";
                    MwControl.Dispatcher.Invoke(() => MwControl.MtrButton.Content = "Error");
                }
                break;
            }
            ping.Dispose();
        }
    }
}
