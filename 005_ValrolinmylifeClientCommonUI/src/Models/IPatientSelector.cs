using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    /// <summary>
    /// Exposes a readable and writable selected cPatient.
    /// </summary>
    public interface IPatientSelector
    {
        cPatient SelectedPatient { get; set; }
    }
}
