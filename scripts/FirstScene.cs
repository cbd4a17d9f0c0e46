/*
 * Drives the opening screen of a trip-booking flow. On start it copies the stored user and driver
 * ids from PlayerPrefs into ServiceHelper, sends a driver to the driver trip list after one
 * second, and saves a GPS position or a fixed default pair to PlayerPrefs. Each frame, Update
 * fades the option buttons in stage by stage and slides the loading panels while a request is
 * pending. Picking an option opens the address panel, where the From and To fields get up to five
 * GoogleMapHelper suggestions each and extra stops collect in arrDestinations. PostRequest checks
 * the fields and calls CreateTrip, which sums route distance, asks ServiceHelper to create the
 * trip and loads the nearby-drivers scene when the reply reports success.
 */
using System.Net;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;
using Endgame;
using System;
using System.Globalization;
using SimpleJSON;
/// <summary>
/// Trip data is kept in public static fields so it stays readable after this scene is unloaded;
/// Start and CreateTrip overwrite it on each visit.
/// </summary>
public class FirstScene : MonoBehaviour
{
    public Text txtMoreDestination;
    /// <summary>
    /// Trip length in kilometres: a single From-To leg, or the sum of all legs when queued stops
    /// are used.
    /// </summary>
    public static double distance = 0;
    /// <summary>
    /// Set from the trip reply; stays 0 when the reply has no usable value.
    /// </summary>
    public static double discountrate = 0;
    /// <summary>
    /// Server trip id from a successful CreateTrip reply; Start resets it to 0.
    /// </summary>
    public static long TripID = 0;
    public static string StartPoint = string.Empty;
    public static string EndPoint = string.Empty;
    bool gpsInit = false;
    /// <summary>
    /// Frames between fade stages in Update; with 10, the stages begin at ticks 25, 35, 45 and 55.
    /// </summary>
    int ShowPictureInterval = 10;
    int ShowClock = 0;
    /// <summary>
    /// Frame counter that Update raises by one each frame; it selects the fade stage and ends the
    /// fade at 4000.
    /// </summary>
    int ClockTicks = 0;
    /// <summary>
    /// Becomes true once an option is chosen, which stops the fade-in in Update.
    /// </summary>
    bool ShowAddress = false;
    /// <summary>
    /// While true, Update slides the loading panels; Update clears it as soon as either address
    /// field is empty.
    /// </summary>
    bool ShowLoading = false;
    /// <summary>
    /// Alpha added per frame to each fading element; from 0, an uncapped element reaches 1 after 20
    /// frames.
    /// </summary>
    float FadeSpeed = 0.05f;
    LocationInfo currentGPSPosition;
    public InputField txtFrom;
    public InputField txtTo;
    public Text msg;
    public ListView ListViewFrom;
    public ListView ListViewTo;
     public Button btnFromCurrentLocation;
    public Button btnToCurrentLocation;
    /// <summary>
    /// Current position as text, passed to GoogleMapHelper.GetLocation with each autocomplete
    /// lookup.
    /// </summary>
    public static string CurrentLocationLat = string.Empty;
    public static string CurrentLocationLon = string.Empty;
    /// <summary>
    /// Extra stops in entry order; CreateTrip joins them with "|" into the end point when To is
    /// empty.
    /// </summary>
    List<string> arrDestinations;
    List<string> words = new List<string>();
    /// <summary>
    /// Compacted copy of the stop list that CancelDest builds.
    /// </summary>
    List<string> newarr;
     public GameObject PanDelivryType;
     public GameObject PanAddress;
     public GameObject PanLoading;
     public GameObject PanLoadingFast;
     public GameObject btnPickUpFromAddress;
     public GameObject btnDeliveryToAddress;
     public GameObject btnLandFill;
     public GameObject btnAnywhere;
     public GameObject btnSignUp;
     public GameObject btnLogin;
     public GameObject btnPickUpFromAddressImage;
     public GameObject btnDeliveryToAddressImage;
     public GameObject btnLandFillImage;
     public GameObject btnAnywhereImage;
     public GameObject btnPickUpFromAddressText;
     public GameObject btnDeliveryToAddressText;
     public GameObject btnLandFillText;
     public GameObject btnAnywhereText;
     public GameObject btnSignUpText;
     public GameObject btnLoginText;
     public GameObject btnPickUpFromAddressText1;
     public GameObject btnDeliveryToAddressText1;
     public GameObject btnLandFillText1;
     public GameObject btnAnywhereText1;
     public Image imgLoader;
     public Image imgLoaderBackground;
     public GameObject ctl_dest;
     public GameObject Panel;
     public GameObject ScrollView;
	 public Button btnAuFr1;
public Text btnAuFr1Text;
	 public Button btnAuFr2;
public Text btnAuFr2Text;
	 public Button btnAuFr3;
public Text btnAuFr3Text;
	 public Button btnAuFr4;
	 public Text btnAuFr4Text;
	 public Button btnAuFr5;
	 public Text btnAuFr5Text;

