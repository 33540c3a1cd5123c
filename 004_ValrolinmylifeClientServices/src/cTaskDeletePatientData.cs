/*
 * Declares a class built from a cTask, with init and completeThisTask methods.
 */
namespace Valrolin.mylife.Client.Services
{
   public class cTaskDeletePatientData
    {
        public cTaskDeletePatientData(cTask poTask)
        {

        }

        public void init()
        {

        }

        public void completeThisTask()
        {

        }

    }
}
