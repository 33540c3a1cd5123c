using System;

namespace Valrolin.mylife.Data.EventHandler
{
    /// <summary>
    /// This EventHandler created so that profile async event jobs can be handled asynchronously in other services as well.
    /// </summary>
    public class cProfileAsyncEvents : cAsyncExceptionHandler
    {
        /// <summary>
        /// Defines the <see cref="ReloadRequired"/> event.
        /// </summary>
        public event cReloadRequired ReloadRequired;
        /// <summary>
        /// The delegate for the occurence of event.
        /// </summary>
        /// <param name="poPatient">The patient.</param>
        public delegate void cReloadRequired(Guid poPatient);

        /// <summary>
        /// Is called when a reload is required.
        /// </summary>
        /// <param name="poPatient">patient as Guid</param>
        public void OnReloadRequired(Guid poPatient)
        {
            // With no subscriber, the notification is dropped.
            if (this.ReloadRequired != null)
            {
                this.ReloadRequired(poPatient);
            }
        }
    }
}
