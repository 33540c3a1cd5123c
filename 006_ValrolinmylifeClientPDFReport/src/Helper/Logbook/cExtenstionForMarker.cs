/*
 * Turns comma-separated marker code strings into MyLifeMarkerType values, and those values into
 * sets of marker icons for the logbook timeline. DeserializeMarkerList splits and trims the string
 * and passes each piece to TryDeserializeMarker. That method matches the piece against the cMarker
 * codes and drops unknown codes. GetMarkerImageListFromMarkerList then adds one icon per
 * recognised marker to a set the caller supplies. cTimeLineValueDrawerBg.AddMarkersWithIconsByBg
 * chains these two extension methods for each blood glucose event that carries markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Valrolin.mylife.Client.PDFReport.Model;
using static Valrolin.mylife.Client.PDFReport.Helper.Logbook.cTimeLineValueDrawerBg;

namespace Valrolin.mylife.Client.PDFReport.Helper.Logbook
{
    public static class cExtenstionForMarker
    {
        /// <summary>
        /// Determines the marker from string reference.
        /// </summary>
        /// <param name="ptSelf">the serialized marker sting.</param>
        /// <returns>the deserialized list of markers.</returns>
        internal static List<MyLifeMarkerType> DeserializeMarkerList(this string ptSelf)
        {
            // The result is a new list in every case, so callers can chain on it without a null
            // check; null, empty or whitespace-only input gives an empty list.
            var markerList = new List<MyLifeMarkerType>();

            if (!string.IsNullOrWhiteSpace(ptSelf))
            {
                // Only commas separate codes, and each piece is trimmed, so "P1, EX" gives "P1"
                // and "EX", which become PreMeal and Exercise. An unknown piece such as "XY" is
                // skipped, and a repeated code is added again.
                foreach (var tSingleMarker in ptSelf.Split(','))
                {
                    MyLifeMarkerType eDeserializedMarker;

                    if (TryDeserializeMarker(tSingleMarker.Trim(), out eDeserializedMarker))
                    {
                        markerList.Add(eDeserializedMarker);
                    }
                }
            }

            return markerList;
        }

        /// <summary>
        /// The string switch compares exactly and case-sensitively, so "p1" or "SI " does not
        /// match; DeserializeMarkerList trims pieces before calling.
        /// </summary>
        internal static bool TryDeserializeMarker(string ptMarker, out MyLifeMarkerType peMarker)
        {
            switch (ptMarker)
            {
                case cMarker.PRE_MEAL:
                    peMarker = MyLifeMarkerType.PreMeal;
                    break;
                case cMarker.POST_MEAL:
                    peMarker = MyLifeMarkerType.PostMeal;
                    break;
                case cMarker.PRE_BEDTIME:
                    peMarker = MyLifeMarkerType.PreBedtime;
                    break;
                case cMarker.MISSED_MEAL:
                    peMarker = MyLifeMarkerType.MissedMeal;
                    break;
                case cMarker.EXERCISE:
                    peMarker = MyLifeMarkerType.Exercise;
                    break;
                case cMarker.SICKNESS:
                    peMarker = MyLifeMarkerType.Sickness;
                    break;
                case cMarker.SPECIAL_EVENT:
                    peMarker = MyLifeMarkerType.SpecialEvent;
                    break;
                case cMarker.MISSED_BOLUS:
                    peMarker = MyLifeMarkerType.MissedBolus;
                    break;
                case cMarker.KETONES:
                    peMarker = MyLifeMarkerType.Ketones;
                    break;
                case cMarker.STRESS:
                    peMarker = MyLifeMarkerType.Stress;
                    break;
                case cMarker.MENSTRUATION:
                    peMarker = MyLifeMarkerType.Menstruation;
                    break;
                case cMarker.ALCOHOL:
                    peMarker = MyLifeMarkerType.Alcohol;
                    break;
                case cMarker.CONTROL_MEASURE:
                    peMarker = MyLifeMarkerType.ControlMeasure;
                    break;
                case cMarker.CALIBRATION:
                    peMarker = MyLifeMarkerType.Calibration;
                    break;
                default:
                    // -1 is not a declared member of MyLifeMarkerType, so callers must check the
                    // false return value before using peMarker.
                    peMarker = (MyLifeMarkerType)(-1);
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Determines the image date based on given marker and extends the given image render list.
        /// </summary>
        internal static ISet<cImageData> GetMarkerImageListFromMarkerList(
            this List<MyLifeMarkerType> poMarkerList,
            ISet<cImageData> poEndList)
        {
            // For a null or empty marker list, the supplied set comes back unchanged.
            if (poMarkerList == null || !poMarkerList.Any()) {
                return poEndList;
            }

            // Icons are added into the caller's set, which is also the return value, so the call
            // can end a chain and the set keeps anything already in it.
            foreach (var eMarkerType in poMarkerList)
            {
                switch (eMarkerType)
                {
                    case MyLifeMarkerType.Alcohol:
                        poEndList.Add(eImage.MarkerAlcohol.GetImage(true));
                        break;
                    case MyLifeMarkerType.Exercise:
                        poEndList.Add(eImage.MarkerExercise.GetImage(true));
                        break;
                    case MyLifeMarkerType.Ketones:
                        poEndList.Add(eImage.MarkerKetones.GetImage(true));
                        break;
                    case MyLifeMarkerType.Menstruation:
                        poEndList.Add(eImage.MarkerMenstruation.GetImage(true));
                        break;
                    case MyLifeMarkerType.MissedBolus:
                        poEndList.Add(eImage.MarkerMissedBolus.GetImage(true));
                        break;
                    case MyLifeMarkerType.MissedMeal:
                        poEndList.Add(eImage.MarkerMissedMeal.GetImage(true));
                        break;
                    case MyLifeMarkerType.PostMeal:
                        poEndList.Add(eImage.MarkerPostMeal.GetImage(true));
                        break;
                    case MyLifeMarkerType.PreBedtime:
                        poEndList.Add(eImage.MarkerPreBedtime.GetImage(true));
                        break;
                    case MyLifeMarkerType.PreMeal:
                        poEndList.Add(eImage.MarkerPremeal.GetImage(true));
                        break;
                    case MyLifeMarkerType.Sickness:
                        poEndList.Add(eImage.MarkerSickness.GetImage(true));
                        break;
                    case MyLifeMarkerType.SpecialEvent:
                        poEndList.Add(eImage.MarkerSpecialEvent.GetImage(true));
                        break;
                    case MyLifeMarkerType.Stress:
                        poEndList.Add(eImage.MarkerStress.GetImage(true));
                        break;
                    // ControlMeasure and Calibration are recognised markers but add no icon; any
                    // enum value not listed also adds nothing.
                    case MyLifeMarkerType.ControlMeasure:
                        break;
                    case MyLifeMarkerType.Calibration:
                        break;
                }
            }

            return poEndList;
        }

        /// <summary>
        /// These codes are matched exactly by the switch in TryDeserializeMarker, so no two may
        /// share a value, since duplicate case labels do not compile. A code may not contain a
        /// comma, because DeserializeMarkerList splits on commas. Short codes such as "S" do not
        /// match longer ones such as "SI".
        /// </summary>
        public static class cMarker
        {
            public const string PRE_MEAL = "P1";
            public const string POST_MEAL = "P2";
            public const string PRE_BEDTIME = "T8";
            public const string MISSED_MEAL = "MM";
            public const string EXERCISE = "EX";
            public const string SICKNESS = "SI";
            public const string SPECIAL_EVENT = "FX";
            public const string MISSED_BOLUS = "BV";
            public const string KETONES = "++";
            public const string STRESS = "S";
            public const string MENSTRUATION = "M";
            public const string ALCOHOL = "AL";
            public const string CONTROL_MEASURE = "CS";
            public const string CALIBRATION = "CB";
        }
    }
}
