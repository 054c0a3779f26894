namespace Boxit2
{
    using Boxit2.Complex_Requests;
    using Boxit2.Requests;
    using Boxit2.Responses;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using UnityEngine;

    /// <summary>
    /// The Dropbox client of the scene; it runs the BoxitRequest coroutines. Each call steps its
    /// coroutine to the end (WWW answers at once), so the callbacks have run when it returns.
    /// baseUrl and token are set in the scene (the start's --dropbox option sets baseUrl).
    /// </summary>
    public class BoxitClient : MonoBehaviour
    {
        public string baseUrl = "http://127.0.0.1:8714";
        public string token = "stand-in";
        public List<BoxitRequest> requests = new List<BoxitRequest>();

        private void RunRequest(Func<BoxitRequest, IEnumerator> coroutine)
        {
            BoxitRequest request = new BoxitRequest(this.RemoveRequest);
            this.requests.Add(request);
            IEnumerator steps = coroutine(request);
            while (steps.MoveNext())
            {
            }
        }

        private void RemoveRequest(BoxitRequest request)
        {
            this.requests.Remove(request);
            request.Dispose();
        }

        private static void Log(string message)
        {
            Debug.Log(message);
        }

        private static string PathArg(string remotePath)
        {
            return JsonUtility.ToJson(new CreateFolderArg { path = remotePath });
        }

        private ParameterCollection Headers(string apiArg)
        {
            ParameterCollection parameters = new ParameterCollection();
            parameters.AddHeader("Authorization", "Bearer " + this.token);
            if (apiArg != null)
            {
                parameters.AddHeader("Dropbox-API-Arg", apiArg);
            }
            parameters.AddHeader("Content-Type", (apiArg != null) ? "application/octet-stream" : "application/json");
            return parameters;
        }

        /// <summary>
        /// Returns null on success, else the error.
        /// </summary>
        public string DownloadFile(string remotePath, string localPath)
        {
            string error = null;
            string url = this.baseUrl + "/2/files/download?authorization=" + Uri.EscapeDataString("Bearer " + this.token) + "&arg=" + Uri.EscapeDataString(PathArg(remotePath));
            this.RunRequest(r => r.DownloadFile(url, remotePath, localPath, true, (id, path) => { }, (id, p) => { }, (id, m) => error = m, (id, m) => error = m, Log, this.RemoveRequest));
            return error;
        }

        /// <summary>
        /// Returns the new remote metadata, or null with the error set.
        /// </summary>
        public Metadata UploadFile(string localPath, string remotePath, out string error)
        {
            string failed = null;
            Metadata result = null;
            ParameterCollection parameters = this.Headers("{\"path\":\"" + remotePath + "\",\"mode\":\"overwrite\"}");
            this.RunRequest(r => r.UploadFile(this.baseUrl + "/2/files/upload", parameters, localPath, remotePath, (id, m) => result = m, (id, p) => { }, (id, m) => failed = m, Log, this.RemoveRequest));
            error = failed;
            return result;
        }

        /// <summary>
        /// Posts a JSON body to an endpoint answering a Metadata (get_metadata, delete,
        /// create_folder); returns it, or null with the error set.
        /// </summary>
        public Metadata PostMetadata(string endpoint, string jsonData, out string error)
        {
            string failed = null;
            Metadata result = null;
            this.RunRequest(r => r.Post<Metadata>(this.baseUrl + endpoint, this.Headers(null), jsonData, (id, m) => result = m, (id, m) => failed = m, Log, this.RemoveRequest));
            error = failed;
            return result;
        }

        public Metadata GetMetadata(string remotePath, out string error)
        {
            return this.PostMetadata("/2/files/get_metadata", PathArg(remotePath), out error);
        }

        public Metadata DeleteFile(string remotePath, out string error)
        {
            return this.PostMetadata("/2/files/delete", PathArg(remotePath), out error);
        }

        public Metadata CreateFolder(string remotePath, out string error)
        {
            return this.PostMetadata("/2/files/create_folder", PathArg(remotePath), out error);
        }

        private static DateTime ServerTime(Metadata metadata)
        {
            return DateTime.Parse(metadata.server_modified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Syncs one local file with its remote copy: the newer side wins (a missing local file
        /// counts as 1900, a missing remote one as older than any), and afterwards both carry the
        /// remote modification time, so the next sync finds no change.
        /// </summary>
        public void Sync(SyncMap map)
        {
            string error;
            map.remoteMetadata = this.GetMetadata(map.remotePath, out error);
            if (map.remoteMetadata == null && !error.Contains("not_found"))
            {
                map.failure(map.syncRequestId, error);
                return;
            }
            DateTime local = map.LatestTime.ToUniversalTime();
            DateTime remote = (map.remoteMetadata != null) ? ServerTime(map.remoteMetadata) : DateTime.MinValue;
            SyncResultEnum result = SyncResultEnum.NoChange;
            if (remote > local)
            {
                map.aboutToDownload?.Invoke();
                error = this.DownloadFile(map.remotePath, map.localPath);
                result = SyncResultEnum.Downloaded;
            }
            else if (local > remote && map.localFile != null)
            {
                map.aboutToUpload?.Invoke();
                map.remoteMetadata = this.UploadFile(map.localPath, map.remotePath, out error) ?? map.remoteMetadata;
                result = SyncResultEnum.Uploaded;
            }
            if (error != null && result != SyncResultEnum.NoChange)
            {
                map.failure(map.syncRequestId, error);
                return;
            }
            if (result != SyncResultEnum.NoChange)
            {
                map.localFile = new FileInfo(Path.Combine(Application.persistentDataPath, map.localPath));
                map.LatestTime = ServerTime(map.remoteMetadata).ToLocalTime();
            }
            map.success(map.syncRequestId, map.remoteMetadata, result);
        }
    }
}
