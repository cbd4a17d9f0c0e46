/*
 * Shows the photo for the trip chosen on the My Trip screen and picks the first or second trip
 * image by the trip's status. Start reads the trip ID from User_MyTrip and the status from
 * User_Trip_selectCancel, shows the loader and starts the download. The loader is hidden whether
 * or not the download succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class User_SeePackage : MonoBehaviour
{

    /// <summary>
    /// Set in Start from User_MyTrip.SelectedTripId; names the image file.
    /// </summary>
    public static long TripID = 0;
    public Image imgLoader;
    public Image imgPackage;
    public Text loader;
    public static long TripStatusID = 0;
    void Start()
    {
        TripStatusID = User_Trip_selectCancel.TripStatusID;
        TripID = User_MyTrip.SelectedTripId;

        imgLoader.enabled = true;

        StartCoroutine(LoadPackagePhoto());
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
            return;
        }
    }
    public void Back()
    {
        PlayerPrefs.SetString("LastScene", "User_SeePackage");
        Application.LoadLevel("User_Trip_selectorCancel");
    }


    IEnumerator LoadPackagePhoto()
    {
        var url = string.Empty;

        // Status 8 and above uses the 2ndImage folder, and lower values use 1stImage; e.g. status
        // 8 with trip 15 fetches Images/Trip/2ndImage/15.jpg.
        if(TripStatusID >= 8)
        {
            url = ServiceHelper.SiteUrl + "Images/Trip/2ndImage/" + TripID + ".jpg";
        }
        else
        {
            url = ServiceHelper.SiteUrl + "Images/Trip/1stImage/" + TripID + ".jpg";
        }

        WWW imageURLWWW = new WWW(url);
        yield return imageURLWWW;

        // Only a request without an error is turned into a sprite; an error is logged instead.
        if(imageURLWWW.error == null)
        {
            // Each read of texture makes a new one, so it is read once.
            Texture2D texture = imageURLWWW.texture;
            Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
            imgPackage.sprite = sprite;
            imgLoader.enabled = false;
        }
        else
        {
            Debug.Log(imageURLWWW.error);
            imgLoader.enabled = false;
        }
        // Releases the request after its texture has been taken.
        imageURLWWW.Dispose();
        yield return null;
    }


}
