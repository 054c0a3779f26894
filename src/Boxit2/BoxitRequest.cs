/*
 * Runs one HTTP operation as a coroutine over Unity's WWW: downloading a file into persistent data
 * storage, downloading an image into a texture, posting form or JSON data and parsing the JSON
 * reply, or uploading a local file. Each coroutine polls the WWW once per frame and reports
 * progress through callbacks. It then reports through success, warning or failure callbacks tagged
 * with this request's id. The removeRequest delegate passed to each coroutine replaces the one
 * given to the constructor, and lets the owner drop the request when a run ends. The id is built
 * from the local time plus a counter shared by all instances.
 */
namespace Boxit2
{
    using Boxit2.Responses;
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using UnityEngine;

    public class BoxitRequest
    {
        /// <summary>
        /// Numeric id built from the local time digits and the counter; Dispose sets it to zero.
        /// </summary>
        private long _requestId;
        /// <summary>
        /// Shared by all instances and cycling through 1 to 1000, so ids made within the same
        /// ten-thousandth of a second differ for up to 1000 requests.
        /// </summary>
        private static int _requestCounter = 0;
        private WWW _www;
        /// <summary>
        /// Lets the owner drop this request; the stop helpers call it, and so does the end of each
        /// successful run.
        /// </summary>
        private Action<BoxitRequest> _removeRequest;

        public BoxitRequest(Action<BoxitRequest> removeRequest)
        {
            // The counter goes from 999 to 1000, then back to 1 on the next request; the format
            // below pads it to four digits, so 7 becomes 0007.
            _requestCounter = (_requestCounter > 999) ? 1 : (_requestCounter + 1);
            // Joins 14 time digits with the 4 counter digits; 18 digits fit in a long, and a
            // leading zero in the month simply drops out in the conversion.
            this._requestId = Convert.ToInt64(DateTime.Now.ToString("MMddHHmmssffff") + _requestCounter.ToString("0000"));
            this._removeRequest = removeRequest;
        }

        /// <summary>
        /// Reports the message with this request's id, then asks the owner to remove the request;
        /// the caller still has to stop its own coroutine afterwards.
        /// </summary>
        private void _ErrorAndStop(string message, Action<long, string> failure)
        {
            failure(this.RequestId, message);
            this._removeRequest(this);
        }

        /// <summary>
        /// Works like _ErrorAndStop but goes through the warning callback; it is used when a
        /// download is skipped.
        /// </summary>
        private void _WarnAndStop(string message, Action<long, string> warning)
        {
            warning(this.RequestId, message);
            this._removeRequest(this);
        }

        /// <summary>
        /// Zeroes the id and releases the WWW, if there is one; it does not call the remove
        /// callback.
        /// </summary>
        public void Dispose()
        {
            this._requestId = 0L;
            if (this._www != null)
            {
                this._www.Dispose();
            }
        }

        /// <summary>
        /// localPath is relative to Application.persistentDataPath; progress is reported as 0, then
        /// live values, then 1, and -1 when the run ends.
        /// </summary>
        public IEnumerator DownloadFile(string url, string remotePath, string localPath, bool overwriteLocal, Action<long, string> success, Action<long, float> progress, Action<long, string> warning, Action<long, string> failure, Action<string> log, Action<BoxitRequest> removeRequest)
        {
            this._removeRequest = removeRequest;
            // An existing file is kept unless overwriteLocal is true, and in that case no request
            // is made.
            if (File.Exists(Application.persistentDataPath + "/" + localPath) && !overwriteLocal)
            {
                this._WarnAndStop(string.Format("File already exists locally at [{0}] and overwrite is set to false. No download performed.", localPath), warning);
                yield break;
            }
            log(string.Format("Downloading. url: {0}", url));
            this._www = new WWW(url);
            progress(this.RequestId, 0f);
            // Yielding null makes Unity resume the coroutine on the next frame, so progress is
            // polled once per frame.
            while (!this._www.isDone)
            {
                progress(this.RequestId, this._www.progress);
                yield return null;
            }
            progress(this.RequestId, 1f);
            // A non-empty error ends the run with a -1 progress report and a failure callback.
            if (!string.IsNullOrEmpty(this._www.error))
            {
                progress(this.RequestId, -1f);
                this._ErrorAndStop(this._www.error, failure);
                yield break;
            }
            log(string.Format("Download return information: [{0}]", this._www.text));
            if (this._www.bytes != null)
            {
                FileStream writeStream = null;
                try
                {
                    // FileMode.Create truncates any existing file, which the overwrite check above
                    // allowed.
                    writeStream = new FileStream(Application.persistentDataPath + "/" + localPath, FileMode.Create, FileAccess.Write);
                    writeStream.Write(this._www.bytes, 0, this._www.bytes.Length);
                    writeStream.Close();
                    writeStream.Dispose();
                    success(this.RequestId, localPath);
                }
                catch (Exception exception)
                {
                    // The stream is null if the constructor threw; otherwise it is closed so the
                    // file handle is released before the failure is reported.
                    if (writeStream != null)
                    {
                        writeStream.Close();
                        writeStream.Dispose();
                    }
                    progress(this.RequestId, -1f);
                    this._ErrorAndStop(string.Format("Failed to download file [{0}] to local path [{1}]. Error: ", remotePath, localPath) + exception.Message, failure);
                    yield break;
                }
            }
            else
            {
                // With no body bytes, success still fires, carrying this message instead of the
                // local path.
                success(this.RequestId, "File data was empty.");
            }
            // The request is removed before the final -1 progress report.
            this._removeRequest(this);
            progress(this.RequestId, -1f);
        }

