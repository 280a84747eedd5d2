using System;

namespace DradeNo
{
    /// <summary>
    /// One run of a timer job taken from its history: status, start, end and server.
    /// </summary>
    class JobsStatus
    {
        public string Status { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string Server { get; set; }

        /// <summary>
        /// Whole seconds from StartTime to EndTime; N/A while either is unset (DateTime.MinValue).
        /// </summary>
        public string Duration
        {
            get
            {
                if (StartTime == DateTime.MinValue || EndTime == DateTime.MinValue)
                {
                    return CommonStrings.NA;
                }
                return ((long)(EndTime - StartTime).TotalSeconds).ToString();
            }
        }
    }
}
