/*
 * Plain data holders for monitored frequency bands and single monitored frequencies, each given in
 * MHz with a text description. Each outer class holds a default entry set through its constructor.
 * Its nested computation form adds selection and found flags, a whole-number dBm amplitude and
 * integer indexes as public fields. Its nested serialization form keeps only the selection flag,
 * the frequencies and the description, as properties.
 */
using ImdSharp;
using FenraLia.Models;
using FenraLia.Utilities;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace FenraLia.Models
{
    /// <summary>
    /// This is used for the default list of filters to monitor
    /// </summary>
    public class DefaultMonitoredBand
    {
        public double StartFrequencyMhz { get; set; }
        public double StopFrequencyMhz { get; set; }

        /// <summary>
        /// The empty default lasts only until the constructor runs, because the constructor always
        /// assigns strDesc, even when it is null.
        /// </summary>
        public string Description { get; set; } = "";


        /// <summary>
        /// Stores both bounds as given, with no check on their order.
        /// </summary>
        public DefaultMonitoredBand(double dStartMHz, double dStopMHz, string strDesc)
        {
            this.StartFrequencyMhz = dStartMHz;
            this.StopFrequencyMhz = dStopMHz;
            Description = strDesc;
        }

        /// <summary>
        /// For computation results
        /// </summary>
        public class MonitoredBand_ForComputations
        {
            public bool IsSelected;
            public bool FoundIt;
            public double StartMhz;
            public double StopMhz;
            public string Description;
            public int AmplitudeDbm;
            public int idxStart;
            public int idxStop;
        }

        /// <summary>
        /// For serialization
        /// </summary>
        public class MonitoredBand_ForSerialization
        {
            /// <summary>
            /// These are properties rather than fields because property-based serializers such as
            /// System.Text.Json skip public fields by default.
            /// </summary>
            public bool IsSelected { get; set; }
            public double StartMhz { get; set; }
            public double StopMhz { get; set; }
            /// <summary>
            /// This has no initializer, so it stays null until set, unlike the outer class's empty
            /// default.
            /// </summary>
            public string Description { get; set; }
        }
    }

    public class DefaultMonitoredFrequency
    {
        public double FrequencyMhz { get; set; }

        public string Description { get; set; } = "";

        /// <summary>
        /// Like the band constructor, this overwrites the empty Description default with strDesc as
        /// passed.
        /// </summary>
        public DefaultMonitoredFrequency(double dFreqMHz, string strDesc)
        {
            this.FrequencyMhz = dFreqMHz;
            Description = strDesc;
        }

        /// <summary>
        /// For computation results
        /// </summary>
        public class MonitoredFrequency_ForComputations
        {
            public bool IsSelected;
            public bool FoundIt;
            public double FrequencyMhz;
            public string Description;
            public int AmplitudeDbm;
            /// <summary>
            /// Unlike the band computation form, this adds a center index alongside start and stop.
            /// </summary>
            public int idxCenter;
            public int idxStart;
            public int idxStop;
        }

        /// <summary>
        /// For serialization
        /// </summary>
        public class MonitoredFrequency_ForSerialization
        {
            public bool IsSelected { get; set; }
            public double FrequencyMhz { get; set; }
            public string Description { get; set; }
        }
    }
}
