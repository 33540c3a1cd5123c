using System;

namespace Valrolin.mylife.Data.EventHandler
{
    /// <summary>
    /// This EventHandler created so that exceptions can be handled asynchronously in other services as well.
    /// </summary>
    public class cAsyncExceptionHandler
    {
        /// <summary>
        /// Defines the <see cref="ExceptionOccured"/> event.
        /// </summary>
        public event cExceptionOccured ExceptionOccured;
        /// <summary>
        /// The delegate for the occurence of event.
        /// </summary>
        /// <param name="poException">The exception.</param>
        public delegate void cExceptionOccured(Exception poException);

        /// <summary>
        /// Is called when an Exception occures.
        /// </summary>
        /// <param name="poException">the occured exception</param>
        public void OnExceptionOccured(Exception poException)
        {
            // With no subscriber, the exception is silently discarded.
            if (this.ExceptionOccured != null)
            {
                this.ExceptionOccured(poException);
            }
        }
    }
}
