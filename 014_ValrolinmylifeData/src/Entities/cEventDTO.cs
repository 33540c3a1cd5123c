/*
 * Reuses the _1_5 event type unchanged under this namespace and adds no members.
 */
namespace Valrolin.mylife.Data.Entities
{
    public class cEventDTO : Valrolin.mylife.Data.Entities._1_5.cEventDTO
    {
    }
}
