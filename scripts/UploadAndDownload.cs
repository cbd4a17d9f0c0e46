/*
 * Runs one web transfer at a time through Unity's WWW class. Download and the two upload methods
 * refuse to start while another transfer is active; otherwise they create a WWW request and set a
 * busy flag. Update polls that request every frame, raising progress events while it runs and,
 * once it is done, either an error event or a completion event. A finished download is copied into
 * the data struct and, if auto-save was asked for, written under the folder chosen by
 * SetDirectoryToSave in Start. Only one WWW object is held, and starting a new transfer disposes
 * the previous one and clears the stored data.
 */
using UnityEngine;
using System.IO;
using System;

public class UploadAndDownload : MonoBehaviour {


    /// <summary>
    /// Subfolder name appended to the platform's base location; if it is empty, Start logs an error
    /// and leaves path empty.
    /// </summary>
    public string folder = "Easy Download";
    private string path = "";

    /// <summary>
    /// The single request shared by every transfer; Update reads it only while one of the two busy
    /// flags is set.
    /// </summary>
    WWW www = null;

    #region EVENTS 

    /// <summary>
    /// An error is occured.
    /// </summary>
    public delegate void ErrorInDownload(string err);
    public static event ErrorInDownload onError;


    /// <summary>
    /// file Saved to the desired patn
    /// </summary>
    public delegate void Saved(string path);
    public static event Saved onSaved;


    /// <summary>
    /// On File download progress.
    /// </summary>
    public delegate void Progress(float progress);
    public static event Progress onProgress;

    /// <summary>
    /// On File upload progress.
    /// </summary>
    public delegate void UploadComplete(string msg);
    public static event Progress onUploadProgress;


    /// <summary>
    /// File Downloaded Successfully.
    /// </summary>
    public delegate void Complete(Data data);
    public static event Complete onDownloadComplete;
    public static event UploadComplete onUploadComplete;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Last Downloaded Data
    /// </summary>
    public Data DownloadedData {
        get {
            return data;
        }
    }


    /// <summary>
    /// Is any file downloading ?
    /// </summary>
    public bool IsDownloading {
        get {
            return isDownloading;
        }
    }


    /// <summary>
    /// Is any file uploading ?
    /// </summary>
    public bool IsUploading {
        get {
            return isUploading;
        }
    }


    #endregion

    #region VARIABLES

    /// <summary>
    /// Downloaded data
    /// </summary>
    public Data data;

    bool isDownloading;
    bool isUploading;

    /// <summary>
    /// Save location in the device. normally Desktop for windows and Somewhere -
    /// persistant_Path in android.
    /// </summary>
    public Environment.SpecialFolder destination;
    /// <summary>
    /// Copied from the isAutoSave argument of Download, and cleared after each finished or failed
    /// transfer.
    /// </summary>
    bool willSave;




    /// <summary>
    /// File Download data
    /// </summary>

    public struct Data {
        public string text;
        public Texture2D texture;
        public byte[] bytes;
        public string url;

    }
    #endregion

    #region UNITY
    void Start() {
        if (folder == "") {
            Debug.LogError("No Folder Name");
            return;
        }
        SetDirectoryToSave();


    }

    void Update() {
        // Returning here when idle keeps Update from touching www before any request exists.
        if (!isDownloading && !isUploading) return;

        if (!www.isDone) {
            if (isDownloading)
                onProgress(www.progress);
            else if (isUploading)
                onUploadProgress(www.uploadProgress);
        } else if (!String.IsNullOrEmpty(www.error)) {
            isDownloading = false;
            isUploading = false;
            willSave = false;
            onError(www.error);
        } else {
            if (isDownloading) {
                isDownloading = false;
                // Each read of the finished request is wrapped separately, so a failure on one
                // (for example texture on non-image content) does not block the others; text and
                // texture fall back to null.
                try {
                    data.url = www.url;
                    data.bytes = www.bytes;
                } catch { }
                try {
                    data.text = www.text;
                } catch {
                    data.text = null;
                }
                try {
                    data.texture = www.texture;
                } catch {
                    data.texture = null;
                }


                // Listeners receive the data before the disk write, so any save error is raised
                // after the completion event.
                onDownloadComplete(data);

                if (willSave) SaveToDisk(www.bytes, WWW.UnEscapeURL(Path.GetFileName(www.url)));
                willSave = false;


            } else if (isUploading) {
                isUploading = false;
                onUploadComplete(www.text);
            }
        }
    }

