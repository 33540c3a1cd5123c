/*
 * Reuses the 1.0 patient record unchanged under the 1.5 namespace, adding no members.
 */
using Valrolin.mylife.Data.Entities._1_0;

namespace Valrolin.mylife.Data.Entities._1_5
{
    public class cPatientDTO : _1_0.cPatientDTO
    {
    }
}
