/*
 * Holds one progress run's state in public fields: the job description, the limit, and the current
 * and previously recorded meter values.
 */
using System.Runtime;

namespace MiviTro.Professional.Utilities 
{
    /// <summary>
    /// Summary description for ProgressMeterProps.
    /// </summary>
    internal class ProgressMeterProps
    {
        public long m_MeterCurrent ;
        public long m_MeterLimit ;
        public long m_MeterOld ;
        public string mJobDescription = "";
        
        public ProgressMeterProps(string JobDescription, long MeterLimit )
        {
            mJobDescription = JobDescription ;
            m_MeterLimit = MeterLimit ;
        }
    }
}
