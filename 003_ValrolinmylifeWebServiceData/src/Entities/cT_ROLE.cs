/*
 * Role record: numeric id, name, and a flag marking administrative roles.
 */
namespace Valrolin.mylife.WebService.Data.Entities
{
    public class cT_ROLE
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsAdmin { get; set; }
    }
}
