/*
 * Holds the status object for waiting on an online sync and lets callers mark an authentication
 * problem or completion on it. The first instance created is kept in the static moSyncManager so
 * other code can reach it, and later instances do not replace it. The status object is shared by
 * reference, so the setters change what every holder of it sees.
 */
namespace Valrolin.mylife.Client.Services.Startup
{
    public class cSyncManager
    {
        private cWaitingForSyncOnline moWaitingFor;

        private cWaitingForGuidsOfLocalDirectory moWaitingForGuidsOfLocalDirectory;


        public static cSyncManager moSyncManager;

        public cSyncManager(cWaitingForSyncOnline poWaitingFor)
        {
            // Only the first constructed manager becomes the static one. Later managers still
            // work, but through their own status object.
            if (moSyncManager == null)
            {
                moSyncManager = this;
            }
            moWaitingFor = poWaitingFor;
        }

        public void setAuthenticationErrorTrue()
        {
            // This throws if the manager was built with a null status, because the flag is set on
            // the held object.
            moWaitingFor.ClientHasAuthenticationProblem = true;
        }

        public cWaitingForSyncOnline getStatus()
        {
            return moWaitingFor;
        }

        public void setStatus(cWaitingForSyncOnline poWaitingFor)
        {
            moWaitingFor = poWaitingFor;
        }

        public void setStatusForWaitingForSyncOnlineAsFinished()
        {
            moWaitingFor.IsFinished = true;
        }

    }

    class cWaitingForGuidsOfLocalDirectory
    {
        public cWaitingForGuidsOfLocalDirectory()
        {
            
        }
    }
}