        /// <summary>
        /// width and height only size the initial texture; LoadImage resizes it to the decoded
        /// image.
        /// </summary>
        public IEnumerator DownloadThumbnail(string url, string remotePath, int width, int height, Action<long, Texture2D> success, Action<long, float> progress, Action<long, string> failure, Action<string> log, Action<BoxitRequest> removeRequest)
        {
            this._removeRequest = removeRequest;
            log(string.Format("Downloading thumbnail. url: {0}", url));
            this._www = new WWW(url);
            progress(this.RequestId, 0f);
            while (!this._www.isDone)
            {
                progress(this.RequestId, this._www.progress);
                yield return null;
            }
            progress(this.RequestId, 1f);
            if (!string.IsNullOrEmpty(this._www.error))
            {
                // On error the failure callback fires without a -1 progress report, unlike in
                // DownloadFile.
                this._ErrorAndStop(this._www.error, failure);
            }
            else
            {
                log(string.Format("Download return information: [{0}]", this._www.text));
                if (this._www.bytes != null)
                {
                    Texture2D tex = new Texture2D(width, height);
                    tex.LoadImage(this._www.bytes);
                    success(this.RequestId, tex);
                }
                else
                {
                    success(this.RequestId, null);
                }
                this._removeRequest(this);
                progress(this.RequestId, -1f);
            }
        }

        /// <summary>
        /// Without jsonData the fields are posted as a form; otherwise the UTF-8 JSON is the body
        /// and parameters.headers are sent with it.
        /// </summary>
        public IEnumerator Post<T>(string url, ParameterCollection parameters, string jsonData, Action<long, T> success, Action<long, string> failure, Action<string> log, Action<BoxitRequest> removeRequest)
        {
            this._removeRequest = removeRequest;
            // Null parameters fail at once with id -1 instead of this request's id, and no request
            // is made.
            if (parameters == null)
            {
                failure(-1L, "Failed to Post <" + typeof(T).ToString() + ">. url: " + url + ". No parameters supplied");
            }
            else
            {
                log(string.Format("Posting <{0}>. url: {1}", typeof(T).ToString(), url));
                if (string.IsNullOrEmpty(jsonData))
                {
                    // A form post sends only the fields; the collection's headers are not passed
                    // here.
                    this._www = new WWW(url, parameters.ToForm());
                }
                else
                {
                    UTF8Encoding encoding = new UTF8Encoding();
                    this._www = new WWW(url, encoding.GetBytes(jsonData), parameters.headers);
                }
                while (!this._www.isDone)
                {
                    yield return null;
                }
                if (!string.IsNullOrEmpty(this._www.error))
                {
                    // The response text is appended to the error, so the body returned with the
                    // error reaches the failure callback.
                    this._ErrorAndStop(this._www.error + " -- " + this._www.text, failure);
                }
                else
                {
                    log(string.Format("Post <{0}> return information: {1}", typeof(T).ToString(), this._www.text));
                    if (!string.IsNullOrEmpty(this._www.text))
                    {
                        // Renames the JSON key .tag to tag, because a C# field cannot be named
                        // .tag and JsonUtility matches keys to field names; every occurrence in
                        // the text is replaced.
                        T results = JsonUtility.FromJson<T>(this._www.text.Replace(".tag", "tag"));
                        success(this._requestId, results);
                    }
                    else
                    {
                        // An empty reply yields default(T), which is null for class types.
                        success(this._requestId, default(T));
                    }
                    this._removeRequest(this);
                }
            }
        }

        public long RequestId
        {
            get
            {
                return this._requestId;
            }
        }

        /// <summary>
        /// The whole local file is read into memory and sent as the raw body with
        /// parameters.headers.
        /// </summary>
        public IEnumerator UploadFile(string url, ParameterCollection parameters, string localPath, string remotePath, Action<long, Metadata> success, Action<long, float> progress, Action<long, string> failure, Action<string> log, Action<BoxitRequest> removeRequest)
        {
            this._removeRequest = removeRequest;
            log(string.Format("Uploading. url: {0}", url));
            localPath = Path.Combine(Application.persistentDataPath, localPath);
            FileInfo file = new FileInfo(localPath);
            // FileMode.Open throws if the file is missing, before any callback runs or any request
            // is made.
            FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            long numBytes = file.Length;
            byte[] data = br.ReadBytes((int) numBytes);
            br.Close();
            fs.Close();
            fs.Dispose();
            this._www = new WWW(url, data, parameters.headers);
            progress(this.RequestId, 0f);
            while (!this._www.isDone)
            {
                // uploadProgress tracks the body being sent, rather than the download of the
                // reply.
                progress(this.RequestId, this._www.uploadProgress);
                yield return null;
            }
            progress(this.RequestId, 1f);
            if (!string.IsNullOrEmpty(this._www.error))
            {
                progress(this.RequestId, -1f);
                this._ErrorAndStop(this._www.error, failure);
            }
            else
            {
                log(string.Format("Upload return information: [{0}]", this._www.text));
                if (!string.IsNullOrEmpty(this._www.text))
                {
                    // The same .tag renaming as in Post, then the text is parsed into Metadata.
                    Metadata results = JsonUtility.FromJson<Metadata>(this._www.text.Replace(".tag", "tag"));
                    success(this._requestId, results);
                }
                else
                {
                    success(this._requestId, null);
                }
                this._removeRequest(this);
                progress(this.RequestId, -1f);
            }
        }
    }
}
