/*
 * Contract exposing the selected patient and an event carrying cPatientChangedEventArgs, in the
 * usual sender-plus-args delegate shape.
 */
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
    public delegate void SelectedPatientChangeEventHandler(object sender, cPatientChangedEventArgs e);

    public interface iCurrentPatientChangeNotifier
    {
        event SelectedPatientChangeEventHandler SelectedPatientChangedEvent;
        cPatient SelectedPatient { get; }
    }
}
