using System;
using System.Collections.Generic;
using System.Collections;

namespace MacUploader
{
    /// <summary>
    /// Base for transfer objects, with shallow cloning and null-aware comparison helpers.
    /// </summary>
    public abstract class cDataTransferObjectBase
    {
        public virtual object Clone()
        {
            // MemberwiseClone is shallow: arrays and other reference members are shared with the
            // copy.
            var lclone = this.MemberwiseClone();
            return lclone;
        }

        public virtual T Clone<T>()
        {
            // Throws InvalidCastException if T is not the runtime type or one of its bases.
            return (T) this.Clone();
        }

        /// <summary>
        /// Returns true when the comparison is already decided; pbBothExist then says whether that
        /// answer is "equal" (true) or "unequal" (false). A false return means both exist and a
        /// field-by-field compare is still needed.
        /// </summary>
        protected static bool ReferenceEquals(object po1, object po2, out bool pbBothExist)
        {
            // If both are null, or both are same instance, return true.
            if (po1 == po2)
            {
                pbBothExist = true;
                return true;
            }
            // If one is null, but not both, they wont be equal
            if (po1 == null || po2 == null)
            {
                pbBothExist = false;
                return true;
            }
            // Means both are not null
            pbBothExist = true;
            return false;
        }

        /// <summary>
        /// Method to compare to IEnumerable objects.
        /// </summary>
        /// <typeparam name="T">Object type to compare</typeparam>
        /// <param name="poObj1">Object1 to compare.</param>
        /// <param name="poObj2">Object2 to compare.</param>
        /// <param name="poComparer">Comparter method.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2,
            Func<T, T, bool> poComparer)
        {
            // Same instance or both null counts as equal.
            if (poObj1 == poObj2) { return true; }

            if (poObj1 == null || poObj2 == null) { return false; }

            using (var lpObj1Enum = poObj1.GetEnumerator())
            using (var lpObj2Enum = poObj2.GetEnumerator())
            {
                // Advances both enumerators in step; the first mismatch ends the compare.
                bool lbHas1, lbHas2;
                while ((lbHas1 = lpObj1Enum.MoveNext()) & (lbHas2 = lpObj2Enum.MoveNext()))
                {
                    if (!poComparer(lpObj1Enum.Current, lpObj2Enum.Current))
                        return false;
                }
                // Return false if collections are not of the same length.
                if (lbHas1 || lbHas2)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Method to compare to IEnumerable objects.
        /// </summary>
        /// <typeparam name="T">Object type to compare</typeparam>
        /// <param name="poObj1">Object1 to compare.</param>
        /// <param name="poObj2">Object2 to compare.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2) where T : IComparable
        {
            // Uses Equals, not CompareTo; the IComparable constraint is not otherwise used.
            return ObjectsAreEqual(poObj1, poObj2, (poElement1, poElement2) => poElement1.Equals(poElement2));
        }

        /// <summary>
        /// Method to compare to nullable objects.
        /// </summary>
        /// <typeparam name="T">Object type to compare</typeparam>
        /// <param name="poObj1">Nullable object1 to compare.</param>
        /// <param name="poObj2">Nullable object2 to compare.</param>
        /// <returns>True if the nullable objects are equal, false otherwise.</returns>
        public static bool ObjectsAreEqual<T>(T? poObj1, T? poObj2) where T : struct
        {
            if (!poObj1.HasValue && !poObj2.HasValue) { return true; }

            // Only one side has a value here, since both-empty returned above.
            if (poObj1 == null || poObj2 == null) { return false; }

            return poObj1.Equals(poObj2);
        }
    }
}
