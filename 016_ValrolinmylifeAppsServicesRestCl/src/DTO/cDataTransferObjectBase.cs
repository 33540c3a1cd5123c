using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Valrolin.mylife.Apps.Services.RestCloud.DTO
{
    /// <summary>
    /// Base-class for all data-transfer-objects
    /// </summary>
    [DataContract]
    public class cDataTransferObjectBase
    {

        /// <summary>
        /// Default-implementation (e.g. casting to required type is skipped).
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }


        /// <summary>
        /// Type-safe cloning
        /// </summary>
        public virtual T Clone<T>()
        {
            // Throws InvalidCastException when the runtime type of the clone is not T;
            // MemberwiseClone copies fields shallowly, so lists stay shared.
            return (T)Clone();
        }


        /// <summary>
        /// Compares the passed objects for reference equality.
        /// </summary>
        /// <param name="po1"> Object1. </param>
        /// <param name="po2"> Object2. </param>
        /// <param name="pbBothExist"> Returns whether none of the objects is null. </param>
        /// <returns> True if one of the params is 'null' or both are equal. </returns>
        protected static bool ReferenceEquals(object po1, object po2, out bool pbBothExist)
        {
            // Two nulls count as equal here and report both as existing.
            if (po1 == po2)
            {
                pbBothExist = true;
                return true;
            }
            // Exactly one null still returns true, so callers must check pbBothExist before
            // treating the result as equality.
            if (po1 == null || po2 == null)
            {
                pbBothExist = false;
                return true;
            }
            pbBothExist = true;
            return false;
        }


        protected static bool ReferenceAndContentEquals<T>(T po1, T po2, Func<T, T, bool> poComp)
        {
            // This calls object.ReferenceEquals, not the three-argument overload above; for value
            // types T both arguments are boxed separately, so it is false unless both are null.
            if (ReferenceEquals(po1, po2))
            {
                return true;
            }
            // A single null counts as equal here, unlike the enumerable overload, which returns
            // false.
            if (po1 == null || po2 == null)
            {
                return true;
            }
            return poComp(po1, po2);
        }


        protected static bool ReferenceAndContentEquals<T>(T po1, T po2)
            where T : IEquatable<T>
        {
            return ReferenceAndContentEquals(
                            po1,
                            po2,
                            (a, b) => a.Equals(b)
            );
        }


        public static bool ObjectsAreEqual<T>(T? poObj1, T? poObj2)
            where T : struct
        {
            // Nullable structs box to null when empty, so two empty values match; one empty value
            // also matches, following the rule above.
            return ReferenceAndContentEquals(
                            poObj1,
                            poObj2,
                            (a, b) => a.Value.Equals(b.Value)
                    );
        }


        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2, Func<T, T, bool> poComparer)
        {
            if (ReferenceEquals(poObj1, poObj2))
            {
                return true;
            }
            if (poObj1 == null || poObj2 == null)
            {
                // Here one null list and one non-null list are unequal, even if the other list is
                // empty.
                return false;
            }

            using (var loEnumerator1 = poObj1.GetEnumerator())
            using (var loEnumerator2 = poObj2.GetEnumerator())
            {
                var b1HasData = loEnumerator1.MoveNext();
                var b2HasData = loEnumerator2.MoveNext();

                // Elements are compared pairwise in order; order matters and each sequence is
                // enumerated only once.
                while (b1HasData && b2HasData)
                {
                    if (!poComparer(loEnumerator1.Current, loEnumerator2.Current))
                    {
                        return false;
                    }

                    b1HasData = loEnumerator1.MoveNext();
                    b2HasData = loEnumerator2.MoveNext();
                }

                // return true if both enumerator-data-states are INVALID (so both lists are finished)
                return (b1HasData == b2HasData);
            }
        }


        /// <summary>
        /// Only Equals is used, not CompareTo; the IComparable constraint just limits which T are
        /// accepted.
        /// </summary>
        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2) where T : IComparable
        {
            return ObjectsAreEqual<T>(poObj1, poObj2, (poElement1, poElement2) => (poElement1.Equals(poElement2)));
        }
    }
}
