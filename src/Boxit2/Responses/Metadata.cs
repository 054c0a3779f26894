namespace Boxit2.Responses
{
    /// <summary>
    /// The file or folder description the Dropbox service returns; ".tag" arrives as "tag".
    /// </summary>
    public class Metadata
    {
        public string tag;
        public string name;
        public string server_modified;
        public long size;
    }
}
