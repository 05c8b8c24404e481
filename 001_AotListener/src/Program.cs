using System;
using System.Diagnostics;
using Telemetry.Tracing;

namespace AotListener
{
    enum ExitCode
    {
        NormalExit = 0,
        InvalidArgument = 1,
        FailToStart = 2,
        ParentProcessExit = 3,
    }

    static class Program
    {
        /// <summary>
        /// Exit self
        /// </summary>
        static void SelfExit(ExitCode code)
        {
            // Environment.Exit ends the process from any thread, so the parent-exit callback can
            // terminate the main loop even while it is blocked in Console.ReadLine.
            Environment.Exit((int)code);
        }
        
        /// <summary>
        /// Set relationship with parentProcess, if parentProcess exits, then the aotListener will also exit
        /// </summary>
        private static void EnableExitAfterParent(int parentId)
        {
            try
            {
                // Track whether the target process has terminated. If it has already,
                // then an exited event will be raised as soon as we try to attach to it. If it has
                // not, we'll attach and catch it when it exits
                Process targetProc = Process.GetProcessById(parentId);
                // Set the object to raise events
                targetProc.EnableRaisingEvents = true;
                // Attach to the Exited event
                targetProc.Exited += (sender, state) => { SelfExit(ExitCode.ParentProcessExit); };
            }
            catch
            {
                // GetProcessById throws when no process has that id, so an owner that is already
                // gone or an unparsable id still yields ParentProcessExit.
                SelfExit(ExitCode.ParentProcessExit);
            }
        }
        
        /// <summary>
        /// entry of AotProcess.It will start traceListener and accept commands from another process
        /// </summary>
        /// <param name="args">
        /// "-ownerProcessId [processId]"
        /// </param>
        static void Main(string[] args)
        {
            #region check and wait owner to start
            TraceListener listener = null;
            // The flag match ignores case and is optional; without it the listener runs until told
            // to exit and never watches an owner.
            int parentIndex = Array.FindIndex(args, s => StringComparer.OrdinalIgnoreCase.Compare(s, "-ownerProcessId") == 0);
            if (parentIndex != -1)
            {
                var parentId = 0;
                // A flag in last position has no value after it; exit before indexing past the end
                // of args.
                if (parentIndex == args.Length - 1)
                {
                    Console.WriteLine("Argument ownerProcessId is unspecified.");
                    SelfExit(ExitCode.InvalidArgument);
                }

                try
                {
                    parentId = Int32.Parse(args[parentIndex + 1]);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    SelfExit(ExitCode.InvalidArgument);
                }

                // Attach the owner watch before starting the listener so a vanished owner stops us
                // before any tracing begins.
                EnableExitAfterParent(parentId);
            }
            #endregion
            
            #region Start listener
            try
            {
                listener = new TraceListener();
                listener.Start();
                Console.WriteLine("Aot Listener Started");
            }
            catch (Exception e)
            {
                Console.WriteLine("Aot Listener Failed to Start: " + e.Message);
                SelfExit(ExitCode.FailToStart);
            }
            #endregion
            
            #region accept commands
            while (true)
            {
                // ReadLine returns null once stdin closes; null falls to default, so the loop
                // keeps echoing empty lines and never exits on its own.
                var cmd = Console.ReadLine();
                switch (cmd)
                {
                    // Commands are matched exactly and case-sensitively; anything else is echoed
                    // back unchanged.
                    case "exit":
                        listener.Stop();
                        Console.WriteLine("Aot listener exited normally");
                        SelfExit(ExitCode.NormalExit);
                        break;
                    case "interrupt":
                        listener.Interrupt();
                        break;
                    default:
                        Console.WriteLine(cmd);
                        break;
                }
            }
            #endregion
        }
    }
}
