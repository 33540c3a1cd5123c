/*
 * Builds a Refit client of type T bound to the given base URL.
 */
namespace Valrolin.mylife.Apps.Services.RestCloud.Network
{
    public interface iRefitFactory
    {
        T BuildService<T>(string poUrl);
    }
}
