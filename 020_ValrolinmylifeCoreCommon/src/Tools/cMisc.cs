#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Logging;

#endregion

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Small helpers used all over the program.
    /// </summary>
    public static class cMisc
    {
        #region Public Properties

        /// <summary>
        /// A task that has already run to completion.
        /// </summary>
        public static Task CompletedTask { get; } = Task.FromResult(true);

        #endregion

        #region Public Methods

        public static bool IsNullOrEmpty(this string ptText)
        {
            return string.IsNullOrEmpty(ptText);
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> poItems)
        {
            return poItems == null || !poItems.Any();
        }

        /// <summary>
        /// The selected value of the object, or the default value when the object is null.
        /// </summary>
        public static TResult NotNull<T, TResult>(this T poObject, Func<T, TResult> poSelector, TResult poDefault = default(TResult)) where T : class
        {
            return poObject == null ? poDefault : poSelector(poObject);
        }

        /// <summary>
        /// Lets the task run on without waiting for it; a fault is logged for the owner.
        /// </summary>
        public static void RunTaskWithExceptionHandling(object poOwner, Task poTask)
        {
            poTask.ContinueWith(poFaultedTask => aLogger.LogException(poOwner, poFaultedTask.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Joins the items with the separator, each item between the prefix and the suffix.
        /// </summary>
        public static string ToCSV<T>(IEnumerable<T> poItems, string ptSeparator, string ptItemPrefix, string ptItemSuffix)
        {
            return string.Join(ptSeparator, poItems.Select(loItem => ptItemPrefix + loItem + ptItemSuffix));
        }

        #endregion
    }
}
