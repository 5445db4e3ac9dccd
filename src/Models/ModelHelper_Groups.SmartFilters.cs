/*
 * Holds a default smart-filter frequency in MHz with a description, plus a nested result form with
 * a found flag, an integer dBm amplitude and center, start and stop indexes.
 */
namespace FenraLia.Models
{
    public class DefaultSmartFrequency
    {
        public double FrequencyMhz { get; set; }

        public string Description { get; set; } = "";

        public DefaultSmartFrequency(double dFreqMHz, string strDesc)
        {
            this.FrequencyMhz = dFreqMHz;
            Description = strDesc;
        }


        /// <summary>
        /// For computation results
        /// </summary>
        public class SmartFrequency_ForComputations
        {
            /// <summary>
            /// Unlike the monitored-frequency result form, this has no selection flag and no
            /// description.
            /// </summary>
            public bool FoundIt;
            public double FrequencyMhz;
            public int AmplitudeDbm;
            public int idxCenter;
            public int idxStart;
            public int idxStop;
        }
    }
}
