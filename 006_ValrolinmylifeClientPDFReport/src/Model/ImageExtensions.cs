/*
 * Maps each eImage value to an embedded resource name and a size rectangle, then loads and caches
 * the image on demand. GetImage is the entry point: it returns a cached entry if there is one,
 * otherwise it looks up the metadata and sends SVG names to LoadSvgFileOrFallback and all other
 * names to LoadBitmapOrFallback. Both loaders read through GetsvgFromFile or GetBitmapFromFile,
 * which return null on any failure, and then retry with the fallback image, throwing only when the
 * fallback is also missing. The loaders, not GetImage, write into the shared CachedImages
 * dictionary, so a later call for the same eImage reuses the first result.
 */
using Svg.Skia;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Valrolin.mylife.CommonUIResources;
using System.Linq;

namespace Valrolin.mylife.Client.PDFReport.Model
{
    internal static class ImageExtensions
    {
        /// <summary>
        /// Folder segment placed as {0} in IMAGE_PATH for every image not flagged as regional.
        /// </summary>
        private const string ICONS = "PDFReport";

        /// <summary>
        /// Folder segment used instead when Path gets pbIsRegionalImage true; in the table only the
        /// two logo entries do so.
        /// </summary>
        private const string REGIONALRESOURCES = "RegionalResources";

        /// <summary>
        /// Used when an eImage has no entry in Images or its SVG fails to load. FALLBACKIMAGE_SVG,
        /// IMAGE_PATH and the folder names are constants, so this initializer can call Path even
        /// though they are declared further down.
        /// </summary>
        internal static cImageMetaData FallbackImageSvg = new cImageMetaData(Path(FALLBACKIMAGE_SVG), new SKRect(0, 0, 100, 100));

        /// <summary>
        /// Bitmap counterpart of FallbackImageSvg; its 100 by 100 rectangle becomes the ImageSize
        /// whenever the bitmap fallback is used.
        /// </summary>
        internal static cImageMetaData FallbackImageBitmap = new cImageMetaData(Path(FALLBACKIMAGE_BITMAP), new SKRect(0, 0, 100, 100));

