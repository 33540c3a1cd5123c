/*
 * Parses dotted OS version strings into three-part versions, orders them field by field, and tests
 * whether two version ranges overlap. A range is one of four kinds: all versions; a bounded
 * FromVersion to ToVersion span with inclusive ends; an open-ended span from FromVersion, when
 * ToVersion is null and ToVersionIsUnlimited is set; or a single version, when ToVersion is null
 * and the flag is clear. HasIntersection handles the all-versions and bounded cases itself and
 * hands any range without ToVersion to CheckWithIntervallWithoutTo. The enums are plain value
 * lists with explicit numbers.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class cCompatibleDeviceHelper
    {
        public enum CompatibleListType
        {
            White = 0,
            Grey = 1
        }

        public enum ApproverActionType
        {
            Approve = 0,
            Reject = 1
        }

        public enum TaskType
        {
            None = 0,
            Add = 1,
            Edit = 2,
            Remove = 3
        }

        public class cSemanticOsVersion : IComparable<cSemanticOsVersion>
        {
            public int Main { get; set; }
            public int Sub { get; set; }
            public int? Sub2 { get; set; }

            /// <summary>
            /// Orders by Main, then Sub, then Sub2. A null left returns -1 even when right is also
            /// null. Sub2 is nullable, so the lifted &lt; and &gt; are both false when either Sub2
            /// is null, and that case counts as equal. ParseVersionStringToSemanticalVersionObject
            /// always sets Sub2, so this arises only for objects built by hand.
            /// </summary>
            public int Compare(cSemanticOsVersion poLeft, cSemanticOsVersion poRight)
            {
                if (poLeft == null)
                {
                    return -1;
                }
                if (poRight == null)
                {
                    return 1;
                }
                if (poLeft.Main < poRight.Main)
                {
                    return -1;
                }
                else if (poLeft.Main > poRight.Main)
                {
                    return 1;
                }
                else
                {
                    if (poLeft.Sub < poRight.Sub)
                    {
                        return -1;
                    }
                    else if (poLeft.Sub > poRight.Sub)
                    {
                        return 1;
                    }
                    else
                    {
                        if (poLeft.Sub2 < poRight.Sub2)
                        {
                            return -1;
                        }
                        else if (poLeft.Sub2 > poRight.Sub2)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }                       
                    }
                }
            }

            public static cSemanticOsVersion ParseVersionStringToSemanticalVersionObject(string ptVersionString)
            {
                cSemanticOsVersion lcRet = null;

                if (!string.IsNullOrEmpty(ptVersionString))
                {
                    lcRet = new cSemanticOsVersion();
                    const char cDot = '.';
                    string[] laVersionParts = ptVersionString.Split(cDot);
                    lcRet.Main = int.Parse(laVersionParts[0]);
                    lcRet.Sub = int.Parse(laVersionParts[1]);
                    if (laVersionParts.Length >= 3)
                    {
                        lcRet.Sub2 = int.Parse(laVersionParts[2]);
                    }
                    else
                    {
                        lcRet.Sub2 = 0;
                    }
                }

                return lcRet;
            }

            /// <summary>
            /// Since this is never null, a null poOther yields 1, so nulls sort first.
            /// </summary>
            public int CompareTo(cSemanticOsVersion poOther)
            {
                return Compare(this, poOther);
            }
        }

        public class cSemanticOsVersionIntervall
        {
            public cSemanticOsVersion FromVersion { get; set; }
            public cSemanticOsVersion ToVersion { get; set; }
            public bool ToVersionIsUnlimited { get; set; }
            public bool AllVersions { get; set; }

            /// <summary>
            /// Two bounded ranges overlap unless one ends before the other starts, and their ends
            /// are inclusive. Example: [1.0, 2.0] against [2.0, 3.0]: this starts earlier and its
            /// ToVersion 2.0 is not below 2.0, so the result is true.
            /// </summary>
            public bool HasIntersection(cSemanticOsVersionIntervall poIntervall)
            {
                if (poIntervall.AllVersions || this.AllVersions)
                {
                    return true;
                }
                else
                {
                    // The range that lacks ToVersion is passed first; if both lack it, the
                    // argument goes first.
                    if (poIntervall.ToVersion == null)
                    {
                        return CheckWithIntervallWithoutTo(poIntervall, this);
                    }
                    else if (this.ToVersion == null)
                    {
                        return CheckWithIntervallWithoutTo(this, poIntervall);
                    }
                    else
                    {
                        if (this.FromVersion.CompareTo(poIntervall.FromVersion) == 0)
                        {
                            return true;
                        }
                        else if (this.FromVersion.CompareTo(poIntervall.FromVersion) < 0)
                        {
                            if (this.ToVersion.CompareTo(poIntervall.FromVersion) < 0)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else if (poIntervall.ToVersion.CompareTo(this.FromVersion) < 0)
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            /// <summary>
            /// poIntervall has no ToVersion, so it is open-ended from FromVersion when
            /// ToVersionIsUnlimited is set, and otherwise it is the single version FromVersion.
            /// po2nd may be open-ended, a single version or bounded, and its ToVersionIsUnlimited
            /// flag is checked before its ToVersion.
            /// </summary>
            private bool CheckWithIntervallWithoutTo(cSemanticOsVersionIntervall poIntervall, cSemanticOsVersionIntervall po2nd)
            {
                if (poIntervall.ToVersionIsUnlimited)
                {
                    if (po2nd.ToVersionIsUnlimited)
                    {
                        return true;
                    }
                    else
                    {
                        if (po2nd.ToVersion == null)
                        {
                            // po2nd is the single version po2nd.FromVersion, which lies in the
                            // open range when it is not below poIntervall.FromVersion.
                            return poIntervall.FromVersion.CompareTo(po2nd.FromVersion) <= 0;
                        }
                        else
                        {
                            if (poIntervall.FromVersion.CompareTo(po2nd.ToVersion) > 0)
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    if (po2nd.ToVersionIsUnlimited)
                    {
                        // poIntervall is a single version, and it meets po2nd's open range when it
                        // is not below po2nd.FromVersion.
                        if (poIntervall.FromVersion.CompareTo(po2nd.FromVersion) >= 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (po2nd.ToVersion == null)
                        {
                            return poIntervall.FromVersion.CompareTo(po2nd.FromVersion) == 0;
                        }
                        else
                        {
                            if (poIntervall.FromVersion.CompareTo(po2nd.FromVersion) >= 0 && poIntervall.FromVersion.CompareTo(po2nd.ToVersion) <= 0)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }                          
                        }
                    }
                }
            }
        }
    }
}
