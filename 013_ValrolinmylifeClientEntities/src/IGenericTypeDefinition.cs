/*
 * Contract for a type definition that exposes its integer identifier.
 */
namespace Valrolin.mylife.Client.Entities;

public interface IGenericTypeDefinition
{
    int GetId();
}
