using System;

namespace Valrolin.mylife.Data.EventHandler
{
    /// <summary>
    /// This EventHandler created so that async event jobs can be handled asynchronously in other services as well.
    /// </summary>
    public class cEventAsyncEvents : cAsyncExceptionHandler
    {
        /// <summary>
        /// Defines the <see cref="ReloadRequired"/> event.
        /// </summary>
        public event cReloadRequired ReloadRequired;
        /// <summary>
        /// The delegate for the occurence of event.
        /// </summary>
        /// <param name="poPatient">The patient.</param>
        /// <param name="piYear">The year.</param>
        /// <param name="piMonth">The month.</param>
        public delegate void cReloadRequired(Guid poPatient, int piYear, int piMonth);

        /// <summary>
        /// Is called when a reload is required.
        /// </summary>
        /// <param name="poPatient">patient as Guid</param>
        /// <param name="piYear">year</param>
        /// <param name="piMonth">month</param>
        public void OnReloadRequired(Guid poPatient, int piYear, int piMonth)
        {
            // With no subscriber, the notification is dropped.
            if (this.ReloadRequired != null)
            {
                this.ReloadRequired(poPatient, piYear, piMonth);
            }
        }
    }
}