        /// <summary>
        /// Each rectangle is stored unchanged as the ImageSize of the loaded image. SKRect takes
        /// left, top, right, bottom, so the logo rectangle (10, 10, 50, 50) is 40 by 40 with a
        /// 10,10 offset, while (0, 0, 6.5, 9) for TimelineBgLabel is 6.5 wide and 9 tall. The
        /// extension of each name decides which loader GetImage picks.
        /// </summary>
        internal static IDictionary<eImage, cImageMetaData> Images = new Dictionary<eImage, cImageMetaData>()
        {
            { eImage.YPSLogo, new cImageMetaData(Path("LOG_YPS_DC.svg",true), new SKRect(10, 10, 50, 50 ) )},
            { eImage.MylifeLogo, new cImageMetaData(Path("LOG_MY_DC.svg",true), new SKRect(10, 10, 50, 50) )},
            { eImage.TimelineBgLabel, new cImageMetaData(Path("dataEntry_bg_gruen.png"), new SKRect(0, 0, 6.5f, 9))},
            { eImage.TimelineBolusPenLabel, new cImageMetaData(Path("dataEntry_bolusPen.png"), new SKRect(0, 0, 4.75f, 9.5f))},
            { eImage.TimelineBolusPumpLabel, new cImageMetaData(Path("evtBolusPump.png"), new SKRect(0, 0, 9.5f, 9.5f))},
            { eImage.TimelineCarbsLabel, new cImageMetaData(Path("dataEntry_carbs.png"), new SKRect(0, 0, 7, 9.5f))},
            { eImage.TimelineExerciseLabel, new cImageMetaData(Path("dataEntry_exercise.png"), new SKRect(0, 0, 10.1f, 9.5f))},
            { eImage.TimelineMarkerLabel, new cImageMetaData(Path("dataEntry_marker_enabled.png"), new SKRect(0, 0, 10, 10))},
            { eImage.TimelineNotesLabel, new cImageMetaData(Path("dataEntry_notes.png"), new SKRect(0, 0, 6.85f, 7))},
            { eImage.TimelineBasalLabel, new cImageMetaData(Path("lastValues_basalPump.png"), new SKRect(0, 0, 9.1f, 8))},
            { eImage.TimelineBasalPenLabel, new cImageMetaData(Path("dataEntry_basal@2x.png"), new SKRect(0, 0, 4, 12.5f))},

            { eImage.MarkerPostMeal, new cImageMetaData(Path("MarkerPostMeal.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerMissedMeal, new cImageMetaData(Path("MarkerMissedMeal.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerPreBedtime, new cImageMetaData(Path("MarkerPreBedtime.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerExercise, new cImageMetaData(Path("MarkerExercise.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerSickness, new cImageMetaData(Path("MarkerSickness.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerSpecialEvent, new cImageMetaData(Path("MarkerSpecialEvent.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerMissedBolus, new cImageMetaData(Path("MarkerMissedBolus.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerKetones, new cImageMetaData(Path("MarkerKetones.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerStress, new cImageMetaData(Path("MarkerStress.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerMenstruation, new cImageMetaData(Path("MarkerMenstruation.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerAlcohol, new cImageMetaData(Path("MarkerAlcohol.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.MarkerPremeal, new cImageMetaData(Path("MarkerPremeal.svg"), new SKRect(0, 0, 12, 12))},

            /*Image content for Grids*/
            { eImage.PDFBG, new cImageMetaData(Path("ic_4_0100_bg_filled_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFWhiteBg, new cImageMetaData(Path("ic_4_0101_bg_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFCarbs, new cImageMetaData(Path("ic_4_0110_carbs_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFExercise, new cImageMetaData(Path("ic_4_0120_exercise_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFBasal, new cImageMetaData(Path("basal.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFInsulinSetChange, new cImageMetaData(Path("ic_4_0040_infset_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBoluEntryLight, new cImageMetaData(Path("ic_3_0181_ypu_bolus_entry_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolusExtendedEntryLight, new cImageMetaData(Path("ic_3_0191_ypu_bolus_extended_entry_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolusCombinationEntryLight, new cImageMetaData(Path("ic_3_0201_ypu_bolus_combination_entry_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBasalLight, new cImageMetaData(Path("ic_3_0210_ypu_basal_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBasalALight, new cImageMetaData(Path("ic_3_0220_ypu_basal_a_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuTemporaryBasalCLight, new cImageMetaData(Path("ic_3_0270_ypu_temporary_basal_c_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuTotalInsulinPerDayLight, new cImageMetaData(Path("ic_3_0340_ypu_total_insulin_per_day_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpActivatedLight, new cImageMetaData(Path("ic_3_0350_ypu_pump_activated_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpDeactivatedLight, new cImageMetaData(Path("ic_3_0360_ypu_pump_deactivated_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpDateChangedLight, new cImageMetaData(Path("ic_3_0370_ypu_pump_date_changed_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpTimeChangedLight, new cImageMetaData(Path("ic_3_0380_ypu_pump_time_changed_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuRotReturenedLight, new cImageMetaData(Path("ic_3_0420_ypu_rot_returned_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuCannulaPrimingLight, new cImageMetaData(Path("ic_3_0430_ypu_cannula_priming_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpAlertLight, new cImageMetaData(Path("ic_3_0460_ypu_pump_alert_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPumpIndicationLight, new cImageMetaData(Path("ic_3_0470_ypu_pump_indication_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolucActiveLight, new cImageMetaData(Path("ic_3_0480_ypu_bolus_active_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolusStoppedLight, new cImageMetaData(Path("ic_3_0500_ypu_bolus_stopped_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolusLight, new cImageMetaData(Path("ic_3_0520_ypu_bolus_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuBolusLight0180Arrow, new cImageMetaData(Path("ic_3_0180_ypu_bolus_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFNoseLight, new cImageMetaData(Path("ic_4_0030_nose_light.svg"), new SKRect(0, 0, 12, 12))},
            { eImage.PDFYpuPrimingLIght, new cImageMetaData(Path("ic_3_0490_ypu_priming_light.svg"), new SKRect(0, 0, 12, 12))},


            /*Image to show if no date to Plot*/
            { eImage.NoDataToPlot, new cImageMetaData(Path("empty-states_800.png"), new SKRect(0, 0, 800, 800))}
        };

        /// <summary>
        /// Filled only by the two loaders below and keyed by eImage alone; nothing here removes
        /// entries.
        /// </summary>
        internal static IDictionary<eImage, cImageData> CachedImages = new Dictionary<eImage, cImageData>();

        /// <summary>
        /// Builds the resource name from the folder and file name. For example, "MarkerAlcohol.svg"
        /// becomes "Valrolin.mylife.CommonUIResources.PDFReport.MarkerAlcohol.svg". Regional images
        /// come from the RegionalResources folder instead.
        /// </summary>
        private static string Path(string ptImageName, bool pbIsRegionalImage = false)
        {
            var lt_Path = "";

            if (!pbIsRegionalImage)
            {
                lt_Path = string.Format(IMAGE_PATH, ICONS, ptImageName);
            }
            else
            {
                lt_Path = string.Format(IMAGE_PATH, REGIONALRESOURCES, ptImageName);
            }

            return lt_Path;
        }

        private const string FALLBACKIMAGE_SVG = "FallbackImage.svg";

        private const string FALLBACKIMAGE_BITMAP = "FallbackImage.jpg";

        private const string IMAGE_PATH = "Valrolin.mylife.CommonUIResources.{0}.{1}";

        /// <summary>
        /// Example: eImage.MarkerAlcohol is not cached yet and its name ends in "svg", so it is
        /// loaded as an SVG and cached, while eImage.TimelineCarbsLabel ends in "png" and goes to
        /// the bitmap loader. Passing pbUseManifestStream false makes the SVG path read from the
        /// working directory instead of the embedded resources.
        /// </summary>
        internal static cImageData GetImage(this eImage peImage, bool pbUseManifestStream = true)
        {
            // The key is the eImage only, so the pbUseManifestStream value of the first call
            // decides the cached result for all later calls.
            if (!CachedImages.TryGetValue(peImage, out var loData))
            {
                var loMetaData = GetImageData(peImage);

                // An eImage missing from Images gets both fallbacks. The SVG loader runs first and
                // stores its SVG-only entry under the key, so the bitmap loader's ContainsKey
                // check then skips adding, and the combined object returned here is built fresh
                // rather than taken from the cache.
                if (loMetaData == null)
                {
                    var svgImageData = LoadSvgFileOrFallback(loMetaData, peImage, pbUseManifestStream);
                    var svgBitMapData = LoadBitmapOrFallback(loMetaData, peImage);

                    return new cImageData()
                    {
                        Image = svgBitMapData.Image,
                        SvgImage = svgImageData.SvgImage,
                        ImageSize = svgBitMapData.ImageSize
                    };
                }

                // The comparison is case-sensitive, so only names ending in lowercase "svg" take
                // the SVG path; png and jpg names go to the bitmap loader.
                if (loMetaData.Item1.EndsWith("svg"))
                {
                    loData = LoadSvgFileOrFallback(loMetaData, peImage, pbUseManifestStream);
                   
                }
                else
                {
                    //load bitmap
                    loData = LoadBitmapOrFallback(loMetaData, peImage, pbUseManifestStream);
                }
            }
            return loData;
        }

        /// <summary>
        /// Decodes the named bitmap, or the bitmap fallback if that gives null, and caches the
        /// result only if the key is still free. When the fallback is used the ImageSize also
        /// switches to its 100 by 100 rectangle. Throws FileNotFoundException when even the
        /// fallback cannot be decoded.
        /// </summary>
        private static cImageData LoadBitmapOrFallback(cImageMetaData poMetaData, eImage peImage, bool pbUseManifestStream = false)
        {
            SKBitmap loBitmap = null;
            if (poMetaData != null)
            {
                loBitmap = GetBitmapFromFile(poMetaData.Item1, pbUseManifestStream);
            }

            // Also reached when poMetaData is null, which is how GetImage asks for a pure
            // fallback.
            if (loBitmap == null)
            {
                poMetaData = FallbackImageBitmap;

                loBitmap = GetBitmapFromFile(FallbackImageBitmap.Item1, pbUseManifestStream);
                if (loBitmap == null)
                {
                    throw new FileNotFoundException("FallbackImage not found: " + FallbackImageBitmap.Item1);
                }
            }

            var loData = new cImageData()
            {
                Image = loBitmap,
                ImageSize = poMetaData.Item2
            };

            // Needed because GetImage's fallback path calls this after the SVG loader has already
            // stored an entry for the same key.
            if (!CachedImages.ContainsKey(peImage))
            {
                CachedImages.Add(peImage, loData);
            }

            return loData;
        }

        /// <summary>
        /// SVG counterpart of LoadBitmapOrFallback, with the same rules for null metadata and
        /// fallback.
        /// </summary>
        private static cImageData LoadSvgFileOrFallback(cImageMetaData poMetaData, eImage peImage, bool pbUseManifestStream = true)
        {
            SKSvg loImage = null;

            if (poMetaData != null)
            {
                loImage = GetsvgFromFile(poMetaData.Item1, pbUseManifestStream);
            }

            if (loImage == null)
            {
                poMetaData = FallbackImageSvg;

                loImage = GetsvgFromFile(poMetaData.Item1, pbUseManifestStream);
                if (loImage == null)
                {
                    throw new FileNotFoundException("FallbackImage not found: " + FallbackImageSvg.Item1);
                }
            }

            var loData = new cImageData()
            {
                SvgImage = loImage,
                ImageSize = poMetaData.Item2
            };

            // Dictionary.Add throws ArgumentException on a duplicate key, so this may only run for
            // an eImage not yet in CachedImages, as GetImage ensures.
            CachedImages.Add(peImage, loData);

            return loData;
        }

        /// <summary>
        /// Reads from the embedded resources of the assembly holding cUICoreResourcesModule and
        /// decodes at the size and pixel format the codec reports. A missing resource
        /// (GetManifestResourceStream returns null), an undecodable stream or any other exception
        /// yields null, which the loaders take as the signal to use the fallback.
        /// </summary>
        public static SKBitmap GetBitmapFromFile(string ptFileName, bool pbUseManifestStream)
        {
            var assembly = typeof(cUICoreResourcesModule).GetTypeInfo().Assembly;
            try
            {
                using (Stream loStream = assembly.GetManifestResourceStream(ptFileName))
                {
                    var codec = SKCodec.Create(loStream);

                    SKBitmap bitmap = new SKBitmap(codec.Info);

                    // Decodes straight into the bitmap's own pixel buffer.
                    codec.GetPixels(bitmap.Info, bitmap.GetPixels());

                    return bitmap;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception, including a missing resource or file, returns null so the caller falls
        /// back.
        /// </summary>
        private static SKSvg GetsvgFromFile(string ptFileName, bool pbUseManifestResourceStream = true)
        {
            SKSvg loSVG = new SKSvg();
            var assembly = typeof(cUICoreResourcesModule).GetTypeInfo().Assembly;

            Stream lost_Stream = null;

            try
            {
                if (pbUseManifestResourceStream)
                {
                    lost_Stream = assembly.GetManifestResourceStream(ptFileName);
                }
                else
                {
                    // The resource name doubles as the file name, so the file must carry the full
                    // dotted name, for example
                    // "Valrolin.mylife.CommonUIResources.PDFReport.MarkerAlcohol.svg" in the
                    // current directory.
                    ptFileName = System.IO.Path.Combine(Directory.GetCurrentDirectory(), ptFileName);

                    //Debugging purpose: Load SVG file directly from file system to avoid building app.
                    lost_Stream = File.OpenRead(ptFileName);
                }

                loSVG.Load(lost_Stream);

                return loSVG;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Disposes the stream after Load on success and on failure alike.
                if (lost_Stream != null) lost_Stream.Dispose();
            }
        }

        /// <summary>
        /// Returns null rather than throwing for an eImage without an entry; GetImage turns that
        /// null into the fallback path.
        /// </summary>
        private static cImageMetaData GetImageData(eImage peImage)
        {
            if (!Images.TryGetValue(peImage, out var loMetaData))
            {
                return null;
            }

            return loMetaData;
        }

        /// <summary>
        /// Item1 is the full resource name built by Path and Item2 the rectangle that becomes
        /// ImageSize.
        /// </summary>
        internal class cImageMetaData : Tuple<string, SKRect>
        {
            public cImageMetaData(string fileName, SKRect dim) : base(fileName, dim)
            {

            }

        }
    }
}
