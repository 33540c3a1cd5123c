namespace Valrolin.mylife.Client.CommonUI.Models
{
    /// <summary>
    /// Two date picker property kinds: Period and Range.
    /// </summary>
    public enum eDatePickerProperty{ Period, Range, }
}
