/*
 * Shows the details of one trip and lets the user pay, rate, call or text the driver. Start copies
 * the trip and user IDs from the selection scene and calls LoadData. LoadData asks the service for
 * the trip, fills the labels, sets the rating buttons and then starts the map and driver photo
 * downloads. Those downloads read the fields the callback filled in. Fare feeds Pay, DriverPhone
 * feeds the call and text actions, and the static like value is shared between LoadData, LikeTrip
 * and DisLikeTrip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Net;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SimpleJSON;

public class User_ViewTripDetails : MonoBehaviour {

	public Text loader;
	public Text txtStart;
	public Text txtEnd;
	public Text txtDescription;
	public Text txtValue;
	public Text txtEstimatedFare;
	public Text txtStatus;
	public Text txtDriver;
	public Text txtbtnRoadMap;
	public Text txtbtnSatelite;
	public Button btnPay;
	public Button btnRateDriver;
	public Image ImgMap;
	public Button btnRoadMap;
	public Button btnSatelite;
	public Image imgDriver;
	public Text txtUserName;
	public Text txtDurationToDestination;
	public Image imgRate;
	/// <summary>
	/// Starts at 17. ZoonIn raises it with no upper limit here, ZoonOut wraps it back to 13 once it
	/// reaches 0, and Refresh restores 17.
	/// </summary>
	int zoom=17;


	//for RateDriver
	public Sprite Sprite1;
	public Sprite Sprite2;
	public Sprite Sprite3;
	public Sprite Sprite4;
	public Sprite Sprite5;
	public Sprite dlBlank;
	public Sprite dlresult;
	public Sprite lkblank;
	public Sprite lkresult;
	public Button btnLike;
	public Button btnDisLike;
	/// <summary>
	/// 0 means not rated, 5 a like and 1 a dislike. It is first read from DriverRate and then
	/// changed by LikeTrip and DisLikeTrip. Because it is static, it outlives this scene instance.
	/// </summary>
	private static int like;
	/// <summary>
	/// Raw EstimatedFare text, passed unchanged as the payment amount. It stays empty until the
	/// first trip response arrives.
	/// </summary>
	private string Fare="";
	
	public enum MapType{roadmap,satellite}
	string lat=string.Empty;
	string lng=string.Empty;
	public static long TripID;
	public static long DriverID;
	private string DriverPhone=string.Empty;
	public GameObject PanLoading;
	public Image imgLoader;
	/// <summary>
	/// Counts frames for the loading panel in Update.
	/// </summary>
	int ClockTicks=0;
	static string ProfileImageName=string.Empty;
	string destinations=string.Empty;
	
	// Use this for initialization
	void Start () {
		imgLoader.enabled=false;

		TripID=User_Trip_selectCancel.TripId;
		UserID=User_Trip_selectCancel.UserId;
		txtUserName.text=ServiceHelper.CurrentUserName;
		loader.enabled=true;
		LoadData();

	}
	/// <summary>
	/// 1 selects the road map; any other value selects the satellite map in Map.
	/// </summary>
	int IsRoadMap=1;
	// Update is called once per frame
	void Update () {
		// Escape goes back to whatever scene name was last stored under LastScene.
		if(Input.GetKey(KeyCode.Escape)){
			Application.LoadLevel (PlayerPrefs.GetString ("LastScene"));
			return;
		}
		// The loading panel stays up for the first 200 frames and is hidden after that, about 3.3
		// seconds at 60 fps. It does not depend on when the trip data actually arrives.
		if (ClockTicks < 200) {
			ClockTicks += 1;
			PanLoading.SetActive(true);
		}else{
			PanLoading.SetActive(false);
		}
	}

	void LoadData(){
		// The callback runs whenever the service answers. If the text does not parse as JSON, no
		// field or label is updated.
		StartCoroutine (ServiceHelper.GetTripViewDetails (TripID, (string www) => {
			Debug.Log (www);
			var tripDetails = JSON.Parse(www);
			
			if (tripDetails != null) {
				string CurrentLocation=tripDetails ["CurrentLocation"].Value;
				int TripStatusID=tripDetails ["TripStatusID"].AsInt;

				txtStart.text = tripDetails ["StartPoint"].Value;
				txtEnd.text = tripDetails ["EndPoint"].Value;
				destinations=tripDetails ["EndPoint"].Value;
				txtDescription.text = tripDetails ["GoodDescription"].Value;
				txtValue.text = tripDetails ["GoodValue"].Value;
				txtEstimatedFare.text = tripDetails ["EstimatedFare"].Value;
				Fare=tripDetails ["EstimatedFare"].Value;
				txtStatus.text = tripDetails ["Status"].Value;
				txtDriver.text = tripDetails ["DriverFirstName"].Value+" "+tripDetails ["DriverLastName"].Value;
				//txtDurationToDestination
				string Durationdes= tripDetails ["DurationToDestination"].Value.ToUpper();
				// With no duration from the server, a value is computed instead. Status 4 to 6
				// takes the travel time from the current location to the start point, 7 to 9 to
				// the end point, and any other status uses the fixed text "20 Mins".
				if (Durationdes.Length < 1) {
					
					if (TripStatusID == 4 || TripStatusID == 5 || TripStatusID == 6) {
						Durationdes = GoogleMapHelper.GetDuration (CurrentLocation, tripDetails ["StartPoint"].Value).ToUpper ();
					}else if (TripStatusID == 7 || TripStatusID == 8 || TripStatusID == 9) {
						Durationdes = GoogleMapHelper.GetDuration (CurrentLocation, tripDetails ["EndPoint"].Value).ToUpper ();
					} else {
						Durationdes = "20 Mins";
					}
				}

				txtDurationToDestination.text = Durationdes;
				// Read as an int and widened into the long field, so any ID beyond int range is
				// not kept.
				DriverID=tripDetails["DriverID"].AsInt;
				DriverPhone=tripDetails["DriverPhone"].Value;

				int Paid=tripDetails ["Paid"].AsInt;
				int Rated=tripDetails ["Rated"].AsInt;
				lat=tripDetails ["Lat"].Value;
				lng=tripDetails ["Lng"].Value;

				//for RateDriver
				int driverRateByUser = tripDetails ["DriverRate"].AsInt;
				UserIDofDriver = tripDetails ["UserIDofDriver"].AsInt;
				ProfileImageName=tripDetails["ProfileImageName"].Value;
				like = driverRateByUser;
				Debug.Log("like : "+like);
				// Value 0 leaves both buttons blank and 5 marks like. The last test holds for
				// every int, so any other stored rating shows the dislike mark.
				if(like==0)
				{
					btnLike.image.sprite = lkblank;
					btnDisLike.image.sprite = dlBlank;
				}else if(like == 5){
					btnLike.image.sprite = lkresult;
					btnDisLike.image.sprite = dlBlank;
				}else if(like >= 1 || like < 5){
					btnLike.image.sprite = lkblank;
					btnDisLike.image.sprite = dlresult;
				}
				Debug.Log("TripStatusID : "+TripStatusID);
				// Status 8 and above shows the like and dislike buttons. The separate rate button
				// is hidden in both branches.
				if (TripStatusID >=8) {
					btnRateDriver.gameObject.SetActive(false);
					btnLike.gameObject.SetActive(true);
					btnDisLike.gameObject.SetActive(true);
				}else{
					btnRateDriver.gameObject.SetActive(false);
					btnLike.gameObject.SetActive(false);
					btnDisLike.gameObject.SetActive(false);
				}
				// Started only after lat, lng, DriverID and ProfileImageName are set, because Map
				// and RealLoadImage build their URLs from them.
				StartCoroutine(Map());
				StartCoroutine(RealLoadImage());
			}
		}));
		// Runs right after the request starts, before the callback, so the rate button is hidden
		// while the data loads.
		btnRateDriver.gameObject.SetActive (false);
		
		return;
		
	}

	public void Back(){
		PlayerPrefs.SetString ("LastScene", "User_ViewTripDetails");
		Application.LoadLevel ("User_MyTrip");
	}
	
	/// <summary>
	/// Fetches the business account and builds the payment link by appending query pairs to
	/// ServiceHelper.paypalurl. It then opens the link outside the app. Nothing happens unless
	/// success is 1. The amount is the Fare from the last load.
	/// </summary>
	public void Pay(){
		StartCoroutine (ServiceHelper.GetBusinessAccount(( string www) =>{
			Debug.Log (www);
			var resp1 = JSON.Parse(www);
			int success = resp1["success"].AsInt;
			if (success == 1) {
				string BusinessAccount=resp1["BusinessAccount"].Value;
				string item_name="Delivery Charge Trip ID "+TripID;
				string currency_code="CAD";
				string paypalurl=ServiceHelper.paypalurl;
				paypalurl=paypalurl+"&business="+BusinessAccount;
				paypalurl=paypalurl+"&item_name="+item_name;
				paypalurl=paypalurl+"&amount="+Fare;
				paypalurl=paypalurl+"&currency_code="+currency_code;
				// The return address carries TripID as the tripId query value.
				paypalurl=paypalurl+"&return="+ServiceHelper.SiteUrl+"/paypal/ipn?tripId="+TripID;
				paypalurl=paypalurl+"&cancel_return="+ServiceHelper.SiteUrl+"/paypal/cancel";
				paypalurl=paypalurl+"&notify_url="+ServiceHelper.SiteUrl+"/paypal/notify";

				Debug.Log(paypalurl);
				Application.OpenURL(paypalurl);

			}

		}));
	}
	
	public void RateDriver(){
		PlayerPrefs.SetString ("LastScene", "User_ViewTripDetails");
		Application.LoadLevel ("RateDriver");
	}

	public void ZoonIn(){
		zoom=zoom+1;
		StartCoroutine(Map());
	}

	public void ZoonOut(){
		zoom=zoom-1;
		// Example: zoom 1 drops to 0 and becomes 13, so the smallest zoom ever requested is 1.
		if(zoom<=0){
			zoom=13;
		}
		StartCoroutine(Map());
	}

	/// <summary>
	/// Reloading restarts the map and photo downloads through LoadData's callback.
	/// </summary>
	public void Refresh(){
		zoom=17;
		LoadData();
		
		
	}
	
	public void RoadMap(){
		IsRoadMap=1;
		txtbtnRoadMap.fontStyle=FontStyle.Bold;
		txtbtnSatelite.fontStyle=FontStyle.Normal;
		StartCoroutine(Map());
		
	}
	
	public void Satelite(){
		IsRoadMap=0;
		txtbtnSatelite.fontStyle=FontStyle.Bold;
		txtbtnRoadMap.fontStyle=FontStyle.Normal;
		StartCoroutine(Map());
		
	}
	Sprite mapSprite;
	/// <summary>
	/// Requests a 638x395 static map at the current zoom and map type, with one red marker labelled
	/// D at lat,lng. If the request fails, the previous map stays on screen.
	/// </summary>
	IEnumerator Map(){
		string maptype=(IsRoadMap==1)?MapType.roadmap.ToString():MapType.satellite.ToString();
		string url=GoogleMapHelper.MapsUrl+"staticmap?zoom="+zoom+"&size=638x395&maptype="+maptype+"&markers=color:red|label:D|"+lat+","+lng+"&sensor=false";
		Debug.Log(url);
		var req = new HTTP.Request ("GET", url,true);
		req.Send ();
		while(!req.isDone){
			yield return null;
		}
		if( req.exception == null ){
			// LoadImage resizes the texture to the decoded image, so 638x395 is only the starting
			// size.
			var tex = new Texture2D(638,395);
			Debug.Log(req.response.Bytes.Length);
			tex.LoadImage(req.response.Bytes);
			Debug.Log(tex.width);
			// The map made before is released before it is replaced.
			if (mapSprite != null) {
				Destroy(mapSprite.texture);
				Destroy(mapSprite);
			}
			// The sprite is kept in mapSprite so the next call can destroy it and its texture.
			ImgMap.sprite = mapSprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 100.0f);
		}
	}

	/// <summary>
	/// Downloads the photo stored under the driver's ID. On failure it only logs the message, and
	/// the loader stays visible.
	/// </summary>
	IEnumerator LoadDriverPhoto(){
		string url=ServiceHelper.SiteUrl+"/Images/Drivers/"+DriverID+".jpg";
		Debug.Log(url);
		var req = new HTTP.Request ("GET", url,true);
		req.Send ();
		while(!req.isDone){
			yield return null;
		}
		if( req.exception == null ){
			var tex = new Texture2D(638,395);
			Debug.Log(req.response.Bytes.Length);
			tex.LoadImage(req.response.Bytes);
			Debug.Log(tex.width);
			imgDriver.sprite = Sprite.Create(tex, new Rect(0,0,tex.width,tex.height), new Vector2(0.5f, 0.5f), 100.0f);
			loader.enabled=false;
		}else{
			Debug.Log(req.exception.Message);
		}
	}

	/// <summary>
	/// First tries the photo named by DriverID, then the profile image named by ProfileImageName.
	/// The loader is hidden in every outcome. These sprites pivot at their bottom-left corner.
	/// </summary>
	IEnumerator RealLoadImage(){
		string url=ServiceHelper.SiteUrl+"/Images/Drivers/"+DriverID+".jpg";
		Debug.Log(url);
		WWW imageURLWWW = new WWW(url);
		yield return imageURLWWW;
		Debug.Log(imageURLWWW.error);
		if(imageURLWWW.error==null){
		  Sprite iSprite=Sprite.Create(imageURLWWW.texture, new Rect(0, 0, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
		  imgDriver.GetComponent<Image>().sprite=iSprite;
		  loader.enabled=false;
		}else{
			url=ServiceHelper.SiteUrl+"/Content/Assets/ProfileImages/"+ProfileImageName;
			Debug.Log(url);
			imageURLWWW = new WWW(url);
			yield return imageURLWWW;
			if(imageURLWWW.error==null){
				Sprite iSprite=Sprite.Create(imageURLWWW.texture, new Rect(0, 0, imageURLWWW.texture.width, imageURLWWW.texture.height), Vector2.zero);
				imgDriver.GetComponent<Image>().sprite=iSprite;
				loader.enabled=false;
			}else{
				loader.enabled=false;
			}
		}
		yield return null;
	}
	
	public void CallDriver(){
		// Skips an empty number and the literal text "null".
		if(DriverPhone.Length>0 && DriverPhone!="null"){
			Application.OpenURL("tel:"+DriverPhone);
		}
	}
	
	
	public void TextDriver(){
		if(DriverPhone.Length>0 && DriverPhone!="null"){
			Application.OpenURL("sms:"+DriverPhone);
		}
	}


	//for RateDriver
	
	static long UserIDofDriver;
	public static long UserID;
	
	/// <summary>
	/// From no rating or a dislike, it switches to a like and updates both sprites. It then sends
	/// the rating 5 to the service.
	/// </summary>
	public void LikeTrip()
	{
		imgLoader.enabled = true;
		Debug.Log("LikeDisLikeTrip");
		Debug.Log("like:"+like);
		if(like==0)
		{
			like=5;
			btnLike.image.sprite = lkresult;
			btnDisLike.image.sprite = dlBlank;
			
		}else if(like==1)
		{
			like=5;
			btnLike.image.sprite = lkresult;
			btnDisLike.image.sprite = dlBlank;
		}
		// A rating already at 5 is sent again. A stored rating other than 0, 1 or 5 sends nothing
		// and leaves the loader shown. The loader is hidden only when the reply parses.
		if(like==5)//like
		{
			StartCoroutine(ServiceHelper.GetRateDriverByUser(TripID,UserID,DriverID, like,string.Empty ,(string www) =>
			                                                 {
				Debug.Log(www);
				var resp1 = JSON.Parse(www);
				
				if(resp1!=null){
					
					imgLoader.enabled = false;
				}
			}));
		}
	}
	/// <summary>
	/// Mirrors LikeTrip: from no rating or a like it switches to 1. Only a value of 1 is sent to
	/// the service.
	/// </summary>
	public void DisLikeTrip()
	{
		imgLoader.enabled = true;
		Debug.Log("LikeDisLikeTrip");
		Debug.Log("like:"+like);
		if(like==0)
		{
			like=1;
			btnLike.image.sprite = lkblank;
			btnDisLike.image.sprite =dlresult;
			
		}else if(like==5)
		{
			like=1;
			btnLike.image.sprite = lkblank;
			btnDisLike.image.sprite = dlresult;
		}
		if(like==1)//disLike
		{
		StartCoroutine(ServiceHelper.GetRateDriverByUser(TripID,UserID,DriverID, like,string.Empty ,(string www) =>
		{
				
				Debug.Log(www);
				var resp1 = JSON.Parse(www);
				
				if(resp1!=null){
						
						imgLoader.enabled = false;
				}
		}));
		}
	}



}
