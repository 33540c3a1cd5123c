/*
 * Role values start at 1, so the default of 0 names no role.
 */
namespace Valrolin.mylife.WebService.Data.Models
{
    public enum eRoleType
    {
        Admin = 1,
        Support = 2,
        Reader = 3,
    }
}
