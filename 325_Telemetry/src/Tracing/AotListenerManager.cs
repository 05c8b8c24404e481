/*
 * Runs an external listener executable as a child process, exported through MEF as both a runnable
 * and an interruptible part. Start launches it with this process's id as argument, and its
 * standard output is echoed to the console. Interrupt and Stop send text commands over its
 * redirected standard input. When the child exits on its own, the Exited handler restarts it, but
 * a third exit within 60 seconds of the first stops the restarts and logs an abnormal exit.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using Telemetry;

namespace Telemetry.Tracing
{
    [Export(typeof(IRunnable))]
    [Export(typeof(IInterruptable))]
    class AotListenerManager : IRunnable, IInterruptable
    {
        private const string _AotListenerExe = "AotListener.exe";
        private const string _ListenerExeArguments = "-ownerProcessId";
        public string AotListenerExe { get; set; } = _AotListenerExe;
        public string ListenerExeArguments { get; set; } = _ListenerExeArguments;
        private Process _traceListener = null;
        private int _failedTimes = 0;
        private DateTime _firstFailureTime;
        private DateTime _secondFailureTime;

        public void Start()
        {
            this.CreateAotListener();
        }
        public void Stop()
        {
            this.StopListener();
        }
        public void Interrupt()
        {
            // Requires Start to have run, since _traceListener is null before then.
            _traceListener.StandardInput.WriteLine("interrupt");
        }
        private void CreateAotListener()
        {
            // For a current process id of 4321 the arguments become "-ownerProcessId 4321";
            // invariant culture keeps the digits plain.
            string arguments = this.ListenerExeArguments + " " +
                Process.GetCurrentProcess().Id.ToString(CultureInfo.InvariantCulture);
            ProcessStartInfo _listener = new ProcessStartInfo(AotListenerExe, arguments);
            _listener.UseShellExecute = false;
            _listener.CreateNoWindow = true;
            _listener.RedirectStandardInput = true;
            _listener.RedirectStandardOutput = true;
            _listener.RedirectStandardError = true;
            _traceListener = new Process();
            _traceListener.StartInfo = _listener;
            // Exited is raised only when EnableRaisingEvents is true, so restarts depend on this
            // line.
            _traceListener.EnableRaisingEvents = true;
            _traceListener.OutputDataReceived += (_, args) => Console.WriteLine(args.Data);
            _traceListener.Exited += this.CheckListener;
            _traceListener.Start();
            // Starts asynchronous line reads that feed the OutputDataReceived handler above.
            _traceListener.BeginOutputReadLine();
        }
        /// <summary>
        /// Restarts the listener and counts exits within a 60-second window. Exits at 0, 30 and 50
        /// seconds restart twice, then log and stop. Exits at 0 and 70 reset the count to 1 with
        /// the window starting at 70. Exits at 0, 30 and 100 set the count back to 2 and restart,
        /// and the window now starts at 30.
        /// </summary>
        private void CheckListener(Object sender, EventArgs args)
        {
            _failedTimes += 1;
            TimeSpan timeSpan;
            DateTime currentTime = DateTime.Now;
            switch(_failedTimes)
            {
                case 1:
                    _firstFailureTime = currentTime;
                    CreateAotListener();
                    break;
                case 2:
                    timeSpan = currentTime - _firstFailureTime;
                    if (timeSpan.TotalSeconds > 60.0)
                    {
                        _firstFailureTime = currentTime;
                        _failedTimes = 1;
                    }
                    else
                    {
                        _secondFailureTime = currentTime;
                    }
                    CreateAotListener();
                    break;
                case 3:
                    timeSpan = currentTime - _firstFailureTime;
                    if (timeSpan.TotalSeconds <= 60.0)
                    {
                        EventLogger.RaiseAotListenerAbnormalExit();
                        break;
                    }
                    else
                    {
                        _failedTimes = 2;
                        _firstFailureTime = _secondFailureTime;
                        CreateAotListener();
                    }
                    break;
                default:
                    break;
            }
        }

        private void StopListener()
        {
            try
            {
                // Unhooked first so the requested exit below is not counted as a failure and
                // restarted.
                _traceListener.Exited -= this.CheckListener;
                _traceListener.StandardInput.WriteLine("exit");
                _traceListener.StandardInput.Close();
                // Gives the child 10 seconds to exit after "exit" and closing its input, then
                // kills it and logs a forced exit.
                if (!_traceListener.WaitForExit(10000))
                {
                    _traceListener.Kill();
                    EventLogger.RaiseAotListenerForcedExit();
                }
            }
            catch
            {
                // Any failure, including Stop before Start when _traceListener is null, is logged
                // as an abnormal exit instead of thrown.
                EventLogger.RaiseAotListenerAbnormalExit();
            }
        }
    }
}
