using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Valrolin.mylife.Data.Handles
{
    /// <summary>
    /// Class to wait for the callback on asynch calls to the services.
    /// </summary>
    /// <typeparam name="T">The type of the callback response message.</typeparam>
    /// <seealso cref="T:System.IDisposable" />
    public class cCallbackWaitHandle<T> : IDisposable
    {
        /// <summary>
        /// The default timeout for waiting for the service's response.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 10000;

        /// <summary>
        /// Manual reset: once set, it stays signaled for every waiter until Reset is called.
        /// </summary>
        private ManualResetEventSlim moResetEvent;
        private Func<T, bool> moCondition;
        /// <summary>
        /// Keeps every accepted response, so GetLastValue returns the most recent one and
        /// PopLastValue reaches the earlier ones.
        /// </summary>
        private Stack<T> moStack;
        private bool mbDisposed;

        /// <summary>
        /// The delegate for the occurence of <see cref="HandlerCalled"/> event.
        /// </summary>
        /// <param name="poValue">The response message of the callback</param>
        public delegate void HandlerCalledDelegate(T poValue);

        /// <summary>
        /// Occurs when [handler called].
        /// </summary>
        public event HandlerCalledDelegate HandlerCalled;

        /// <summary>
        /// Initializes a new instance of the <see cref="cCallbackWaitHandle{T}"/> class.
        /// </summary>
        /// <param name="poCondition">The condition which must be met to be handled as a success of the response.</param>
        public cCallbackWaitHandle(Func<T, bool> poCondition)
        {
            this.moResetEvent = new ManualResetEventSlim(false);
            this.moCondition = poCondition;
            this.moStack = new Stack<T>();
            this.mbDisposed = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="cCallbackWaitHandle{T}"/> class.
        /// </summary>
        public cCallbackWaitHandle() : this(loValue => true)
        {
        }

        /// <summary>
        /// Waits until the service has responded. If the response was a success, it is handled as such and the last response value becomes available.
        /// </summary>
        /// <param name="piTimeout">The timeout in ms.</param>
        /// <returns>A value indicating wether the signal was set.</returns>
        public bool Wait(int piTimeout)
        {
            // Returns false on timeout; a negative value such as -1 waits indefinitely.
            return this.moResetEvent.Wait(piTimeout);
        }

        /// <summary>
        /// Waits with the default timeout.
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {
            return this.Wait(DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Stores the given value and signals to all waiting jobs that the callback succeeded.
        /// </summary>
        /// <param name="poValue">The response message of the callback.</param>
        public void Handler(T poValue)
        {
            // Rejected responses are dropped without storing or signaling.
            if (this.moCondition.Invoke(poValue))
            {
                // Pushed before the event is raised and before signaling, so waiters and
                // subscribers already see the value.
                this.moStack.Push(poValue);
                if (HandlerCalled != null)
                {
                    HandlerCalled(poValue);
                }

                // Set after the handlers have run, so Wait returns only after subscribers have
                // finished.
                this.moResetEvent.Set();
            }
        }

        /// <summary>
        /// Gets the last value.
        /// </summary>
        /// <returns>The response message of the callback.</returns>
        public T GetLastValue()
        {
            // Throws InvalidOperationException if no response has been accepted yet.
            return this.moStack.Peek();
        }

        /// <summary>
        /// Gets the last value and pops it from the head of the stack.
        /// </summary>
        /// <returns>The response message of the callback.</returns>
        public T PopLastValue()
        {
            // Throws when empty; repeated pops walk back through earlier accepted responses.
            return this.moStack.Pop();
        }

        /// <summary>
        /// Gets the last value nullable: if the value is successfully received it is returned, otherwise <code>null</code>.
        /// </summary>
        /// <typeparam name="S">type of the value</typeparam>
        /// <param name="poWaitHandler">The callback handler.</param>
        /// <returns>The response message of the callback.</returns>
        public static S? GetLastValueNullable<S>(cCallbackWaitHandle<S> poWaitHandler) where S : struct
        {
            // Turns an empty stack into null rather than an exception.
            try
            {
                return poWaitHandler.GetLastValue();
            }
            catch(Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            this.moResetEvent.Reset();
        }

        /// <summary>
        /// Dispose the wait handle.
        /// </summary>
        public void Dispose()
        {
            // The lock and the flag make repeated Dispose calls harmless.
            lock (this.moResetEvent)
            {
                if (!this.mbDisposed)
                {
                    this.moResetEvent.Dispose();
                    this.mbDisposed = true;
                }
            }
        }
    }
}
