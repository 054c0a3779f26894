namespace Boxit2.Responses
{
    /// <summary>
    /// The file or folder description the Dropbox service returns; ".tag" arrives as "tag".
    /// </summary>
    public class Metadata
    {
        public string tag;
        public string name;
        public string path_lower;
        public string path_display;
        public string id;
        public string client_modified;
        public string server_modified;
        public string rev;
        public long size;
    }
}
