using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Stored as int with the therapy: CSII is the pump, MDI the pen therapy.
    /// </summary>
    public enum eDiabetesTherapyType
    {
        NoInput = 0,
        CSII = 1,
        MDI = 2,
        Other = 3
    }

    public static class cDiabetesTherapyTypeExtensions
    {
        /// <summary>
        /// The texts are the keys the therapy control matches the selection by.
        /// </summary>
        public static string GetTranslation(this eDiabetesTherapyType peTherapyType)
        {
            switch (peTherapyType)
            {
                case eDiabetesTherapyType.CSII:
                    return MylifeTranslationDesigner.GetString("CSII");
                case eDiabetesTherapyType.MDI:
                    return MylifeTranslationDesigner.GetString("MDI");
                case eDiabetesTherapyType.Other:
                    return MylifeTranslationDesigner.GetString("Other");
                default:
                    return string.Empty;
            }
        }
    }
}
