/*
 * Wraps a culture name as a serializable locale that compares by name and displays the culture's
 * native name, capitalized and cut before any parenthesized part. Only Name is serialized. The
 * string constructor builds the CultureInfo and RTL at once; otherwise the CultureInfo is built
 * lazily from Name, which also sets RTL.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Core.AppLanguage.Language
{
    [DataContract]
    public class cLocale : IEquatable<cLocale>
    {
        private CultureInfo moCultureInfo;

        [DataMember(Name = "Name")]
        public String Name { get; set; }
        public Boolean RTL { get; set; }

        public string DisplayName 
        {
            get {
                // Uppercases only the first character of the native name: "abc (xyz)" becomes "Abc
                // (xyz)", and the cut below returns "Abc " with the trailing space kept.
                var loDisplayName = CultureInfo.NativeName.First().ToString().ToUpper() + String.Join(string.Empty, CultureInfo.NativeName.Skip(1));

                if (loDisplayName.Contains("("))
                {
                    return loDisplayName.Substring(0,loDisplayName.IndexOf("("));
                }

                return CultureInfo.NativeName.First().ToString().ToUpper() + String.Join(string.Empty, CultureInfo.NativeName.Skip(1));
            } 
        }
        private CultureInfo CultureInfo
        {
             get
             {
                if (moCultureInfo == null)
                {
                     moCultureInfo = new CultureInfo(Name);
                     // RTL is not a data member, so after deserialization or the parameterless
                     // constructor it stays false until this getter first runs.
                     RTL = moCultureInfo.TextInfo.IsRightToLeft;
               }
               return moCultureInfo;
             }
        }

        public cLocale()
        {
        }

        public cLocale(string ptCultureName)
        {
            var loCultureInfo = new CultureInfo(ptCultureName);
            moCultureInfo = loCultureInfo;
            Name = loCultureInfo.TextInfo.CultureName;
            RTL = loCultureInfo.TextInfo.IsRightToLeft;
        }

        public bool Equals(cLocale poOther)
        {
            if (poOther == null) { return false; }
            // The comparison is ordinal and case-sensitive, so names that differ only in case are
            // unequal.
            return string.CompareOrdinal(this.Name, poOther.Name) == 0;
        }

        public override bool Equals(object poOther)
        {
            if(poOther == null) { return false; }
            var loOtherLocale = poOther as cLocale;
            return loOtherLocale != null && Equals(loOtherLocale);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public override string ToString()
        {
          
            if (DisplayName.Contains("("))
            {
                  return DisplayName.Substring(0, DisplayName.IndexOf("("));
            }
            return DisplayName;

        }
    }
}
