using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
    /// <summary>
    /// pritables helper classing for printables values
    /// </summary>
    internal class cValueDataCgm
    {                
        /// <summary>
        /// Gets the time.
        /// </summary>
        /// <value>
        /// The time.
        /// </value>
        internal Instant Time { get; set; }

        /// <summary>
        /// Gets the bg value.
        /// </summary>
        /// <value>
        /// The bg value.
        /// </value>
        internal sBloodGlucose CgmValue { get; set; }        
    }
}