	 public Button btnAuTo1;
public Text btnAuTo1Text;
	 public Button btnAuTo2;
public Text btnAuTo2Text;
	 public Button btnAuTo3;
public Text btnAuTo3Text;
	 public Button btnAuTo4;
	 public Text btnAuTo4Text;
	 public Button btnAuTo5;
	 public Text btnAuTo5Text;
    /// <summary>
    /// Order matters: UI is hidden first, stored ids decide the route, then the location is saved
    /// before SetUpGPS reads it back.
    /// </summary>
    void Start()
    {
        distance = 0;
        arrDestinations = new List<string>();
        Panel.SetActive(false);
		ScrollView.SetActive(false);
        imgLoader.enabled = false;
        imgLoaderBackground.enabled = false;
        // PlayerPrefs.GetInt returns 0 for a missing key, so a device with no stored login counts
        // as signed out.
        Int64 cuid = PlayerPrefs.GetInt("AppCurrentUserID");
        Debug.Log("CurrentUserID:" + cuid);
        ServiceHelper.CurrentUserID = cuid;
        ServiceHelper.CurrentUserEmail = PlayerPrefs.GetString("AppCurrentUserEmail");
        ServiceHelper.CurrentUserName = PlayerPrefs.GetString("AppCurrentUserName");
        Int64 cdid = PlayerPrefs.GetInt("AppCurrentDriverID");
        Debug.Log("CurrentDriverID:" + cdid);
        ServiceHelper.CurrentDriverID = cdid;
        if (ServiceHelper.CurrentUserID > 0)
        {
            if (ServiceHelper.CurrentDriverID > 0)
            {
                Debug.Log("Driver");
                // Invoke calls the method by its name string one second later, so a driver leaves
                // this scene before choosing anything.
                Invoke("CallDriverViewTripList", 1); //Driver
            }
            else
            {
                Debug.Log("User"); //User
            }
        }
        ServiceHelper.CurrentSelectedTripID = 0;
        // Hides all ten suggestion buttons and empties their labels.
        ClearAllAutoCompleteText();
        ShowAddress = false;
        PanAddress.SetActive(false);
        // Sets every option element to alpha 0, so Update's fade starts from fully transparent.
        HideAllLogo();
        TripID = 0;
        ServiceHelper.IsLandFill = 0;
        ServiceHelper.IsRideShare = 0;
        // GetCurrentLocation writes PlayerPrefs first, so SetUpGPS then loads those fresh values
        // into the static fields.
        GetCurrentLocation();
        SetUpGPS();
    }

    /// <summary>
    /// Loads the saved coordinate strings into the static fields, falls back to the fixed pair for
    /// a missing value, and writes the result back so both keys always hold text.
    /// </summary>
    void SetUpGPS()
    {
        CurrentLocationLat = PlayerPrefs.GetString("CurrentLocationLat");
        CurrentLocationLon = PlayerPrefs.GetString("CurrentLocationLon");
        // GetString returns an empty string for a missing key, so a length under 1 means no
        // coordinate was ever saved.
        if (CurrentLocationLat.Length < 1)
        {
            CurrentLocationLat = "51.0485";
        }
        if (CurrentLocationLon.Length < 1)
        {
            CurrentLocationLon = "-114.0708";
        }
        PlayerPrefs.SetString("CurrentLocationLat", CurrentLocationLat);
        PlayerPrefs.SetString("CurrentLocationLon", CurrentLocationLon);
    }
    /// <summary>
    /// Starts the location service and polls its status at most 1000 times while it is
    /// initializing; the counter is only a bound on the polling, not a time limit.
    /// </summary>
    void GetCurrentLocation()
    {
        string latstring = "51.0485";
        string lonstring = "-114.0708";
        Debug.Log("GetCurrentLocation()");
        // The argument is the desired accuracy in metres.
        Input.location.Start(0.05f);
        int maxWait = 1000;
        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                maxWait--;
            }

