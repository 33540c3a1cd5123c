#region Namespaces

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

#endregion

namespace Valrolin.mylife.Core.Common
{
    public static class cCommonExtensions
    {
        /// <summary>
        /// True when the value equals one of the given values.
        /// </summary>
        public static bool In<T>(this T poValue, params T[] paValues)
        {
            return paValues.Contains(poValue);
        }

        /// <summary>
        /// True when both lists hold the same items, in any order.
        /// </summary>
        public static bool HasSameItems<T>(this List<T> poItems, List<T> poOtherItems)
        {
            if (ReferenceEquals(poItems, poOtherItems))
            {
                return true;
            }
            if (poItems == null || poOtherItems == null || poItems.Count != poOtherItems.Count)
            {
                return false;
            }
            return poItems.All(poOtherItems.Contains) && poOtherItems.All(poItems.Contains);
        }

        /// <summary>
        /// The public instance properties of the object that are not marked [Browsable(false)], indexers left out.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetBrowsableProperties(this object poObject)
        {
            return poObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                           .Where(loProperty => loProperty.GetIndexParameters().Length == 0
                                                && loProperty.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false);
        }
    }
}
