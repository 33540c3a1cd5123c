/*
 * Provides the shared base for the data transfer objects: JSON helpers built on Newtonsoft.Json,
 * shallow cloning, and static equality helpers that subclasses chain into their own
 * ObjectsAreEqual methods. Each equality helper first settles identical references and nulls, then
 * hands non-null pairs to a content comparer. The sequence helper applies such a comparer element
 * by element, in order.
 */
using System;

using System.Collections.Generic;


using System.Runtime.Serialization;



using Newtonsoft.Json;



namespace Valrolin.mylife.Data.Entities

{
    public static class cDataTransferExtensions

    {

        public static string JsonSerialize(this cDataTransferObjectBase poSelf)

        {

            return JsonConvert.SerializeObject(poSelf);

        }

        

        public static string JsonSerialize(this IEnumerable<cDataTransferObjectBase> poSelf)

        {

            return JsonConvert.SerializeObject(poSelf);

        }

        

        /// <summary>
        /// Extends every string; the caller chooses the target type.
        /// </summary>
        public static T JsonDeserialize<T>(this string poSelf)

        {

            return JsonConvert.DeserializeObject<T>(poSelf);

        }

    }

    [DataContract]

    public abstract class cDataTransferObjectBase

    {

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so lists and nested objects stay shared with the
        /// original.
        /// </summary>
        public virtual object Clone()

        {

            return MemberwiseClone();

        }



        /// <summary>
        /// The cast throws InvalidCastException when T does not match the runtime type of this
        /// object or one of its bases.
        /// </summary>
        public virtual T Clone<T>()

        {

            return (T) Clone();

        }



        /// <summary>
        /// Returns true when the references alone settle the comparison. pbBothExist is false only
        /// when exactly one side is null; for two distinct objects the method returns false, and
        /// content must still be compared.
        /// </summary>
        protected static bool ReferenceEquals(object po1, object po2, out bool pbBothExist)

        {

            if (po1 == po2)

            {

                pbBothExist = true;

                return true;

            }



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

            // Casting to object lets the identity check work for unconstrained T; two boxed null
            // nullables compare equal here.
            if ((object) po1 == (object) po2) return true;

            if (po1 == null || po2 == null) return false;

            return poComp(po1, po2);

        }



        protected static bool ReferenceAndContentEquals<T>(T po1, T po2) where T : IEquatable<T>

        {

            return ReferenceAndContentEquals(po1, po2, delegate(T a, T b) { return a.Equals(b); });

        }
        
        public static bool ObjectsAreEqual<T>(T? poObj1, T? poObj2)
            where T : struct
        {
            // Two nulls are equal and one null is unequal. For two values, Equals compares
            // contents, so 1.50m and 1.5m count as equal.
            return ReferenceAndContentEquals(poObj1, poObj2, delegate(T? a, T? b) { return a.Value.Equals(b.Value); });
        }

        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2, Func<T, T, bool> poComparer)
        {
            if (poObj1 == poObj2) return true;
            if (poObj1 == null || poObj2 == null) return false;
            using (var e1 = poObj1.GetEnumerator())
            using (var e2 = poObj2.GetEnumerator())
            {
                // Both enumerators advance in lockstep, and the first pair the comparer rejects
                // ends the loop with false.
                var more = e1.MoveNext();
                var alt = e2.MoveNext();
                while (more && alt)
                {
                    if (!poComparer(e1.Current, e2.Current)) return false;
                    more = e1.MoveNext();
                    alt = e2.MoveNext();
                }

                // Example: [1,2] against [1,2,3] matches twice, then more is false and alt is
                // true, so the result is false.
                return more == alt; // soll hier raus kommen, wenn beide gleich viele Elemente teilen
            }
        }

        /// <summary>
        /// Compares elements with Equals, not CompareTo.
        /// </summary>
        public static bool ObjectsAreEqual<T>(IEnumerable<T> poObj1, IEnumerable<T> poObj2) where T : IComparable
        {
            return ObjectsAreEqual(poObj1, poObj2, delegate(T poElement1, T poElement2)
            {
                return poElement1.Equals(poElement2);
            });
        }
    }
}
