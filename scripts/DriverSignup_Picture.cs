/*
 * Shows a live camera feed on a RawImage and lets the driver capture frames from it. The driver
 * photo is PNG-encoded and uploaded with ServiceHelper.UploadDriverImage. The licence, car and
 * insurance photos are written as PNG files under the app's persistent data path. The driver ID
 * comes from DriverSignUp_5.DrverID when the scene starts, and it names the upload and each saved
 * file. Each capture method works only while the camera is playing; otherwise it starts the camera
 * and asks the user to try again. Next stops the camera and loads the trip list scene.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using SimpleJSON;


public class DriverSignup_Picture : MonoBehaviour
{

    public string deviceName;
    WebCamTexture wct;
    public RawImage rawImg;

    public Text msg;

    public Image imgLoader;

    public long DriverID;

    public Vector3 size = new Vector3(100, 10, 100);

    public Texture2D heightmap;

    private string _SavePath = string.Empty;
    /// <summary>
    /// Counts the photos saved to disk; it is only incremented here.
    /// </summary>
    private int _CaptureCounter;

    // Use this for initialization
    void Start()
    {
        DriverID = DriverSignUp_5.DrverID;

        Debug.Log("Picture============DriverID:" + DriverID);
        _SavePath = Application.persistentDataPath + "/Documents";
        Debug.Log(_SavePath);

        gameObject.AddComponent<MeshRenderer>();

        WebCamDevice[] devices = WebCamTexture.devices;

        Debug.Log("No of Devices:" + devices.Length);
        // With no camera the name stays empty; the camera then never plays, and each tap asks to
        // try again.
        deviceName = devices.Length > 0 ? devices[0].name : string.Empty;
        // The size and frame rate are a request; captures read the real size from wct.width and
        // wct.height.
        wct = new WebCamTexture(deviceName, 500, 500, 12);
        rawImg.texture = wct;
        rawImg.material.mainTexture = wct;

        // This only checks an authorization that was already granted; it does not ask the user for
        // one.
        if (Application.HasUserAuthorization(UserAuthorization.WebCam))
        {
            wct.Play();
        }
        else
        {
            msg.text = "No camera access.";
        }
        Debug.Log("************************************" + deviceName + "000000000000000");
    }

    void Update()
    {
        if (wct.isPlaying)
        {

            rawImg.texture = wct;
            rawImg.material.mainTexture = wct;
        }
    }

    public void TakeSnapshot()
    {
        msg.text = string.Empty;
        if (wct.isPlaying)
        {
            // Sizing the texture from the running camera makes its pixel count match GetPixels,
            // for example 640×480 gives 307200 pixels.
            Texture2D snap = new Texture2D(wct.width, wct.height);
            snap.SetPixels(wct.GetPixels());
            snap.Apply();

            byte[] imageBytes;
            imageBytes = snap.EncodeToPNG();
            // The temporary texture is destroyed right after encoding, since the PNG bytes are all
            // the upload needs.
            Destroy(snap);
            Debug.Log("bytes Length:" + imageBytes.Length);

            // The message follows the upload's result, once it comes back.
            StartCoroutine(ServiceHelper.UploadDriverImage(DriverID, imageBytes, "driver", (string www) =>
            {
                Debug.Log(www);

                var N = JSON.Parse(www);
                int successCount = 0;
                if (N != null)
                {
                    successCount = N["success"].AsInt;
                }
                msg.text = successCount == 1 ? "**Photo taken successfully" : "**Please try again.";

            }));
        }
        else
        {
            // Starting the camera here means the next tap can capture, once a frame is playing.
            wct.Play();
            msg.text = "**Please try again.";
        }
    }

    public void TakeDriverLicensePhoto()
    {
        msg.text = string.Empty;
        if (wct.isPlaying)
        {
            Texture2D snap = new Texture2D(wct.width, wct.height);
            snap.SetPixels(wct.GetPixels());
            snap.Apply();

            string m_StrDirectory = _SavePath;

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            m_StrDirectory = m_StrDirectory + "/DriverLicensePhoto";

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            // The file is named by driver ID, so a retake replaces the earlier one; driver 42
            // writes Documents/DriverLicensePhoto/42.png.
            File.WriteAllBytes(m_StrDirectory + "/" + DriverID.ToString() + ".png", snap.EncodeToPNG());
            Destroy(snap);

            _CaptureCounter++;

            msg.text = "**Photo taken successfully";
        }
        else
        {
            wct.Play();
            msg.text = "**Please try again.";
        }

    }

    public void TakeCarPhoto()
    {
        msg.text = string.Empty;
        if (wct.isPlaying)
        {
            Texture2D snap = new Texture2D(wct.width, wct.height);
            snap.SetPixels(wct.GetPixels());
            snap.Apply();

            string m_StrDirectory = _SavePath;

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            m_StrDirectory = m_StrDirectory + "/DriverCarPhoto";

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            // Same layout as the licence photo, in the DriverCarPhoto folder, one file per driver
            // ID.
            File.WriteAllBytes(m_StrDirectory + "/" + DriverID.ToString() + ".png", snap.EncodeToPNG());
            Destroy(snap);

            _CaptureCounter++;

            msg.text = "**Photo taken successfully";

        }
        else
        {
            wct.Play();
            msg.text = "**Please try again.";
        }
    }

    public void TakeInsurancePhoto()
    {
        msg.text = string.Empty;
        if (wct.isPlaying)
        {
            Texture2D snap = new Texture2D(wct.width, wct.height);
            snap.SetPixels(wct.GetPixels());
            snap.Apply();


            string m_StrDirectory = _SavePath;

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            m_StrDirectory = m_StrDirectory + "/DriverInsurancePhoto";

            if (!Directory.Exists(m_StrDirectory))
            {
                Directory.CreateDirectory(m_StrDirectory);
            }

            // Same layout again, in the DriverInsurancePhoto folder, and a retake overwrites the
            // file.
            File.WriteAllBytes(m_StrDirectory + "/" + DriverID.ToString() + ".png", snap.EncodeToPNG());
            Destroy(snap);

            _CaptureCounter++;


            msg.text = "**Photo taken successfully";
        }
        else
        {
            wct.Play();
            msg.text = "**Please try again.";
        }
    }

    public void Next()
    {
        // The camera is stopped before the scene changes, so the device is not left running.
        wct.Stop();
        Application.LoadLevel("DriverViewTripList");
    }
}
