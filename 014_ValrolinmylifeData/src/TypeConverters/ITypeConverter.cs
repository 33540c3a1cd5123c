namespace Valrolin.mylife.Data.TypeConverters
{
    /// <summary>
    /// Marker for the type converters that cDataModule registers.
    /// </summary>
    public interface ITypeConverter
    {
    }
}
