/*
 * Contract for a store that adds activity records and returns all of them.
 */
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface IActivityDataSource
    {
        cActivityDTO AddActivity(cActivityDTO poActivity);
        cActivityDTO[] GetActivities();
    }
}
