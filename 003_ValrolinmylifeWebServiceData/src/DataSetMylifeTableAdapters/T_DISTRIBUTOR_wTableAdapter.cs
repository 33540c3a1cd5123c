/*
 * Declares an internal table adapter class whose only member is an empty parameterless
 * constructor.
 */
using System.Data.SqlClient;

namespace Valrolin.mylife.WebService.Data.DataSetMylifeTableAdapters
{
    internal class T_DISTRIBUTOR_wTableAdapter
    {
        public T_DISTRIBUTOR_wTableAdapter()
        {
        }
    }
}
