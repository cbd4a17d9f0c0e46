/*
 * Lists the drivers signed up for the selected trip, one row per driver built from the ctrl_Driver
 * prefab under Panel, and lets the user accept or decline each one. Start reads the user and trip
 * IDs from User_MyTrip, and a single request returns a Driver array. Each row gets a name, a
 * rating, its IDs, YES and NO listeners, and two image downloads of its own. Accepting loads
 * User_MyTrip, while declining reloads this scene so the list is fetched again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class User_Signed_Drivers : MonoBehaviour
{

    public GameObject Panel;
    /// <summary>
    /// Prefab cloned once per driver; it must carry a ctrl_Driver component.
    /// </summary>
    public GameObject ctrl_Driver;
    public static long UserId = 0;
    /// <summary>
    /// Set in Start from User_MyTrip.SelectedTripId; used for the driver list and for accept or
    /// decline.
    /// </summary>
    public static long TripId = 0;
    public GameObject ScrollView;

    void Start()
    {
        UserId = User_MyTrip.UserID;

        TripId = User_MyTrip.SelectedTripId;

        LoadSignedDrivers();

    }

    void Update()
    {
    }

    private void LoadSignedDrivers()
    {
        // ===================================READING IS READ OUT==================================================
        StartCoroutine(ServiceHelper.GetUserTripAndtripToDriverData(TripId, (www) =>
        {
            var N = SimpleJSON.JSON.Parse(www);
            Debug.Log("N['Driver'].Count : " + N["Driver"].Count);
            // With no drivers, Panel keeps its size and no rows are added.
            if (N["Driver"].Count > 0)
            {
                // Panel height grows by 40 per driver at a fixed width of 800; e.g. 3 drivers give
                // 800 by 120.
                Panel.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 40 * N["Driver"].Count);
                for (int iCounter = 0; iCounter < N["Driver"].Count; iCounter++)
                {
                    // Records
                    GameObject recordPanel = Instantiate(ctrl_Driver) as GameObject;
                    // Passing false keeps the prefab's local layout instead of its world position.
                    recordPanel.transform.SetParent(Panel.transform, false);
                    RectTransform recordTransform = recordPanel.GetComponent<RectTransform>();
                    Vector2 sizeDelta = new Vector2(1950, 1200);
                    // Rows stack downward 450 units apart, starting 200 below the anchor: row 0 at
                    // -200, row 1 at -650, row 2 at -1100.
                    recordTransform.anchoredPosition = new Vector2(0, -200 - (iCounter * 450));
                    recordTransform.sizeDelta = sizeDelta;
                    recordPanel.GetComponent<ctrl_Driver>().name.text = N["Driver"][iCounter]["Name"].Value;
                    // The rating must be whole-number text for Convert.ToInt16; e.g. "4" is shown
                    // as "Rate:4/5".
                    int sValue = Convert.ToInt16(N["Driver"][iCounter]["DriverRate"].Value);
                    recordPanel.GetComponent<ctrl_Driver>().Rate.text = "Rate:" + sValue + "/5";
                    Image carImage = recordPanel.GetComponent<ctrl_Driver>().carImage;
                    Image driverImage = recordPanel.GetComponent<ctrl_Driver>().DriverImage;
                    // This driver ID keys both image URLs, the row's stored IDs and its listeners.
                    Int64 DriverID = Convert.ToInt64(N["Driver"][iCounter]["DriverID"].Value);
                    recordPanel.GetComponent<ctrl_Driver>().DriverID = DriverID;
                    recordPanel.GetComponent<ctrl_Driver>().TripID = TripId;

                    Button buttonYES = recordPanel.GetComponent<ctrl_Driver>().btnYES;
                    // The IDs are passed by value into the helper, so each row's buttons act on
                    // that row's driver.
                    AddListenerYES(buttonYES, DriverID, TripId);

                    Button buttonNO = recordPanel.GetComponent<ctrl_Driver>().btnNO;
                    AddListenerNO(buttonNO, DriverID, TripId);

                    // DOWNLOAD DRIVER IMAGE ===========================                    
                    StartCoroutine(LoadDriverProfilePic(DriverID, driverImage));

                    // DOWNLOAD CAR IMAGE ===========================                    
                    StartCoroutine(LoadDriverCarPic(DriverID, carImage));
                }
            }

        }));
    }

    /// <summary>
    /// Same URL rule as the detail screen, but the sprite goes into the row Image passed in, so
    /// each row loads on its own.
    /// </summary>
    IEnumerator LoadDriverProfilePic(long DriverID, Image imgDriver)
    {
        var url = ServiceHelper.SiteUrl + "Images/Drivers/" + DriverID + ".jpg";
        WWW imageURLWWW = new WWW(url);
        yield return imageURLWWW;
        if (imageURLWWW.texture != null)
        {
            Sprite sprite = Sprite.Create(imageURLWWW.texture, new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            imgDriver.sprite = sprite;
        }
        yield return null;
    }

    /// <summary>
    /// Car photo for one row, keyed by the driver ID under Images/Cars.
    /// </summary>
    IEnumerator LoadDriverCarPic(long DriverID, Image imgCar)
    {
        var url = ServiceHelper.SiteUrl + "Images/Cars/" + DriverID + ".jpg";
        WWW imageURLWWW = new WWW(url);
        yield return imageURLWWW;
        if (imageURLWWW.texture != null)
        {
            Sprite sprite = Sprite.Create(imageURLWWW.texture, new Rect(0f, 0f, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
            imgCar.sprite = sprite;
        }
        yield return null;
    }

    public void YES(long DriverID, long TripID)
    {
        Debug.Log("================YES=====================");

        // A reply with ID 1 means the driver was accepted, and the user is sent to My Trip; any
        // other value does nothing.
        StartCoroutine(ServiceHelper.GetUserSelectDriver(DriverID, TripId, (www) =>
        {
            Debug.Log(www);
            var N = SimpleJSON.JSON.Parse(www);
            int flag = N["ID"].AsInt;
            if (flag == 1)
            {
                PlayerPrefs.SetString("LastScene", "User_MyTrip");
                Application.LoadLevel("User_MyTrip");
            }
        }));
    }

    public void NO(long DriverID, long TripID)
    {
        Debug.Log("================NO=====================");

        // On success this scene is reloaded, so Start runs again and the list is rebuilt from
        // fresh data.
        StartCoroutine(ServiceHelper.GetUserDenyDriver(DriverID, TripId, (www) =>
        {
            Debug.Log(www);
            var N = SimpleJSON.JSON.Parse(www);
            int flag = N["ID"].AsInt;
            if (flag == 1)
            {
                Application.LoadLevel("User_Signed_Drivers");
            }
        }));        
    }

    public void Back()
    {
        PlayerPrefs.SetString("LastScene", "User_SeeDriverDetail_Select");
        Application.LoadLevel("User_Trip_selectorCancel");
    }


    private void AddListenerYES(Button b, long DriverID, long TripID)
    {
        Debug.Log("================AddListenerYES=====================");
        // Adds one listener per row; b is already a Button, and GetComponent returns the Button on
        // the same object.
        b.GetComponent<Button>().onClick.AddListener(() => YES(DriverID, TripID));
    }
    private void AddListenerNO(Button b, long DriverID, long TripID)
    {
        Debug.Log("================AddListenerNO=====================");
        // Adds the matching decline listener for the row's driver and trip.
        b.GetComponent<Button>().onClick.AddListener(() => NO(DriverID, TripID));
    }

}
