using System;
using MiviTro.Serialize;
using MiviTro.Geometry;
using MiviTro.Professional.vdObjects;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MiviTro.Professional.Utilities
{
    /// <summary>
    /// Delegate for progress event.
    /// </summary>
    public delegate void ProgressEventHandler (object sender, long percent, string jobDescription);

    /// <summary>
    /// Interface For ProgressMeterEx Class.
    /// </summary>
    [ComVisible(true),Guid("8C0AD5C1-60BA-45F4-B007-FC0EBCF9FA54")]
    public interface IProgressMeter
    {
        /// <summary>
        /// Starts progress bar.
        /// </summary>
        /// <param name="jobDescription">Description.</param>
        /// <param name="maxLimit">Limit value.</param>
        void start(string jobDescription, long maxLimit);

        /// <summary>
        /// Sets progress value.
        /// </summary>
        void Progress();

        /// <summary>
        /// Sets progress bar percent.
        /// </summary>
        /// <param name="percent">Percent.</param>
        void SetProgressBarPercent(double percent);

        /// <summary>
        /// Stops progress bar.
        /// </summary>
        void stop();

        /// <summary>
        /// Gets description.
        /// </summary>
        string JobDescription{ get; }

    }
}
