// Example caller of the UploadAndDownload component (job 26), as another script would use it: it
// carries the component, subscribes to all its events and shows what they report.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class UploadAndDownloadCaller : MonoBehaviour
{
    public Text progress, downloaded, saved, uploaded, error;
    UploadAndDownload transfer;
    static UploadAndDownloadCaller current;

    static UploadAndDownloadCaller()
    {
        UploadAndDownload.onProgress += p => current.progress.text = "download " + p;
        UploadAndDownload.onUploadProgress += p => current.progress.text = "upload " + p;
        UploadAndDownload.onDownloadComplete += d => current.downloaded.text = d.bytes.Length + " bytes: " + d.text;
        UploadAndDownload.onSaved += path => current.saved.text = path;
        UploadAndDownload.onUploadComplete += msg => current.uploaded.text = msg;
        UploadAndDownload.onError += err => current.error.text = err;
    }

    void Start()
    {
        current = this;
        transfer = gameObject.GetComponent<UploadAndDownload>();
    }

    public void Download(string url, bool toDisk) { transfer.Download(url, toDisk, false); }
    public void UploadFile(string url, string folder, string file) { transfer.UploadFile(url, folder, file); }
    public void UploadBytes(string url, string folder, string name, string text) { transfer.UploadBytes(url, folder, name, Encoding.UTF8.GetBytes(text)); }
}
