/*
 * Collects a driver's birth date, licence, car year and car type, then sends them through
 * ServiceHelper.GetInsertUpdateDriver as a new record or as an edit, depending on
 * UpdateDriverInfos.IsEditable. Start takes the user ID from DriverSignUp_2. When editing with all
 * three boxes empty, Start fills them from DriverSignUp.objGetDriverDetails. Start also turns on
 * the location service and polls it every 3 seconds; once a driver ID exists, each running poll
 * geocodes the position and reports it until one report succeeds. After a successful save, the
 * returned ID is kept in the static DrverID, which the picture scene reads on start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Globalization;

using System.Xml.XPath;


public class DriverSignUp_5 : MonoBehaviour
{
    /// <summary>
    /// These are static, so the next scene can read them without a reference to this component; a
    /// successful save overwrites DrverID with the ID from the reply.
    /// </summary>
    public static long UserID = 0, DrverID;
    /// <summary>
    /// Any value above zero puts the screen in edit mode: the boxes are prefilled, and Create sends
    /// an update instead of an insert.
    /// </summary>
    public static int IsEditable;

    public InputField txtDOB, txtDriverLicense, txtCarYear;
    public Dropdown ddlCartype;
    public Text msg;


    // Use this for initialization
    void Start()
    {
        UserID = DriverSignUp_2.UserID;
        Debug.Log("UserID : " + UserID);

        IsEditable = UpdateDriverInfos.IsEditable;
        // The location is reported for the driver being edited; a new driver has no ID until Create.
        DrverID = IsEditable > 0 ? UpdateDriverInfos.DrverID : 0;

        // Prefilling happens only when all three boxes are empty, so text already in any of them
        // is kept.
        if (IsEditable > 0 && txtDOB.text.Length <= 0 && txtDriverLicense.text.Length <= 0 && txtCarYear.text.Length <= 0)
        {
            Debug.Log("IsEditable : " + IsEditable);
            LoadDriverData(DriverSignUp.objGetDriverDetails);

        }

        GetDriverCurrentLocation();
    }    

    // Update is called once per frame
    void Update()
    {

    }

    public void ClearAll()
    {
        txtDOB.text = string.Empty;
        txtDriverLicense.text = string.Empty;
        txtCarYear.text = string.Empty;

        msg.text = string.Empty;
    }


    public void Create()
    {

        // The first argument to the service tells it what to do: 1 inserts a new driver, 2 updates
        // the one given by DrverID.
        int newAdded = 1;
        if (IsEditable > 0)
        {
            newAdded = 2;
            // In edit mode both IDs are reloaded here, replacing the UserID that Start took from
            // DriverSignUp_2.
            DrverID = UpdateDriverInfos.DrverID;
            UserID = UpdateDriverInfos.UserID;
        }


        int driverTypeId = 1;

        if (txtDOB.text.Length > 0 &&
            txtDriverLicense.text.Length > 0 &&
            txtCarYear.text.Length > 0)
        {

            // A birth date that does not parse is refused before any request starts.
            DateTime dateOfBirth;
            if (!DateTime.TryParse(txtDOB.text, out dateOfBirth))
            {
                msg.text = "** Invalid birth date.";
                return;
            }
            // The car type sent is whatever the dropdown caption shows, including a caption set by
            // LoadDriverData, and the car year is trimmed before sending.
            StartCoroutine(ServiceHelper.GetInsertUpdateDriver(newAdded, DrverID, UserID,
                driverTypeId, 0, dateOfBirth, string.Empty, null, 0,
                txtDriverLicense.text, false, string.Empty, DateTime.Now,
                ddlCartype.captionText.text,
                txtCarYear.text.Trim(), string.Empty, (string www) =>
                {

                    Debug.Log(www);
                    var N = JSON.Parse(www);
                    // A reply that does not parse as JSON leaves the message unchanged and stays
                    // on this screen.
                    if (N != null)
                    {
                        int successCount = N["success"].AsInt;
                        if (successCount == 1)
                        {
                            DrverID = N["ID"].AsInt;
                            Debug.Log("DrverID : " + DrverID);
                            Application.LoadLevel("DriverSignup_Picture");
                        }
                        else
                        {
                            msg.text = "Driver creation failed.";
                        }
                    }

                }));
        }
        else
        {
            msg.text = "** All fields are required.";
        }

    }

    private void GetDriverCurrentLocation()
    {
        Input.location.Start(0.5f);

        // The countdown runs 1000 times inside one frame without yielding, so the service may
        // still be initializing when it ends.
        int Try = 1000;
        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && Try > 0)
            {
                Try--;
            }
            if (Input.location.status == LocationServiceStatus.Failed)
            {
            }
            else
            {
                // Any status except Failed, including a still-initializing service, starts polling
                // every 3 seconds from now; a poll reports only once the service runs.
                gpsInit = true;
                InvokeRepeating("RetrieveGPSData", 0f, 3f);
            }
        }
        else
        {
            msg.text = "GPS not available";
        }
    }

    private bool gpsInit = false;
    private LocationInfo currentGPSPosition;
    public int LocationUpdated;
    private void RetrieveGPSData()
    {
        if (Input.location.status != LocationServiceStatus.Running) return;
        currentGPSPosition = Input.location.lastData;

        // The coordinates are formatted with the invariant culture, so a latitude of 12.5 is sent
        // as "12.5", never "12,5", whatever the device locale is.
        string Address = GoogleMapHelper.GetLocationByLatLong(Convert.ToString(currentGPSPosition.latitude, CultureInfo.InvariantCulture), Convert.ToString(currentGPSPosition.longitude, CultureInfo.InvariantCulture));
        Debug.Log(Address);
        // Once one report succeeds, LocationUpdated stays 1 and later polls only geocode and log;
        // a null address, or no driver yet, skips the report.
        if (Address != null && LocationUpdated <= 0 && DrverID > 0)
        {
            StartCoroutine(ServiceHelper.UpdateDriverCurrentLocation(DrverID, Address,
                Convert.ToString(currentGPSPosition.latitude, CultureInfo.InvariantCulture), Convert.ToString(currentGPSPosition.longitude, CultureInfo.InvariantCulture), (string www) =>
                {
                    Debug.Log(www);
                    var N = JSON.Parse(www);
                    // A reply that is not JSON counts as no success.
                    int successCount = N == null ? 0 : N["success"].AsInt;
                    if (successCount > 0)
                    {
                        LocationUpdated = 1;
                    }
                }));
        }
    }
    /// <summary>
    /// The stored strings go straight into the boxes; the car type only changes the caption text,
    /// not the dropdown's selected index.
    /// </summary>
    private void LoadDriverData(ServiceHelper.GetDriverDetails objGetDriverDetails)
    {
        txtDOB.text = objGetDriverDetails.DateOfBirth;
        txtDriverLicense.text = objGetDriverDetails.DriverLicense;

        txtCarYear.text = objGetDriverDetails.CarYear;

        ddlCartype.captionText.text = objGetDriverDetails.CarType;
    }
}
