namespace Boxit2.Responses
{
    /// <summary>
    /// What a sync did with a file: nothing, pulled the remote copy or pushed the local one.
    /// </summary>
    public enum SyncResultEnum
    {
        NoChange,
        Downloaded,
        Uploaded
    }
}
