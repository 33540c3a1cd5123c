using System;

namespace Valrolin.mylife.Core.Common.Exceptions
{
    /// <summary>
    /// Thrown when the patient administration cannot be switched off.
    /// </summary>
    public class cPatientAdministrationLockedException : Exception
    {
    }
}
