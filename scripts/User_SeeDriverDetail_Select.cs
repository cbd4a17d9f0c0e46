/*
 * Shows one driver's name, phone, username and rating, along with the driver's profile and car
 * photos, and lets the user choose that driver for a trip. Start copies the driver and trip IDs
 * from User_MyDetails into this class's statics and turns on the loading indicators. It then
 * starts one details request and two image downloads, which finish independently; each successful
 * download hides its own indicator. The button handlers write this scene's name to the "LastScene"
 * PlayerPrefs key before loading another scene, and Escape in Update loads whatever scene that key
 * names.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class User_SeeDriverDetail_Select : MonoBehaviour
{

    /// <summary>
    /// Set in Start from User_MyDetails.Selected_DriverID; read by the details request, both image
    /// URLs and SelectDriver.
    /// </summary>
    public static long DriverID = 0;

    /// <summary>
    /// Set in Start from User_MyDetails.TripId; sent with the driver ID when the user selects this
    /// driver.
    /// </summary>
    public static long TripId = 0;
    public Text txtDriverLoad;
    public Text txtCarLoad;
    public GameObject ImgCarLoading;
    public GameObject ImgDriverLoading;
    public Text txtDriver;
    public Text txtPhone;
    public Text txtEmail;
    public Text txtRate;

    public Image imgDriver;
    public Image imgCar;

    void Start()
    {
        // Both IDs must be set before the loaders start, because LoadData and both coroutines read
        // them.
        DriverID = User_MyDetails.Selected_DriverID;
        TripId = User_MyDetails.TripId;
        txtDriverLoad.enabled = true;
        ImgCarLoading.SetActive(true);
        ImgDriverLoading.SetActive(true);
        LoadData();
        StartCoroutine(LoadDriverProfilePic());
        StartCoroutine(LoadDriverCarPic());
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            // Goes back to the scene that the previous screen stored under "LastScene".
            Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
            return;
        }
    }

    private void LoadData()
    {
        // ===================================LOADING DRIVER DETAILS=====================
        StartCoroutine(ServiceHelper.GetDriverDetalisByDriverID(DriverID, (www) =>
        {
            Debug.Log(www);
            var N = SimpleJSON.JSON.Parse(www);
            // The labels are filled only when the reply has at least one key; otherwise they keep
            // the text the scene gave them.
            if (N.Count > 0)
            {
                txtDriver.text = N["FirstName"].Value +" "+ N["LastName"].Value;
                // The service can send the literal text "null" for a missing value, and that is
                // shown as an empty label instead of the word.
                txtPhone.text = N["Phone"].Value == "null" ? string.Empty : N["Phone"].Value;
                txtEmail.text = N["UserName"].Value == "null" ? string.Empty : N["UserName"].Value;
                txtRate.text = N["Rating"].Value == "null" ? string.Empty : N["Rating"].Value;

            }
        }));
    }

    IEnumerator LoadDriverProfilePic()
    {
        // The photo path is built from the driver ID, e.g. DriverID 42 gives SiteUrl +
        // "Images/Drivers/42.jpg".
        var url = ServiceHelper.SiteUrl + "Images/Drivers/" + DriverID + ".jpg";
        WWW imageURLWWW = new WWW(url);
        yield return imageURLWWW;
        if (imageURLWWW.texture != null)
        {
            // The sprite covers the whole texture, and its pivot is at the bottom-left corner
            // (Vector2.zero).
            Sprite sprite = Sprite.Create(imageURLWWW.texture, new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            imgDriver.sprite = sprite;
            // The text and image loaders are hidden only inside this branch, so they stay visible
            // when no texture is obtained.
            txtDriverLoad.enabled = false;
            ImgDriverLoading.SetActive(false);
        }
        yield return null;
    }

    IEnumerator LoadDriverCarPic()
    {
        // Uses the same path rule as the driver photo, but under Images/Cars and keyed by the
        // driver ID.
        var url = ServiceHelper.SiteUrl + "Images/Cars/" + DriverID + ".jpg";
        WWW imageURLWWW = new WWW(url);
        yield return imageURLWWW;
        if (imageURLWWW.texture != null)
        {
            Sprite sprite = Sprite.Create(imageURLWWW.texture, new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            imgCar.sprite = sprite;
            // Only the car image indicator is hidden here; the car text label is left as it is.
            ImgCarLoading.SetActive(false);
        }
        yield return null;
    }


    // =================Button Events===============================================================
    public void Mytrip()
    {
        PlayerPrefs.SetString("LastScene", "User_SeeDriverDetail_Select");
        Application.LoadLevel("User_MyTrip");
    }
    public void Back()
    {
        PlayerPrefs.SetString("LastScene", "User_SeeDriverDetail_Select");
        Application.LoadLevel("User_Trip_selectorCancel");
    }
    public void SelectDriver()
    {
        // The reply's ID field acts as a status flag. A value of 1 means the selection was
        // accepted, and the user moves on to User_MyTrip; any other value leaves the screen
        // unchanged and shows no message.
        StartCoroutine(ServiceHelper.GetUserSelectDriver(DriverID, TripId, (www) =>
        {
            Debug.Log(www);
            var N = SimpleJSON.JSON.Parse(www);
            int flag = N["ID"].AsInt;
            if (flag == 1)
            {
                PlayerPrefs.SetString("LastScene", "User_SeeDriverDetail_Select");
                Application.LoadLevel("User_MyTrip");
            }
        }));
    }
    public void UserSetting()
    {
        PlayerPrefs.SetString("LastScene", "User_SeeDriverDetail_Select");
        Application.LoadLevel("UserDetailsInfo");
    }

}
