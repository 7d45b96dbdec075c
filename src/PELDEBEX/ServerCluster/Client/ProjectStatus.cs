namespace PELDEBEX.ServerCluster.Client
{
    /// <summary>
    /// Names of the project statuses the sync tells apart.
    /// </summary>
    public static class ProjectStatus
    {
        public const string JobCanceled = "Job Canceled";
    }
}
