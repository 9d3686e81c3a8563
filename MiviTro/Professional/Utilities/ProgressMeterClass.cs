using System;
using System.Collections.Generic;

namespace MiviTro.Professional.Utilities
{
    /// <summary>
    /// Delegate for the progress start event.
    /// </summary>
    public delegate void ProgressStartEventHandler(object sender, string jobDescription, long meterLimit);

    /// <summary>
    /// Delegate for the progress stop event.
    /// </summary>
    public delegate void ProgressStopEventHandler(object sender, string jobDescription);

    /// <summary>
    /// Counts the steps of a job and raises an event each time the finished percent changes.
    /// Jobs can nest: a job started while another runs makes up one step of it, and the
    /// percent reported is that of the outermost job.
    /// </summary>
    public class ProgressMeter : IProgressMeter
    {
        readonly Stack<ProgressMeterProps> mJobs = new Stack<ProgressMeterProps>();

        public event ProgressEventHandler OnProgress;
        public event ProgressStartEventHandler OnProgressStart;
        public event ProgressStopEventHandler OnProgressStop;

        /// <summary>
        /// The description of the current job ("" when none runs).
        /// </summary>
        public string JobDescription
        {
            get { return mJobs.Count == 0 ? "" : mJobs.Peek().mJobDescription; }
        }

        /// <summary>
        /// Starts a job of maxLimit steps.
        /// </summary>
        public void start(string jobDescription, long maxLimit)
        {
            ProgressMeterProps owner = mJobs.Count == 0 ? null : mJobs.Peek();
            ProgressMeterProps props = new ProgressMeterProps(jobDescription ?? "", maxLimit, owner);
            props.m_MeterOld = owner == null ? -1 : owner.m_MeterOld;
            mJobs.Push(props);
            if (owner == null && OnProgressStart != null) OnProgressStart(this, props.mJobDescription, maxLimit);
        }

        /// <summary>
        /// One step of the current job done; raises OnProgress when the whole percent changes.
        /// </summary>
        public void Progress()
        {
            if (mJobs.Count == 0) return;
            ProgressMeterProps props = mJobs.Peek();
            if (props.m_MeterCurrent < props.MeterLimit) props.m_MeterCurrent++;
            Raise(props);
        }

        /// <summary>
        /// Sets the done part (0 to 1) of the current job.
        /// </summary>
        public void SetProgressBarPercent(double percent)
        {
            if (mJobs.Count == 0) return;
            ProgressMeterProps props = mJobs.Peek();
            percent = Math.Max(0.0, Math.Min(1.0, percent));
            props.m_MeterCurrent = (long)(percent * props.MeterLimit);
            Raise(props);
        }

        void Raise(ProgressMeterProps props)
        {
            long percent = (long)props.GetProgress(props.m_MeterCurrent);
            if (percent == props.m_MeterOld) return;
            props.m_MeterOld = percent;
            if (OnProgress != null) OnProgress(this, percent, props.mJobDescription);
        }

        /// <summary>
        /// Ends the current job; the stop event comes when the outermost job ends.
        /// </summary>
        public void stop()
        {
            if (mJobs.Count == 0) return;
            ProgressMeterProps props = mJobs.Pop();
            if (mJobs.Count > 0) mJobs.Peek().m_MeterOld = props.m_MeterOld;
            else if (OnProgressStop != null) OnProgressStop(this, props.mJobDescription);
        }

        /// <summary>
        /// Drops all running jobs without events.
        /// </summary>
        public void Clear()
        {
            mJobs.Clear();
        }
    }
}
