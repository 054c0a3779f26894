/*
 * Holds the state of one sync between a local file and a remote path: request ids, the remote
 * Metadata, and callbacks for transfers, progress, success and failure.
 */
namespace Boxit2.Complex_Requests
{
    using Boxit2.Responses;
    using System;
    using System.IO;

    public class SyncMap
    {
        public long getMetadataRequestId;
        public string localPath;
        public FileInfo localFile;
        /// <summary>
        /// Returns the later of creation and last write time, or a fixed early date when there is
        /// no file; the setter writes both times and does nothing without a file.
        /// </summary>
        public DateTime LatestTime
        {
            get
            {
                if (this.localFile == null)
                {
                    return Convert.ToDateTime("01/01/1900");
                }
                return ((this.localFile.CreationTime <= this.localFile.LastWriteTime) ? this.localFile.LastWriteTime : this.localFile.CreationTime);
            }
            set
            {
                if (this.localFile != null)
                {
                    this.localFile.CreationTime = value;
                    this.localFile.LastWriteTime = value;
                }
            }
        }
        public long syncRequestId;
        public string remotePath;
        public Metadata remoteMetadata;
        public Action aboutToDownload;
        public Action aboutToUpload;
        public Action<long, Metadata, SyncResultEnum> success;
        public Action<long, float> progress;
        public Action<long, string> failure;
    }
}
