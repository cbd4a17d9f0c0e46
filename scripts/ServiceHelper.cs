/*
 * Wraps the endpoints of a remote trip and account web service in static coroutines, and adds a
 * distance-based fare calculation. Each coroutine builds a request from ServiceUrl plus an
 * endpoint name, sends it with Unity's WWW class and waits for it. It then hands the raw response
 * text to the caller's callback without parsing it. The coroutines only run when a MonoBehaviour
 * drives them through StartCoroutine, and the callback fires after the request ends whether or not
 * it failed. Public static fields hold session values such as the signed-in user and driver IDs so
 * that every scene sees the same values.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Every member that does work is static, so no instance is needed to call them, but a caller still
/// needs some active MonoBehaviour to run the returned enumerators.
/// </summary>
public class ServiceHelper : MonoBehaviour
{
    /// <summary>
    /// Every request below starts with this prefix, followed by an endpoint name and, for GET
    /// calls, a query string beginning with "?". Changing it redirects all service traffic at once.
    /// </summary>
    public static string ServiceUrl = "https://deliveryapi.example/api/Account/";
    public static string SiteUrl = "https://www.delivery.example/" ;
    public static string paypalurl = "https://www.sandbox.paypal.com/cgi-bin/webscr?cmd=_xclick";

    public static decimal GSTPercentage = 5.0m;
    public static int WithInRange = 10;
    public static int WithInRangeMax = 50;

    /// <summary>
    /// Session identity is kept in statics so it survives scene loads for the life of the process.
    /// Nothing in this class assigns these, so other code must fill them after sign-in before
    /// passing them to the request methods.
    /// </summary>
    public static long CurrentUserID;
	public static long CurrentDriverID;
	public static string CurrentUserName;
	public static string CurrentUserEmail;
    public static string CurrentDeviceRegistrationID;

    public static int IsLandFill;
    public static int IsRideShare;

    public static int IsSkipDriverInfoMissing;

    public static long CurrentSelectedTripID;
    public static int IsFromCmommerce;

    /// <summary>
    /// These order payload strings start as empty strings rather than null. In Get_SaveOrder and
    /// POST_SaveOrder, parameters with the same names hide these fields, so callers must pass the
    /// values in explicitly.
    /// </summary>
    public static string Tripdetails = string.Empty;
    public static string Ordermaster = string.Empty;
    public static string OrderChild = string.Empty;

    // Use this for initialization
    void Start ()
	{
    }

	// Update is called once per frame
	void Update ()
	{
	
	}
    /// <summary>
    /// Plain holder for a driver's profile and car fields, with public get/set properties and no
    /// logic. Nothing in this class creates or fills it.
    /// </summary>
    public class GetDriverDetails
    {
        public long UserID { get; set; }
        public long DriverID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string ProvinceState { get; set; }
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public long DriverStatusID { get; set; }
        public string DateOfBirth { get; set; }
        public string DriverLicense { get; set; }
        public string CarYear { get; set; }
        public string CarType { get; set; }
    }

    #region Webservice
    /// <summary>Text made safe to stand as one value in a URL query.</summary>
    static string Encode(string value)
    {
        // A null value becomes an empty string instead of throwing, and reserved characters are
        // percent-escaped. For example, "a&b c" becomes "a%26b%20c" and cannot split the query
        // into extra parameters.
        return Uri.EscapeDataString(value ?? string.Empty);
    }

    /// <summary>
    /// Sends one POST that carries 'to' in the query string and 'id' in the form body. 'to' is
    /// concatenated as given, without Encode.
    /// </summary>
    public static IEnumerator getCases(int uID, string to, Action<string> complete)
    {
        WWWForm form = new WWWForm();
        string url = ServiceUrl + "1?to=" + to;
        form.AddField("id", uID);
        Debug.Log(url);
        WWW www = new WWW(url, form);
        // Yielding the WWW suspends the coroutine until a response or an error arrives. complete
        // then gets the body text with no status attached, so callers must judge failure from the
        // text itself.
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Creates or updates a trip in one GET request, with every argument becoming a query value. A
    /// nullable argument that is null turns into an empty value, so a pair such as "mode=" still
    /// reaches the server instead of being left out.
    /// </summary>
    public static IEnumerator CreateTrip(int? mode, long? tripID, long? userID, long? driverID, int? tripStatusID, double? distance, string recipientName, string recipientAddress, string recipientPhone, string recipientEmail, string goodDescription, int? goodValue, string goodSize, string goodWeight, string startPoint, string endPoint, DateTime? createdDate, decimal? estimatedFare, string Cartype, Action<string> complete)
    {
        // distance and estimatedFare are formatted with the invariant culture so the separator is
        // always ".", e.g. 12.5 stays "12.5" on a device set to a comma locale. Free-text fields
        // go through Encode, while createdDate is written in the device's own culture format.
        string PostURL = ServiceUrl + "GetCreateTrip?mode=" + mode + "&tripID=" + tripID + "&userID=" + userID + "&driverID=" + driverID + "&tripStatusID=" + tripStatusID + "&distance=" + Convert.ToString(distance, CultureInfo.InvariantCulture) + "&recipientName=" + Encode(recipientName) + "&recipientAddress=" + Encode(recipientAddress) + "&recipientPhone=" + Encode(recipientPhone) + "&recipientEmail=" + Encode(recipientEmail) + "&goodDescription=" + Encode(goodDescription) + "&goodValue=" + goodValue + "&goodSize=" + Encode(goodSize) + "&goodWeight=" + Encode(goodWeight) + "&startPoint=" + Encode(startPoint) + "&endPoint=" + Encode(endPoint) + "&createdDate=" + createdDate + "&estimatedFare=" + Convert.ToString(estimatedFare, CultureInfo.InvariantCulture) + "&Cartype=" + Encode(Cartype) + "";
        // Encoded values contain no spaces, so this replacement only touches raw parts such as
        // createdDate, whose date and time are separated by a space that would otherwise break the
        // URL.
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Sends the credentials as form fields in a POST body rather than in the query string. Unlike
    /// most methods here, it does not log the URL.
    /// </summary>
    public static IEnumerator Login(string Username, string Password, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetLogin";
        WWWForm form = new WWWForm();
        form.AddField("username", Username);
        form.AddField("password", Password);
        WWW www = new WWW(PostURL, form);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// The trailing "" and string.Empty add nothing, so the URL ends with the numeric ID.
    /// </summary>
    public static IEnumerator GetDriverIDByUserID(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverIDByUserID?UserID=" + UserID + "" + string.Empty;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Sets a trip's status for a user with a single GET. All three values are numbers, so the
    /// space replacement finds nothing to change.
    /// </summary>
    public static IEnumerator UpdateTripByUserID(long UserID, long TripID, int TripStatusID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUpdateTripByUserID?UserID=" + UserID + "&TripID=" + TripID + "&TripStatusID=" + TripStatusID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Returns the user's trips as raw text, following the same build, log, send and callback
    /// sequence as the calls after it.
    /// </summary>
    public static IEnumerator GetUserTripByUserID(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserTrip?UserID=" + UserID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Same request as GetUserTripByUserID with an extra itemcount value. The client only forwards
    /// that number.
    /// </summary>
    public static IEnumerator GetUserTrip_Itemcount(long UserID, int itemcount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserTrip_Itemcount?UserID=" + UserID + "&itemcount=" + itemcount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Driver-side trip list keyed by DriverID, which is a different value from the UserID used by
    /// the user-side calls.
    /// </summary>
    public static IEnumerator GetDriverViewTripByDriverID(long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverViewTrip?DriverID=" + DriverID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Itemcount variant of GetDriverViewTripByDriverID, built the same way.
    /// </summary>
    public static IEnumerator GetDriverViewTrip_Itemcount(long DriverID, int itemcount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverViewTrip_Itemcount?DriverID=" + DriverID + "&itemcount=" + itemcount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetDriverStartsTrips(long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverStartsTrips?DriverID=" + DriverID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Itemcount variant of GetDriverStartsTrips, differing only in endpoint name and the extra
    /// value.
    /// </summary>
    public static IEnumerator GetDriverStartsTrips_Itemcount(long DriverID, int itemcount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverStartsTrips_Itemcount?DriverID=" + DriverID + "&itemcount=" + itemcount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetDriverCurrentTrips(long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverCurrentTrips?DriverID=" + DriverID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Itemcount variant of GetDriverCurrentTrips.
    /// </summary>
    public static IEnumerator GetDriverCurrentTrips_Itemcount(long DriverID, int itemcount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverCurrentTrips_Itemcount?DriverID=" + DriverID + "&itemcount=" + itemcount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Month is an int, but Year is a string inserted as given. A space in Year is turned into %20
    /// by the replacement below, and no other escaping is applied to it.
    /// </summary>
    public static IEnumerator GetDriverViewHistoricalTrip(long DriverID, int Month, string Year, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverViewHistoricalTrip?DriverID=" + DriverID + "&Month=" + Month + "&Year=" + Year;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// The pick is sent with the driver's user ID (DriverUserID), not the DriverID that the other
    /// driver calls take.
    /// </summary>
    public static IEnumerator DriverPickTrip(long TripID, long DriverUserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverPickTrip?TripID=" + TripID + "&DriverUserID=" + DriverUserID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Fetches combined trip and assigned-driver data for one trip, passing only its ID.
    /// </summary>
    public static IEnumerator GetUserTripAndtripToDriverData(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserTripAndtripToDriverData?tripID=" + TripID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Select and deny send the same two IDs and differ only in endpoint name.
    /// </summary>
    public static IEnumerator GetUserSelectDriver(long DriverID, long TripId, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserSelectDriver?DriverID=" + DriverID + "&TripId=" + TripId;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetUserDenyDriver(long DriverID,long TripId, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserDenyDriver?DriverID=" + DriverID + "&TripId=" + TripId;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// username is escaped so characters such as "&amp;" or "+" in a chosen name reach the server
    /// as part of the value.
    /// </summary>
    public static IEnumerator GetCheckUserNameAvailability(string username , Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetCheckUserNameAvailability?username=" + Encode(username) + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Creates or updates a user through a POST form, with mod forwarded to choose the operation.
    /// Longs and dates are converted to strings because AddField accepts only string and int
    /// values.
    /// </summary>
    public static IEnumerator GetInserUpdateUser(int mod, long userID, string userName, string password, string firstName, string lastName, string phone, string address, string city, string provinceState, string country, string postalCode, DateTime createdDate, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetInserUpdateUser";
        WWWForm form = new WWWForm();
        form.AddField("mod", mod);
        form.AddField("userID", userID.ToString());
        form.AddField("userName", userName);
        form.AddField("password", password);
        form.AddField("firstName", firstName);
        form.AddField("lastName", lastName);
        form.AddField("phone", phone);
        form.AddField("address", address);
        form.AddField("city", city);
        form.AddField("provinceState", provinceState);
        form.AddField("country", country);
        form.AddField("postalCode", postalCode);
        // DateTime.ToString uses the current culture, so the same date is sent as different text
        // on devices with different locales.
        form.AddField("createdDate", createdDate.ToString());
        WWW www = new WWW(PostURL, form);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Follows the same POST-form pattern as GetInserUpdateUser, but for driver records. Card and
    /// licence data travel in the form body, not in the URL.
    /// </summary>
    public static IEnumerator GetInsertUpdateDriver(int mod, long driverID, long userID, long driverStatusID, int creditLimit, DateTime dateOfBirth, string creditCardNumber, DateTime? creditCardExpireDate, int creditCardSecurityCode, string driverLicense, bool backGroundCheckPassed, string currentLocation, DateTime createdDate, string carType, string carYear, string insurance, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetInsertUpdateDriver";
        WWWForm form = new WWWForm();
        form.AddField("mod", mod);
        form.AddField("driverID", driverID.ToString());
        form.AddField("userID", userID.ToString());
        form.AddField("driverStatusID", driverStatusID.ToString());
        form.AddField("creditLimit", creditLimit);
        form.AddField("dateOfBirth", dateOfBirth.ToString());
        form.AddField("creditCardNumber", creditCardNumber);
        // Convert.ToString of a null nullable DateTime yields an empty string, so a missing expiry
        // date is sent as an empty field.
        form.AddField("creditCardExpireDate", Convert.ToString(creditCardExpireDate));
        form.AddField("creditCardSecurityCode", creditCardSecurityCode);
        form.AddField("driverLicense", driverLicense);
        // bool.ToString sends "True" or "False".
        form.AddField("backGroundCheckPassed", backGroundCheckPassed.ToString());
        form.AddField("currentLocation", currentLocation);
        form.AddField("createdDate", createdDate.ToString());
        form.AddField("carType", carType);
        form.AddField("carYear", carYear);
        form.AddField("insurance", insurance);
        WWW www = new WWW(PostURL, form);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Uploads an image as multipart form data. The file part is always named DriverID + ".jpg",
    /// e.g. "42.jpg", whatever ImageType holds.
    /// </summary>
    public static IEnumerator UploadDriverImage(long DriverID, byte[] image, string ImageType, Action<string> complete)
    {

        string PostURL = ServiceUrl + "Upload";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWWForm form = new WWWForm();
        form.AddField("DriverID", DriverID.ToString());
        form.AddField("ImageType", ImageType);
        form.AddBinaryData("file", image, DriverID + ".jpg");
        // form.headers carries the multipart Content-Type with its boundary. Sending form.data
        // without these headers would leave the server unable to split the parts.
        Dictionary<string, string> headers = form.headers;
        WWW www = new WWW(PostURL, form.data, headers);
        yield return www;

        // The outcome is only logged. complete below runs in both branches and receives body text
        // that can be empty after a failure.
        if (www.error == null)
        {
            Debug.Log("upload done :" + www.text);

        }
        else
        {
            Debug.Log("Error during upload: " + www.error);
        }



        complete(www.text);
    }

    /// <summary>
    /// Takes no arguments, so the URL is just the prefix plus the endpoint name.
    /// </summary>
    public static IEnumerator GetTripStatusCount(Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetTripStatusCount";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// currentLocation is escaped, but the latitude and longitude strings go in as given, so they
    /// must already be URL-ready text such as "43.65".
    /// </summary>
    public static IEnumerator UpdateDriverCurrentLocation(long driverID, string currentLocation, string currentLocationLat, string currentLocationLng, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUpdateDriverCurrentLocation?driverID=" + driverID + "&currentLocation=" + Encode(currentLocation) + "&currentLocationLat=" + currentLocationLat + "&currentLocationLng=" + currentLocationLng + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Fetches one driver's record by ID and returns it as raw text for the caller to parse.
    /// </summary>
    public static IEnumerator GetDriverDetalisByDriverID(long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverDetalisByDriverID?DriverID=" + DriverID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetUserDetalisByUserID(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserDetalisByUserID?UserID=" + UserID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Passes both the trip and the driver, so the reply concerns that pair rather than the trip
    /// alone.
    /// </summary>
    public static IEnumerator GetDriverTripButtonStatus(long TripId, long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverTripButtonStatus?TripId=" + TripId + "&DriverID=" + DriverID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Sends only the two IDs, leaving everything else about the cancellation to the server.
    /// </summary>
    public static IEnumerator GetCancelTripByDriver(long TripID, long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetCancelTripByDriver?TripID=" + TripID + "&DriverID=" + DriverID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetDriverStarts(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverStarts?TripID=" + TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetPackageAtTheDoor(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetPackageAtTheDoor?TripID=" + TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetTripViewDetails(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetTripViewDetails?TripID=" + TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Remarks is free text, so it is escaped. Rate is forwarded as the integer given, with no
    /// client-side range check.
    /// </summary>
    public static IEnumerator GetRateDriverByUser(long TripID, long UserID, long DriverID, int Rate, string Remarks, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetRateDriverByUser?TripID=" + TripID + "&UserID=" + UserID + "&DriverID=" + DriverID + "&Rate=" + Rate + "&Remarks=" + Encode(Remarks) + "" + string.Empty;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// ForUser is an int flag chosen by the caller. Unlike most calls here, this URL is not logged.
    /// </summary>
    public static IEnumerator GetNotification(long UserID, long DriverID, int ForUser, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetNotification?UserID=" + UserID + "&DriverID=" + DriverID + "&ForUser=" + ForUser + "" + string.Empty;
        PostURL = PostURL.Replace(" ", "%20");
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Also skips logging and sends only the two IDs.
    /// </summary>
    public static IEnumerator GetTripDetailsByNotificationID(long NotificationID, long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetTripDetailsByNotificationID?NotificationID=" + NotificationID + "&DriverID=" + DriverID + "";
        PostURL = PostURL.Replace(" ", "%20");
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Contact, Phone and Email are escaped because they can hold spaces, "+" or "@". Value is
    /// forwarded as an int.
    /// </summary>
    public static IEnumerator GetUpdatePickUpDetails(long TripID, int Value, string Contact,string Phone,string Email, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUpdatePickUpDetails?TripID=" + TripID + "&Value=" + Value + "&Contact=" + Encode(Contact) + "&Phone=" + Encode(Phone) + "&Email=" + Encode(Email) + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Decodes bytes as UTF-8, and a null array gives an empty string rather than an exception.
    /// </summary>
    public static string ConvertByteToString(byte[] bytes)
    {
        if (bytes != null)
            return System.Text.Encoding.UTF8.GetString(bytes);
        else
            return string.Empty;
    }
    public static IEnumerator GetBusinessAccount(Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetBusinessAccount";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Fetches the stored route for one trip by its ID.
    /// </summary>
    public static IEnumerator GetRoutePath(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetRoutePath?TripID=" + TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// DeviceID and DeviceTrype are concatenated without Encode, so the space replacement is the
    /// only escaping they get. They must already be URL-ready apart from spaces.
    /// </summary>
    public static IEnumerator GetInsertDevice(string DeviceID, string DeviceTrype, long UserID, int IsLogged, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetInsertDevice?DeviceID=" + DeviceID + "&DeviceTrype=" + DeviceTrype + "&UserID=" + UserID + "&IsLogged=" + IsLogged + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// DriverStatusID is a plain int whose meaning is defined by the server.
    /// </summary>
    public static IEnumerator GetUpdateDriverStatus(long DriverID, int DriverStatusID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUpdateDriverStatus?DriverID=" + DriverID + "&DriverStatusID=" + DriverStatusID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetTripDetailsByTripID(long TripID,Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetTripDetailsByTripID?TripID=" +TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetDriverViewTripDetails(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDriverViewTripDetails?TripID=" + TripID + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// CurrentLatLng is inserted as given, so it must already be URL-ready apart from spaces.
    /// </summary>
    public static IEnumerator GetNearestLandFill(string CurrentLatLng, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetNearestLandFill?CurrentLatLng=" + CurrentLatLng + "";
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// UserEmail is escaped so characters such as "+" and "@" keep their literal meaning inside the
    /// value.
    /// </summary>
    public static IEnumerator GetForgetPassword(string UserEmail, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetForgetPassword?UserEmail=" + Encode(UserEmail);
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetMissingDetails(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetMissingDetails?UserID=" + UserID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator GetDeletePackageImageAfterPay(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetDeletePackageImageAfterPay?TripID=" + TripID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Not logged, unlike its neighbours, and sends only the user ID.
    /// </summary>
    public static IEnumerator CancelDefaulterTrips(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetCancelDefaulterTrips?UserID=" + UserID + "";
        PostURL = PostURL.Replace(" ", "%20");
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Card fields go in a POST body, and nothing here checks the number or expiry values before
    /// sending.
    /// </summary>
    public static IEnumerator SaveUserCard(long UserID, string CardNumber, string NameOnCard, string ExpiryDateMM, string ExpiryDateYYYY, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetSaveUserCard";
        WWWForm form = new WWWForm();
        form.AddField("UserID", UserID.ToString());
        form.AddField("CardNumber", CardNumber);
        form.AddField("NameOnCard", NameOnCard);
        form.AddField("ExpiryDateMM", ExpiryDateMM);
        form.AddField("ExpiryDateYYYY", ExpiryDateYYYY);
        WWW www = new WWW(PostURL, form);
        yield return www;
        complete(www.text);
    }

    public static IEnumerator GetUserCardDetails(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetUserCardDetails?UserID=" + UserID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Sends the card number, expiry and CVV for a trip in a POST body, with TripID converted to a
    /// string for AddField.
    /// </summary>
    public static IEnumerator GetAuthorizeddotnetExpress(long TripID, string CardNo, string CVV, string ExpDateMM, string ExpDateYYYY, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetAuthorizeddotnetExpress";
        WWWForm form = new WWWForm();
        form.AddField("TripID", TripID.ToString());
        form.AddField("CardNo", CardNo);
        form.AddField("ExpDateMM", ExpDateMM);
        form.AddField("ExpDateYYYY", ExpDateYYYY);
        form.AddField("CVV", CVV);
        WWW www = new WWW(PostURL, form);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Coordinates and limit are formatted invariantly, so 43.6532m becomes "43.6532" even on a
    /// comma locale.
    /// </summary>
    public static IEnumerator GetNearbyDrivers(decimal center_Lat, decimal center_Long, decimal limit, Action<string> complete)
    {
        string PostURL = ServiceUrl + "GetNearbyDrivers?center_Lat=" + center_Lat.ToString(CultureInfo.InvariantCulture) + "&center_Long=" + center_Long.ToString(CultureInfo.InvariantCulture) + "&limit=" + limit.ToString(CultureInfo.InvariantCulture);
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator Get_SendNewTripMail(long TripID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_SendNewTripMail?TripID=" + TripID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator Get_DriverCurrentLocation(long DriverID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_DriverCurrentLocation?DriverID=" + DriverID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    /// <summary>
    /// Store list for a user, forwarding ItemCount unchanged.
    /// </summary>
    public static IEnumerator Get_StoreList(long UserID, int ItemCount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_StoreList?UserID=" + UserID + "&ItemCount=" + ItemCount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// SearchText is escaped, but Lat and Lng are raw strings inserted as given.
    /// </summary>
    public static IEnumerator Get_StoreList_WithSearch(long UserID, int ItemCount, string SearchText, string Lat, string Lng, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_StoreList_WithSearch?UserID=" + UserID + "&ItemCount=" + ItemCount + "&SearchText=" + Encode(SearchText) + "&Lat=" + Lat + "&Lng=" + Lng;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    public static IEnumerator Get_StoreProductList(long StoreID, int ItemCount, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_StoreProductList?StoreID=" + StoreID + "&ItemCount=" + ItemCount;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Same as Get_StoreProductList with an escaped SearchText added.
    /// </summary>
    public static IEnumerator Get_StoreProductList_WithSearch(long StoreID, int ItemCount, string SearchText, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_StoreProductList_WithSearch?StoreID=" + StoreID + "&ItemCount=" + ItemCount + "&SearchText=" + Encode(SearchText);
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }
    public static IEnumerator Get_UserAddressByUserID(long UserID, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_UserAddressByUserID?UserID=" + UserID;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    /// <summary>
    /// Sends the three order payloads in the query string with only spaces escaped. POST_SaveOrder
    /// sends the same values in a form body instead, where WWWForm encodes them.
    /// </summary>
    public static IEnumerator Get_SaveOrder(string Tripdetails, string Ordermaster, string OrderChild, Action<string> complete)
    {
        string PostURL = ServiceUrl + "Get_SaveOrder?Tripdetails=" + Tripdetails + "&Ordermaster=" + Ordermaster + "&OrderChild=" + OrderChild;
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWW www = new WWW(PostURL);
        yield return www;
        complete(www.text);
    }

    public static IEnumerator POST_SaveOrder(string Tripdetails, string Ordermaster, string OrderChild, Action<string> complete)
    {
        string PostURL = ServiceUrl + "POST_SaveOrder"; 
        PostURL = PostURL.Replace(" ", "%20");
        Debug.Log(PostURL);
        WWWForm form = new WWWForm();
        form.AddField("Tripdetails", Tripdetails);
        form.AddField("Ordermaster", Ordermaster);
        form.AddField("OrderChild", OrderChild);

        // The headers and body are taken from the same form, so the request keeps the Content-Type
        // that matches the encoded data.
        Dictionary<string, string> headers = form.headers;
        
        byte[] data = form.data;

        WWW www = new WWW(PostURL, data, headers);
        yield return www;

        // As in UploadDriverImage, the outcome is only logged, and complete runs either way.
        if (www.error == null)
        {
            Debug.Log("Saved :" + www.text);

        }
        else
        {
            Debug.Log("Error during save: " + www.error);
        }



        complete(www.text);
    }
    #endregion WebService


    #region Calculations

    /// <summary>
    /// The estimated fare is 3 plus 1.35 per unit of distance, rounded up to a whole number by
    /// RoundPrice. For example, distance 10 gives 3 + 13.5 = 16.5, which is returned as 17.
    /// </summary>
    public static decimal CalculateShipment(string carType, double distance,double discountrate)
    {

         decimal estimatedfare = 0;
        try
        {
            
            // Convert.ToDecimal throws for NaN, infinity or values beyond decimal's range. The
            // empty catch then leaves the fare at 0, so a 0 result can also mean a failed
            // conversion.
            decimal miles = Convert.ToDecimal(distance);
            estimatedfare =3+ miles * 1.35m;
            estimatedfare = RoundPrice(estimatedfare);
        }
        catch (Exception)
        {
        }

        return estimatedfare;
    }
    /// <summary>
    /// Rounds any value with a nonzero fractional part up to the next whole number by splitting its
    /// invariant text on ".". For example, 16.5 gives 17 and 16.00 gives 16. Text with no "." is
    /// returned unchanged.
    /// </summary>
    public static decimal RoundPrice(decimal input)
    {
        decimal retVal = 0;
        try
        {
            // Invariant formatting guarantees "." as the separator, so the split works on devices
            // with comma locales.
            string str = Convert.ToString(input, CultureInfo.InvariantCulture);


            string[] amountarray = str.Split('.');

            if (amountarray.Length > 1)
            {
                // Int16 holds only -32768 to 32767, so a larger whole part throws and the catch
                // returns 0.
                int beforedot = Convert.ToInt16(amountarray[0]);
                // Only whether the fractional digits exceed zero matters here: "50" and "5" both
                // count, while "00" counts as zero.
                decimal afterdot = Convert.ToDecimal(amountarray[1]);
                if (afterdot > 0)
                {
                    beforedot++;
                }

                // The fractional digits are dropped, so 16.00 comes back as 16 with no trailing
                // scale.
                retVal = beforedot;
            }
            else
            {
                // A value whose text has no ".", e.g. 17m, is passed through as is.
                retVal = input;
            }


        }
        catch (Exception ex)
        {
            // Any parse or overflow failure yields 0 rather than an exception reaching the caller.
            retVal = 0;
        }
        return retVal;
    }
    #endregion calculationEnds
}