    #endregion
    /// <summary>
    /// Downloads a file.
    /// </summary>
    /// <param name="url">Target Url.</param>
    /// <param name="isAutoSave">If true the download file will be saved to disk
    /// automatically. otherwise you have to save it manually.</param>
    /// <param name="fromDisk">Is the file is store on disk and you want to read it from disk 
    /// rather than from internet?</param>
    public void Download(string url, bool isAutoSave, bool fromDisk) {
        if (isDownloading) {
            onError("Another downloading is in progress.");
            return;
        }
        if (isUploading) {
            onError("Another uploading is in progress.");
            return;
        }

        willSave = isAutoSave;
        string targetUrl = url;

        if (fromDisk) {
            targetUrl = url.Contains("file://") ? url : "file://" + url;
        }

        targetUrl = targetUrl.Replace(" ", "%20");


        Debug.Log("Target Url : " + targetUrl);
        // Disposing also clears data, so the previous DownloadedData is gone once a new transfer
        // starts.
        if (www != null) Dispose();

        www = new WWW(targetUrl);

        isDownloading = true;


    }

    /// <summary>
    /// Starts the request without checking the busy flags, so callers must check them first.
    /// </summary>
    private void Upload(string url, string folderPath, string fileName, byte[] bytes) {
        string targetUrl = url;

        targetUrl = targetUrl.Replace(" ", "%20");


        Debug.Log("Target Url : " + targetUrl);
        if (www != null) Dispose();

        WWWForm form = new WWWForm();


        // The form carries the destination folder, the current frame count, and the bytes as the
        // "file" part under the given name.
        form.AddField("path", folderPath);
        form.AddField("frameCount", Time.frameCount.ToString());

        form.AddBinaryData("file", bytes, fileName);
        www = new WWW(targetUrl, form);



        isUploading = true;

    }


    public void UploadFile(string webUrl, string folderPath, string filePath) {
        if (isDownloading) {
            onError("Another downloading is in progress.");
            return;
        }
        if (isUploading) {
            onError("Another uploading is in progress.");
            return;
        }

        // A read failure is reported through onError and leaves isUploading false, so no request
        // starts.
        string name = Path.GetFileName(filePath);
        try {
            byte[] bytes = File.ReadAllBytes(filePath);

            Upload(webUrl, folderPath, name, bytes);
        } catch (Exception e) {
            onError("Error in file reading\n" + e);
        }


    }

    public void UploadBytes(string webUrl, string folderPath, string fileName, byte[] bytes) {
        if (isDownloading) {
            onError("Another downloading is in progress.");
            return;
        }
        if (isUploading) {
            onError("Another uploading is in progress.");
            return;
        }

        Upload(webUrl, folderPath, fileName, bytes);
    }

    private void SaveToDisk(byte[] bytes, string fileName) {

        try {
            string target = Path.Combine(path, fileName);

            // Rejects names that resolve outside path, such as "../x", which would otherwise be
            // written above the save folder.
            if (!IsInsideFolder(path, target)) {
                onError("File Not Saved. Invalid file name: " + fileName);
                return;
            }

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            File.WriteAllBytes(target, bytes);


            onSaved(target);

        } catch (Exception e) {
            onError("File Not Saved. " + e);
        }

    }

    /// <summary>
    /// Adding a trailing separator to the base makes the prefix test match whole folder names, so
    /// "/data/Easy Download" does not accept "/data/Easy DownloadX/f".
    /// </summary>
    private static bool IsInsideFolder(string folderPath, string filePath) {
        string baseFull = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        string fileFull = Path.GetFullPath(filePath);
        return fileFull.StartsWith(baseFull, StringComparison.Ordinal);
    }

    private void SetDirectoryToSave() {
        path = Path.Combine(Application.persistentDataPath, folder);



        // Desktop editors and players use the destination special folder instead of
        // persistentDataPath.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
           Application.platform == RuntimePlatform.OSXEditor ||
           Application.platform == RuntimePlatform.WindowsPlayer ||
           Application.platform == RuntimePlatform.OSXPlayer) {

            string _path = Environment.GetFolderPath(destination);
            path = Path.Combine(_path, folder);

        }

        // On Android, /storage/sdcard0 replaces persistentDataPath when that directory exists.
        if (Application.platform == RuntimePlatform.Android && Directory.Exists("/storage/sdcard0")) {
            path = Path.Combine("/storage/sdcard0", folder);
        }

        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

    }

    /// <summary>
    /// Clears every data field before releasing the request.
    /// </summary>
    private void Dispose() {
        data.bytes = null;
        data.text = null;
        data.texture = null;
        data.url = null;

        www.Dispose();
    }

}
