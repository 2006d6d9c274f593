/*
 * Starts the listener unless another server is detected, then keeps the main thread alive, polling
 * ServerMgr.KeepRunning every 100 ms until it turns false.
 */
using System;
using DLib;
using System.Threading;

namespace DLibServer
{
    class Program
    {
        static void Main(string[] args)
        {
            if (ServerMgr.IsServerRunning())
            {
                LANDETROLog.LogError("Another server is running!!");
            }
            else
            {
                LANDETROLog.LogInfo("Starting server ...");

                ServerMgr.StartListening();

                LANDETROLog.LogInfo("Server started.");

                /// main method waiting the signal to finish
                int passCount = 0;
                while (ServerMgr.KeepRunning)
                {
                    // pulse GC
                    if ((passCount % 100) == 0)
                    {
                        // Because passCount starts at 0, collection runs on the first pass and
                        // then every 100th, roughly every 10 seconds of sleep (100 × 100 ms).
                        GC.Collect();
                    }

                    Thread.Sleep(100);
                    passCount += 1;
                }

                LANDETROLog.LogInfo("Stopping server.");
            }
        }
    }
}