            // On failure, while the service is still initializing (no fix yet), or when GPS is
            // disabled, the default coordinate strings above are the ones written to PlayerPrefs
            // below.
            if (Input.location.status != LocationServiceStatus.Running)
            {
            }
            else
            {
                // access granted and location value could be retrieved
                gpsInit = true;
                currentGPSPosition = Input.location.lastData;
                // InvariantCulture keeps "." as the decimal point, so 12.5 is saved as "12.5" and
                // not "12,5" on devices with a comma culture.
                latstring = Convert.ToString(currentGPSPosition.latitude, CultureInfo.InvariantCulture);
                lonstring = Convert.ToString(currentGPSPosition.longitude, CultureInfo.InvariantCulture);
                PlayerPrefs.SetString("CurrentLocationLat", latstring);
                PlayerPrefs.SetString("CurrentLocationLon", lonstring);
            }
        }
        else
        {
            Debug.Log("GPS not available");
        }
        // Runs on every path; after a successful read it writes the same values as the two lines
        // above.
        PlayerPrefs.SetString("CurrentLocationLat", latstring);
        PlayerPrefs.SetString("CurrentLocationLon", lonstring);
    }
    void Update()
    {
        // Counts every frame, including frames after the fade has ended.
        ClockTicks++;
        if (Input.GetKey(KeyCode.Escape))
        {
            // The back key loads whatever scene name was last stored under LastScene; the return
            // skips the rest of this frame.
            Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
            return;
        }
        // Both panels move right at 70 and 150 units per second while a request is pending.
        if (ShowLoading)
        {
            Debug.Log("Moving");
            if (txtFrom.text.Length > 0 && txtTo.text.Length > 0)
            {
                PanLoading.transform.Translate(Time.deltaTime * 70, 0, 0);
                PanLoadingFast.transform.Translate(Time.deltaTime * 150, 0, 0);
            }
            else {
                ShowLoading = false;
            }
        }
        // The fade runs until an option is chosen or 4000 frames have passed.
        if (!ShowAddress && ClockTicks < 4000)
        {
            // Stages with ShowPictureInterval 10: ticks 0 to 24 fade the first button, 25 to 34
            // add the second, 35 to 44 the third, 45 to 54 the fourth, and 55 onward add sign-up
            // and login; earlier elements keep fading in every later stage.
            if (ClockTicks < 25)
            {
                FadingIn(btnPickUpFromAddress);
                FadingInImage(btnPickUpFromAddressImage);
                FadingInText(btnPickUpFromAddressText);
                FadingInText(btnPickUpFromAddressText1);
            }
            else if (ClockTicks < 25 + ShowPictureInterval)
            {
                FadingIn(btnPickUpFromAddress);
                FadingIn(btnDeliveryToAddress);
                FadingInImage(btnPickUpFromAddressImage);
                FadingInImage(btnDeliveryToAddressImage);
                FadingInText(btnPickUpFromAddressText);
                FadingInText(btnPickUpFromAddressText1);
                FadingInText(btnDeliveryToAddressText);
                FadingInText(btnDeliveryToAddressText1);
            }
            else if (ClockTicks < 25 + ShowPictureInterval * 2)
            {
                FadingIn(btnPickUpFromAddress);
                FadingIn(btnDeliveryToAddress);
                FadingIn(btnLandFill);
                FadingInImage(btnPickUpFromAddressImage);
                FadingInImage(btnDeliveryToAddressImage);
                FadingInImage(btnLandFillImage);
                FadingInText(btnPickUpFromAddressText);
                FadingInText(btnDeliveryToAddressText);
                FadingInText(btnLandFillText);
                FadingInText(btnPickUpFromAddressText1);
                FadingInText(btnDeliveryToAddressText1);
                FadingInText(btnLandFillText1);
            }
            else if (ClockTicks < 25 + ShowPictureInterval * 3)
            {
                FadingIn(btnPickUpFromAddress);
                FadingIn(btnDeliveryToAddress);
                FadingIn(btnLandFill);
                FadingIn(btnAnywhere);
                FadingInImage(btnPickUpFromAddressImage);
                FadingInImage(btnDeliveryToAddressImage);
                FadingInImage(btnLandFillImage);
                FadingInImage(btnAnywhereImage);
                FadingInText(btnPickUpFromAddressText);
                FadingInText(btnDeliveryToAddressText);
                FadingInText(btnLandFillText);
                FadingInText(btnAnywhereText);
                FadingInText(btnPickUpFromAddressText1);
                FadingInText(btnDeliveryToAddressText1);
                FadingInText(btnLandFillText1);
                FadingInText(btnAnywhereText1);
            }
            else{
                // Final stage: sign-up and login have no picture element, so only their button and
                // text fade here.
                FadingIn(btnPickUpFromAddress);
                FadingIn(btnDeliveryToAddress);
                FadingIn(btnLandFill);
                FadingIn(btnAnywhere);
                FadingIn(btnSignUp);
                FadingIn(btnLogin);
                FadingInImage(btnPickUpFromAddressImage);
                FadingInImage(btnDeliveryToAddressImage);
                FadingInImage(btnLandFillImage);
                FadingInImage(btnAnywhereImage);
                FadingInText(btnPickUpFromAddressText);
                FadingInText(btnDeliveryToAddressText);
                FadingInText(btnLandFillText);
                FadingInText(btnAnywhereText);
                FadingInText(btnSignUpText);
                FadingInText(btnLoginText);
                FadingInText(btnPickUpFromAddressText1);
                FadingInText(btnDeliveryToAddressText1);
                FadingInText(btnLandFillText1);
                FadingInText(btnAnywhereText1);
            }
        }
    }
    void StartShowDelivryButtons()
    {
       
    }
	    public void GoToLogin()
         {
		PlayerPrefs.SetString("LastScene", "FirstScene");
		Application.LoadLevel("Login");
         }

 /// <summary>
 /// Called only by name through Invoke in Start, so renaming it breaks that call without a compile
 /// error.
 /// </summary>
 void CallDriverViewTripList()
    {
        PlayerPrefs.SetString("LastScene", "FirstScene");
        Application.LoadLevel("DriverViewTripList");
    }
         public void GoToShopping()
         {
                 PlayerPrefs.SetString("LastScene", "FirstScene");
                 Application.LoadLevel("User_StoreList");
         }
         void CallUser_NearBy_Drivers()
         {
             PlayerPrefs.SetString("LastScene", "FirstScene");
             Application.LoadLevel("User_NearBy_Drivers");
         }
    /// <summary>
    /// Accepts both fields filled, or a From value with at least one queued stop; the loader is
    /// shown before the check.
    /// </summary>
    public void PostRequest()
    {
        imgLoader.enabled = true;
        imgLoaderBackground.enabled = true;
        ShowLoading = true;
        msg.text = string.Empty;
        if ((txtFrom.text.Length > 0 && txtTo.text.Length > 0) || (arrDestinations.Count > 0 && txtFrom.text.Length > 0))
        {
            // CreateTrip returns true only if its reply callback has already run when it returns;
            // otherwise the callback loads the next scene itself.
            if (CreateTrip())
            {
                PlayerPrefs.SetString("LastScene", "FirstScene");
                Application.LoadLevel("User_NearBy_Drivers");
            }
            else
            {

            }
        }
        else
        {
            // ShowLoading stays true here, but Update clears it on the next frame because a field
            // is empty.
            msg.text = "From and To location can not be blank.";
            imgLoader.enabled = false;
            imgLoaderBackground.enabled = false;
			
        }

    }

    /// <summary>
    /// Opens the address panel and fills To with the street name for the current GPS position.
    /// </summary>
    public void DeliveryToCurrentAddress()
    {
        ShowAddress = true;
        PanAddress.SetActive(true);
        PanDelivryType.SetActive(false);
        GetToCurrentLocation();
           }

    /// <summary>
    /// Same as the method above, but fills From instead.
    /// </summary>
    public void PickUpFromCurrentAddress()
    {
        ShowAddress = true;
        PanAddress.SetActive(true);
        PanDelivryType.SetActive(false);
        GetFromCurrentLocation();
    }

    /// <summary>
    /// Reloading the scene runs Start again, which resets the trip fields, the ServiceHelper flags
    /// and the fade.
    /// </summary>
    public void StartOver()
    {
        Application.LoadLevel("FirstScene");

    }
    /// <summary>
    /// Marks the trip as ride share and leaves both fields for the user to fill.
    /// </summary>
    public void RideShare()
    {
        ServiceHelper.IsRideShare = 1;
        ShowAddress = true;
        PanAddress.SetActive(true);
        PanDelivryType.SetActive(false);

    }
    /// <summary>
    /// Marks the trip as a landfill run and asks the server for the nearest landfill to put in To.
    /// </summary>
    public void LandFill()
    {
        ServiceHelper.IsLandFill = 1;
        ShowAddress = true;
        PanAddress.SetActive(true);
        PanDelivryType.SetActive(false);
        GetNearestLandFill();
    }
    public void DeliveryToAnywhere()
    {
        ShowAddress = true;
        PanAddress.SetActive(true);
        PanDelivryType.SetActive(false);

    }

    /// <summary>
    /// Opens the driver sign-up page in the system browser.
    /// </summary>
    public void DriverWithUs()
    {
        Application.OpenURL("http://www.rideapp.example/Drivers/signup");
    }

    public void ListMyStore()
    {
        Application.OpenURL("http://www.rideapp.example/Users/BusinessSignUp");
    }
    /// <summary>
    /// Computes the distance, then starts the trip request; the scene change and message on failure
    /// happen inside the reply callback.
    /// </summary>
    public bool CreateTrip()
    {
        bool success = false;
        string Message = string.Empty;
        try{

        string startPoint = txtFrom.text.Trim();
        string endPoint = txtTo.text.Trim();
        // Multi-stop mode needs an empty To field; if To has text, queued stops are ignored and
        // only the single leg is measured.
        if (arrDestinations.Count > 0 && txtTo.text.Trim().Length <= 0)
        {
            distance = 0;
            string delim = string.Empty;
            string startLoc = startPoint;
            // Example: From A with stops B and C gives endPoint "B|C" and distance d(A,B) +
            // d(B,C), each leg starting where the last ended.
            foreach (string Dest in arrDestinations)
            {
                endPoint = endPoint + delim + Dest;
                delim = "|";
                distance += GoogleMapHelper.GetDistanceInKMByPlace(startLoc, Dest);
                startLoc = Dest;
            }
        }
        else {
            distance = GoogleMapHelper.GetDistanceInKMByPlace(startPoint, endPoint);
        }
        Debug.Log("Distance: " + distance);
        // A total of zero or less is treated as unknown places and no request is sent.
        if (distance > 0)
        {

            // Sends the distance, start, end and current local time; the other arguments are fixed
            // values.
            StartCoroutine(ServiceHelper.CreateTrip(1, 0, null, null, null, distance, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, string.Empty, string.Empty, startPoint, endPoint, DateTime.Now, 0, string.Empty, delegate(string www)
            {
                Debug.Log(www);
                var N = JSON.Parse(www);
                // A reply that does not parse as JSON counts as a failure.
                int success_ = N == null ? 0 : N["success"].AsInt;
                if (success_ == 1)
                {
                    // AsInt reads the id as an int before it is stored in the long field.
                    TripID = N["TripID"].AsInt;
                    ServiceHelper.CurrentSelectedTripID = TripID;
                    StartPoint = N["StartPoint"].Value;
                    EndPoint = N["EndPoint"].Value;
                    Message = N["Message"].Value;
                    discountrate = 0;
                    try
                    {
                        // A discountrate that fails to parse is swallowed and leaves no discount.
                        if (N["discountrate"].Value != null)
                        {
                            discountrate = Convert.ToDouble(N["discountrate"].Value);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The success flag lives in the enclosing method; the callback sets it.
                    success = true;
                    Debug.Log("startPoint: " + startPoint);
                    Debug.Log("EndPoint: " + EndPoint);
                    
                        PlayerPrefs.SetString("LastScene", "FirstScene");
                        Application.LoadLevel("User_NearBy_Drivers");
                    
                }
                else
                {
                    // Shows the server's message, or a generic retry text when the reply could not
                    // be parsed.
                    msg.text = N == null ? "Please try again later." : N["Message"].Value;
                    imgLoader.enabled = false;
                    imgLoaderBackground.enabled = false;
                    ShowLoading = false;
                }
            }));
        }
        else
        {
            msg.text = "Please check locations";
            imgLoader.enabled = false;
            imgLoaderBackground.enabled = false;
            ShowLoading = false;
        }
        }
        catch(Exception ex){
            // Any exception during the distance lookups or the request setup ends up here, and its
            // full text is shown to the user.
            msg.text=ex.ToString();
            Debug.Log("ERROR ::::: " + ex.ToString());
            imgLoader.enabled = false;
            imgLoaderBackground.enabled = false;
        }
        return success;
    }

    /// <summary>
    /// Runs a lookup for each text change and shows up to five results in the From suggestion
    /// buttons.
    /// </summary>
    public void OnFromTextChange()
    {
		string Loc = txtFrom.text;
        List<string> found = GoogleMapHelper.GetLocation(Loc,CurrentLocationLat, CurrentLocationLon);
        // Clears both suggestion lists, so typing in From also hides any open To suggestions.
        ClearAllAutoCompleteText();
        // Slot n shows result n; with three results, buttons 1 to 3 become visible and 4 and 5
        // stay hidden.
        if (found.Count > 0) {btnAuFr1Text.text=found[0]; btnAuFr1.gameObject.SetActive(true);}
        if (found.Count > 1) {btnAuFr2Text.text=found[1]; btnAuFr2.gameObject.SetActive(true);}
        if (found.Count > 2) {btnAuFr3Text.text=found[2]; btnAuFr3.gameObject.SetActive(true);}
        if (found.Count > 3) {btnAuFr4Text.text=found[3]; btnAuFr4.gameObject.SetActive(true);}
        if (found.Count > 4) {btnAuFr5Text.text= found[4]; btnAuFr5.gameObject.SetActive(true);}
    }

    /// <summary>
    /// Mirror of OnFromTextChange for the To field and its five suggestion buttons.
    /// </summary>
    public void OnToTextChange()
    {

		string Loc = txtTo.text;
        List<string> found = GoogleMapHelper.GetLocation(Loc, CurrentLocationLat, CurrentLocationLon);
        ClearAllAutoCompleteText();
		if (found.Count > 0){btnAuTo1Text.text=found[0]; btnAuTo1.gameObject.SetActive(true);}
        if (found.Count > 1) {btnAuTo2Text.text=found[1]; btnAuTo2.gameObject.SetActive(true);}
        if (found.Count > 2) {btnAuTo3Text.text=found[2]; btnAuTo3.gameObject.SetActive(true);}
        if (found.Count > 3) {btnAuTo4Text.text=found[3]; btnAuTo4.gameObject.SetActive(true);}
        if (found.Count > 4) {btnAuTo5Text.text= found[4]; btnAuTo5.gameObject.SetActive(true);}
        
    }

    void AddListViewItem(string Location)
    {
        ListViewFrom.Items.Add(Location);
    }

    /// <summary>
    /// Appends each location to the From list view between SuspendLayout and ResumeLayout; the log
    /// line joins the items with a leading "|", so ["A","B"] logs "|A|B".
    /// </summary>
    void LoadListViewFrom(List<string> found)
    {
        string allitem = string.Empty;
        if (ListViewFrom != null)
        {
            ListViewFrom.SuspendLayout();
            foreach (string Loc in found)
            {
                AddListViewItem(Loc);
                allitem = allitem + "|" + Loc;
            }
            Debug.Log(allitem);
            ListViewFrom.ResumeLayout();
        }
    }

    /// <summary>
    /// Same as LoadListViewFrom, for the To list view.
    /// </summary>
    void LoadListViewTo(List<string> found)
    {
        string allitem = string.Empty;
        if (ListViewTo != null)
        {
            ListViewTo.SuspendLayout();
            foreach (string Loc in found)
            {
                ListViewTo.Items.Add(Loc);
                allitem = allitem + "|" + Loc;
            }
            Debug.Log(allitem);
            ListViewTo.ResumeLayout();
        }
    }
    /// <summary>
    /// Hides all ten suggestion buttons and blanks their labels.
    /// </summary>
    void ClearAllAutoCompleteText()
    {
		btnAuFr1.gameObject.SetActive(false); btnAuFr1Text.text=string.Empty;
        btnAuFr2.gameObject.SetActive(false); btnAuFr2Text.text=string.Empty;
        btnAuFr3.gameObject.SetActive(false); btnAuFr3Text.text=string.Empty;
        btnAuFr4.gameObject.SetActive(false); btnAuFr4Text.text=string.Empty;
        btnAuFr5.gameObject.SetActive(false); btnAuFr5Text.text=string.Empty;

        btnAuTo1.gameObject.SetActive(false); btnAuTo1Text.text=string.Empty;
        btnAuTo2.gameObject.SetActive(false); btnAuTo2Text.text=string.Empty;
        btnAuTo3.gameObject.SetActive(false); btnAuTo3Text.text=string.Empty;
        btnAuTo4.gameObject.SetActive(false); btnAuTo4Text.text=string.Empty;
        btnAuTo5.gameObject.SetActive(false); btnAuTo5Text.text=string.Empty;
    }

    /// <summary>
    /// Routes by stored ids: a driver goes to the driver trip list, any other signed-in user to
    /// their trips, and a signed-out user to Login.
    /// </summary>
    public void Login()
    {
        if (ServiceHelper.CurrentUserID > 0)
        {
            if (ServiceHelper.CurrentDriverID > 0)
            {
                PlayerPrefs.SetString("LastScene", "FirstScene");
                Application.LoadLevel("DriverViewTripList");
            }
            else
            {
                PlayerPrefs.SetString("LastScene", "FirstScene");
                Application.LoadLevel("User_MyTrip");
            }
        }
        else
        {
            PlayerPrefs.SetString("LastScene", "FirstScene");
            Application.LoadLevel("Login");
        }
    }

    /// <summary>
    /// Opens the same driver sign-up page as DriverWithUs.
    /// </summary>
    public void DriverSignUp()
    {
        Application.OpenURL("http://www.rideapp.example/Drivers/signup");
    }

    /// <summary>
    /// Queues the trimmed To text as a stop if it is not empty, then rebuilds the stop rows from
    /// arrDestinations; when CancelDest calls it, any text still in To is queued as well.
    /// </summary>
    public void AddMoreDestination()
	{
		string destination = txtTo.text.Trim();
		if (destination.Length > 0)
		{
			arrDestinations.Add(destination);
		    txtTo.text = string.Empty;
		}
			RectTransform rt = Panel.GetComponent<RectTransform>();
			Vector2 result = rt.sizeDelta;
			// The panel grows 70 units per stop, so three stops give a height of 210.
			result.y=70 * arrDestinations.Count;
			result.x=0;
			rt.sizeDelta=result;
		
		// Destroy only takes effect at the end of the frame, so the old rows still exist while the
		// new ones are created.
		foreach (Transform child in Panel.GetComponent<Transform>()) {
			Destroy(child.gameObject);
		}
		if (arrDestinations.Count > 0) {
			Panel.SetActive(true);
			ScrollView.SetActive(true);
			for (int i = 0; i < arrDestinations.Count; i++) {
				GameObject newPanel = Instantiate (ctl_dest) as GameObject;
				newPanel.transform.SetParent(Panel.transform, false);
				RectTransform rt1 = newPanel.GetComponent<RectTransform> ();
				Vector2 result1 = new Vector2 (0, 0);
				// Rows sit 70 units apart from the top, at y = -42, -112, -182 and so on.
				rt1.anchoredPosition = new Vector2 (0, -42 - (i * 70));
				rt1.sizeDelta = result1;
                // Labels longer than 27 characters are cut to 27 and end in "...."; FullDest keeps
                // the whole text.
                newPanel.GetComponent<ctl_dest>().buttonText.text = arrDestinations[i].Length > 27 ? arrDestinations[i].Substring(0, 27) + "...." : arrDestinations[i];
                newPanel.GetComponent<ctl_dest>().FullDest = arrDestinations[i];
                newPanel.GetComponent<ctl_dest>().index = i;
                Button cancel = newPanel.GetComponent<ctl_dest>().cancel;
                // Passing i through a method gives each listener its own copy; a lambda capturing
                // the loop variable directly would see its final value.
                AddListenerCancelDest(cancel, i);
			}
		}
        else
        {
			Panel.SetActive(false);
			ScrollView.SetActive(false);
        }
	}
    /// <summary>
    /// Wires the row's cancel button to remove the stop at the given position.
    /// </summary>
    void AddListenerCancelDest(Button b, int index)
    {
        Debug.Log("================AddListenerCancelDest=====================");
        b.GetComponent<Button>().onClick.AddListener(() => CancelDest(index));
       
    }

    /// <summary>
    /// Blanks the chosen stop, then copies only non-empty entries into a new list; the rebuild
    /// numbers the rows again, so later cancel buttons match their new positions.
    /// </summary>
    void CancelDest(int index)
    {
        arrDestinations[index] = string.Empty;
        newarr = new List<string>();
        if (newarr.Count>0)
        {
            newarr.Clear();
        }
        foreach (string s in arrDestinations) {
            if (s.Length>0) {
                newarr.Add(s);
            }
        }
        arrDestinations = newarr;
        AddMoreDestination();
    }

    /// <summary>
    /// Waits like GetCurrentLocation; if the service is not running, From is left unchanged and no
    /// message is shown.
    /// </summary>
    public void GetFromCurrentLocation()
    {
        Input.location.Start(0.5f);
        int maxWait = 1000;
        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                maxWait--;
            }

            if (Input.location.status != LocationServiceStatus.Running)
            {
            }
            else
            {
                // access granted and location value could be retrieved
                gpsInit = true;
                txtFrom.text = RetrieveGPSData();

            }
        }
        else
        {
            msg.text = "GPS not available";
        }
    }

    /// <summary>
    /// Same as GetFromCurrentLocation, but fills To.
    /// </summary>
    public void GetToCurrentLocation()
    {
        Input.location.Start(0.5f);
        int maxWait = 1000;
        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                maxWait--;
            }

            if (Input.location.status != LocationServiceStatus.Running)
            {
            }
            else
            {
                // access granted and location value could be retrieved
                gpsInit = true;
                txtTo.text = RetrieveGPSData();

            }
        }
        else
        {
            msg.text = "GPS not available";
        }
    }

    /// <summary>
    /// Reads the last known position and returns the street name that GoogleMapHelper finds for it,
    /// with coordinates formatted using the invariant culture.
    /// </summary>
    private string RetrieveGPSData()
            {
                string roadname = string.Empty;
                Input.location.Start(0.5f);
            currentGPSPosition = Input.location.lastData;
            
			roadname = GoogleMapHelper.GetLocationByLatLong(Convert.ToString(currentGPSPosition.latitude, CultureInfo.InvariantCulture), Convert.ToString(currentGPSPosition.longitude, CultureInfo.InvariantCulture));
            Debug.Log(roadname);
            return roadname;

        }

    /// <summary>
    /// Needs a coordinate string longer than 5 characters; GetCurrentLatLng returns an empty one
    /// when there is no fix, and then no request is sent.
    /// </summary>
    void GetNearestLandFill()
    {
        string LatLng = GetCurrentLatLng();
        if (LatLng.Length > 5)
        {
            StartCoroutine(ServiceHelper.GetNearestLandFill(LatLng, delegate(string www)
            {
                Debug.Log(www);
                var N = JSON.Parse(www);
                int success = N["success"].AsInt;
                if (success == 1)
                {
                    // On success, the reply's Message text is used as the landfill address; on
                    // failure, To keeps its current text.
                    txtTo.text = N["Message"].Value;
                }
            }));
        }
    }
    /// <summary>
    /// Returns "lat,lon" when the service is running, or an empty string otherwise; only a disabled
    /// service sets the message text.
    /// </summary>
    private string GetCurrentLatLng()
    {
        string LatLng = string.Empty;

        Input.location.Start(0.5f);

        int maxWait =  1000;

        if (Input.location.isEnabledByUser)
        {
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                
                maxWait--;
            }

            if (Input.location.status != LocationServiceStatus.Running)
            {
            }
            else
            {
                // access granted and location value could be retrieved
                gpsInit = true;
                Input.location.Start(0.5f);
                currentGPSPosition = Input.location.lastData;
                // The coordinates are formatted as "lat,lon" with a "." decimal point, whatever the
                // device's culture.
                LatLng = currentGPSPosition.latitude.ToString(CultureInfo.InvariantCulture) + "," + currentGPSPosition.longitude.ToString(CultureInfo.InvariantCulture);
            }
            
        }
        else
        {
            msg.text = "GPS not available";
        }
        return LatLng;
    }
    /// <summary>
    /// Zeroes the alpha of the six option images, the four picture images and all ten captions.
    /// </summary>
    void HideAllLogo()
    {
        HideLogo(btnPickUpFromAddress);
        HideLogo(btnDeliveryToAddress);
        HideLogo(btnLandFill);
        HideLogo(btnAnywhere);
        HideLogo(btnSignUp);
        HideLogo(btnLogin);
        HideLogo(btnPickUpFromAddressImage);
        HideLogo(btnDeliveryToAddressImage);
        HideLogo(btnLandFillImage);
        HideLogo(btnAnywhereImage);
        HideText(btnPickUpFromAddressText);
        HideText(btnDeliveryToAddressText);
        HideText(btnLandFillText);
        HideText(btnAnywhereText);
        HideText(btnSignUpText);
        HideText(btnLoginText);
        HideText(btnPickUpFromAddressText1);
        HideText(btnDeliveryToAddressText1);
        HideText(btnLandFillText1);
        HideText(btnAnywhereText1);
    }
    /// <summary>
    /// Needs an Image component on the object; only alpha changes, so the original colour returns
    /// as it fades in.
    /// </summary>
    void HideLogo(GameObject Logo)
    {
        Color imgcolor = Logo.GetComponent<Image>().color;
        imgcolor.a = 0;
        Logo.GetComponent<Image>().color = imgcolor;
    }
    /// <summary>
    /// Same as HideLogo, for a Text component.
    /// </summary>
    void HideText(GameObject Logo)
    {
        Color textcolor = Logo.GetComponent<Text>().color;
        textcolor.a = 0;
        Logo.GetComponent<Text>().color = textcolor;
    }
    /// <summary>
    /// Adds FadeSpeed on every call with no cap, unlike FadingInImage.
    /// </summary>
    void FadingIn(GameObject Logo)
    {
        Color imgcolor = Logo.GetComponent<Image>().color;
        imgcolor.a = imgcolor.a + FadeSpeed;
        Logo.GetComponent<Image>().color = imgcolor;
    }

    /// <summary>
    /// Stops adding once alpha reaches 0.5, so pictures settle at about half opacity after ten 0.05
    /// steps, with at most one step more from float rounding.
    /// </summary>
    void FadingInImage(GameObject Logo)
    {
        Color imgcolor = Logo.GetComponent<Image>().color;
        if (imgcolor.a < 0.5f)
        {
            imgcolor.a = imgcolor.a + FadeSpeed;
            Logo.GetComponent<Image>().color = imgcolor;
        }
    }

    /// <summary>
    /// Same as FadingIn, for a Text component.
    /// </summary>
    void FadingInText(GameObject Logo)
    {
        Color imgcolor = Logo.GetComponent<Text>().color;
        imgcolor.a = imgcolor.a + FadeSpeed;
        Logo.GetComponent<Text>().color = imgcolor;
    }

    /// <summary>
    /// Copies the first From suggestion into the field and hides every suggestion; the four methods
    /// after it do the same for slots 2 to 5.
    /// </summary>
    public void ClickFr1()
	{
		txtFrom.text=btnAuFr1Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickFr2()
	{
		txtFrom.text=btnAuFr2Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickFr3()
	{
		txtFrom.text=btnAuFr3Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickFr4()
	{
		txtFrom.text=btnAuFr4Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickFr5()
	{
		txtFrom.text=btnAuFr5Text.text;
		ClearAllAutoCompleteText();
	}
	/// <summary>
	/// Copies the first To suggestion into the field and hides every suggestion; the four methods
	/// after it do the same for slots 2 to 5.
	/// </summary>
	public void ClickTo1()
	{
		txtTo.text=btnAuTo1Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickTo2()
	{
		txtTo.text=btnAuTo2Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickTo3()
	{
		txtTo.text=btnAuTo3Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickTo4()
	{
		txtTo.text=btnAuTo4Text.text;
		ClearAllAutoCompleteText();
	}
	    public void ClickTo5()
	{
		txtTo.text=btnAuTo5Text.text;
		ClearAllAutoCompleteText();
	}
}
