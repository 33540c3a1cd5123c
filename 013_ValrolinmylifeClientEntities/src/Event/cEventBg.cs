/*
 * Blood glucose event. FromValueIn builds one from a number in a given unit, the value hooks
 * return and format it in the user's preferred unit through iFormatting, and the formatted device
 * information turns comma-separated marker codes into translated labels using a marker table
 * shared by all instances.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.Entities.Event
{
    public class cEventBg : cEvent
    {
        #region Public =============================================================================


        #region Properties ========================================================================
        public sBloodGlucose Value { get => moValue; set => SetProperty(() => Value, ref moValue, value); }
        #endregion Properties

        #region Methods ===========================================================================
        /// <summary>
        /// Only milligrams per decilitre and millimoles per litre are accepted; any other unit
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        public static cEventBg FromValueIn(decimal pdValue, eBloodGlucoseUnit peBloodGlucoseUnit)
        {
            switch (peBloodGlucoseUnit)
            {
                case eBloodGlucoseUnit.MG_DL:
                    return new cEventBg() { Value = sBloodGlucose.FromMgDl(pdValue) };

                case eBloodGlucoseUnit.MmolL:
                    return new cEventBg() { Value = sBloodGlucose.FromMmolL(pdValue) };

                default: throw new ArgumentOutOfRangeException(nameof(peBloodGlucoseUnit), peBloodGlucoseUnit, null);
            }

        }

        public override decimal GetValueAsDecimal(iFormatting poFormatting)
        {
            return poFormatting.GetBloodGlucoseInPreferredUnits(Value);
        }

        public override string GetValueAsText(iFormatting poFormatting)
        {
            // Formats the same number GetValueAsDecimal returns, so the text and numeric views
            // always agree.
            return poFormatting.GetFormattedDecimal(GetValueAsDecimal(poFormatting));
        }

        public override string GetFormattedInformationFromDevice()
        {
            string SourceString = string.Empty;
            string[] Token;
            // A non-null Marker wins even when it is empty, in which case InformationFromDevice is
            // not consulted and the result is empty text.
            if (Marker != null)
            {
                SourceString = Marker;
            }
            else if (InformationFromDevice != null)
            {
                SourceString = InformationFromDevice;
            }
            else
            {
                return "";
            }

            // Tokens are not trimmed, so " A" will not match a table key "A". If "A" maps to
            // resource key K, "A,B" becomes the translation of K followed by ", B", and unknown
            // tokens pass through unchanged.
            Token = SourceString.Split(',');
            for (int i = 0; i < Token.Length; i++)
            {
                if (!cMisc.IsNullOrEmpty(Token[i]) && moMarkersCollection.ContainsKey(Token[i]))
                {
                    Token[i] = MylifeTranslationDesigner.GetString(moMarkersCollection[Token[i]]);
                }
            }

            return String.Join(", ", Token);

        }

        #endregion Methods
        #endregion Public
        #region Private ============================================================================

        #region Fields ============================================================================
        private sBloodGlucose moValue;
        /// <summary>
        /// Loaded once when the type is first used and shared read-only by all instances.
        /// </summary>
        static Dictionary<string, string> moMarkersCollection = cCommonContants.GetMarkersCollection();
        #endregion Fields
        #endregion Private

    }
}
