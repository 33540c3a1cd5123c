namespace Valrolin.mylife.Client.Entities.Constants
{
    /// <summary>
    /// How the bolus calculator treats the insulin on board (IOB). Stored as its number in the
    /// bolus calculator settings and as text in the bolus event values.
    /// </summary>
    public enum eIOBHandlingMode
    {
        Unknown,
        None,
        SubtractFromCorrectionOnly,
        SubtractFromCorrectionAndMeal,
        BolusCalculatorAdvised,
        Adopt,
        CreateChild
    }
}
