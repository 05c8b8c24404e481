/*
 * Passes progress reports from worker threads to the PowerShell progress bar. UpdateProgress and
 * NotifyWorkDone store a percentage capped at 100 and signal an AutoResetEvent. ShowProgress
 * blocks, wakes on each signal and writes the latest value until it reaches 100.
 */
using System.Management.Automation;
using System.Threading;

namespace Telemetry
{
    public class ProgressUpdater : ICmdletCallback
    {
        readonly AutoResetEvent _updateEvent;
        readonly ProgressRecord _progressRecord;
        readonly PSCmdlet _cmdlet;

        int _progress;

        public ProgressUpdater(ProgressRecord progressRecord, PSCmdlet cmdlet)
        {
            _updateEvent = new AutoResetEvent(false);
            _progressRecord = progressRecord;
            _cmdlet = cmdlet;
        }

        public void UpdateProgress(int delta)
        {
            // Caps the value at 100. Packager adds 60 divided by the collector count after each
            // collector, so 4 collectors add 15 each for a total of 60 until NotifyWorkDone sets
            // 100.
            _progress = (_progress + delta > 100 ? 100 : _progress + delta);
            _updateEvent.Set();
        }

        public void NotifyWorkDone()
        {
            _progress = 100;
            _updateEvent.Set();
        }

        bool NotFinished
        {
            get { return _progress < 100; }
        }

        public void ShowProgress()
        {
            while (NotFinished)
            {
                _updateEvent.WaitOne();
                _progressRecord.PercentComplete = _progress;
                _progressRecord.StatusDescription = _progress + "% Finished";
                _cmdlet.WriteProgress(_progressRecord);
            }
        }
    }
}
