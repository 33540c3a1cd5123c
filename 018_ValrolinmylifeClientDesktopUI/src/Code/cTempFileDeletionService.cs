/*
 * Creates a cTempFileDeletion lazily and returns that same instance afterwards; the application
 * service passed to later calls is ignored.
 */
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.DesktopUI.Code
{
    public class cTempFileDeletionService
    {
        private cTempFileDeletion moTempFileDeletion;

        public cTempFileDeletion GetTempFileDeleter(iApplicationService poApplicationService)
        {
            return moTempFileDeletion ?? (moTempFileDeletion = new cTempFileDeletion(poApplicationService));
        }
    }
}
