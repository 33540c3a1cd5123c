namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Pump generation, from the master software version: 1.0/1.1, 1.5 and Dose.
    /// </summary>
    public enum eQuarovoPumpVersion
    {
        Unknown = 0,
        QuarovoPump = 1,
        QuarovoPump15 = 2,
        QuarovoPumpDose = 3
    }
}
