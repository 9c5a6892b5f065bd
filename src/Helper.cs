namespace PurgeModifier
{
    /// <summary>
    /// Helper
    /// The texts the window shows and the named values of the purge sample.
    /// </summary>
    public static class Helper
    {
        public const string purgeFailedMessage = "The purge sample failed. Check the purge method and the instrument, then try again.";

        //The purge method file, found in the current project's Acquisition Methods folder
        public const string purgeMethodName = "Purge.dam";
        public const string purgeSetName = "Purge";
        public const string purgeSampleName = "Purge";
        public const string purgeDataFileName = "Purge";
        //The run time of the purge method, which the progress bar measures against
        public const double purgeExpectedTimeSeconds = 60;

        public static string PurgeStatus(PURGE_STATUS status)
        {
            switch (status)
            {
                case PURGE_STATUS.QueueBusy:
                    return "Queue busy";
                case PURGE_STATUS.Initializing:
                    return "Initializing";
                case PURGE_STATUS.Purging:
                    return "Purging";
                case PURGE_STATUS.Ready:
                    return "Ready";
                case PURGE_STATUS.Complete:
                    return "Complete";
                case PURGE_STATUS.Aborted:
                    return "Aborted";
                case PURGE_STATUS.Error:
                    return "Error";
                default:
                    return "DMS not installed";
            }
        }
    }
}
