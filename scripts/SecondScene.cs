/*
 * Drives a Unity screen where the user picks a vehicle type, sees a fare estimate and submits a
 * trip request. Start hides the buttons and icons and computes an initial fare, then Update fades
 * them in one group at a time by counting frames. Each Select method changes the CarTypeSelected
 * label and recomputes the fare. PostRequest goes through UpdateTrip, which checks the
 * description, builds the request text and starts ServiceHelper.CreateTrip; its callback either
 * opens the photo-upload scene or resets the loader. The estimation field, the loader flags and
 * FirstScene's static trip values are shared across these steps.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

using System.Security.Cryptography;

using System.Net;
using System.Net.Sockets;

using System.Xml.XPath;
using System.Xml.Serialization;

using SimpleJSON;

public class SecondScene : MonoBehaviour {

	public Text txtDescription;
	public Text txtPickUpTime;
	public Text txtEstimateFare;
	public Text msg;
	public Text CarTypeSelected;
	

	/// <summary>
	/// Last fare computed by CalculateFare; it is also sent as the estimate in the CreateTrip
	/// request.
	/// </summary>
	decimal estimation=0;


	/// <summary>
	/// Counts Update calls, stopping at 400, and drives the staggered fade-in; ShowPictureInterval
	/// is the number of frames between icon groups, and FadeSpeed is the alpha added per frame.
	/// </summary>
	int ClockTicks;
	int ShowPictureInterval=7;
	float FadeSpeed=0.05f;
	bool ShowLoading;



	/// <summary>
	/// Start position of PanLoading, captured in Start; both loader panels are moved back here
	/// whenever a request is abandoned.
	/// </summary>
	Vector3 PanLoadingPos;
	
	public GameObject PanLoading;
	public GameObject PanLoadingFast;

	public GameObject ButtonPostRequest;
	public GameObject ButtonRestart;

	public GameObject ButtonPostRequestImage;
	public GameObject ButtonRestartImage;
	public GameObject ButtonPostRequestText;
	public GameObject ButtonRestartText;



	public GameObject btnCar;
	public GameObject btnBicycle;
	public GameObject btnSUV;
	public GameObject btnTowTruck;
	public GameObject btnMovingTruck;
	public GameObject btnPickUpTruck;

	public GameObject btnCarSelected;
	public GameObject btnBicycleSelected;
	public GameObject btnBicycleItem;
	public GameObject btnSUVSelected;
	public GameObject btnTowTruckSelected;
	public GameObject btnMovingTruckSelected;
	public GameObject btnPickUpTruckSelected;
	public GameObject btnMinVanSelected;
	public GameObject btnMinVanShowSelected;

	public GameObject PanDescription;
	public GameObject PanButtons;

	public GameObject btnEditDescription;

	public Image imgLoader;
	public Image imgLoaderBackground;
	
	
	/// <summary>
	/// HideAllLogo also turns off every selection highlight, so the car highlight must be switched
	/// on after it to make Car the visible default.
	/// </summary>
	void Start () {
		imgLoader.enabled=false;
		imgLoaderBackground.enabled=false;

		CalculateFare();
		
		HideAllLogo();
		
		btnCarSelected.SetActive(true);
		
		
		PanLoadingPos=PanLoading.transform.position;

		Debug.Log("ServiceHelper.IsRideShare "+ServiceHelper.IsRideShare);
		// In ride-share mode the description editor and the bicycle option are hidden and the
		// minivan option is shown; CheckDescription also skips the description requirement in this
		// mode.
		if (ServiceHelper.IsRideShare==1) {
	        	btnEditDescription.SetActive(false);
			btnMinVanSelected.SetActive(true);
			btnBicycleItem.SetActive(false);
		}else{
			btnMinVanSelected.SetActive(false);
			btnBicycleItem.SetActive(true);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Returns to whichever scene stored its name under LastScene; methods here store
		// "SecondScene" before leaving so the next scene can come back.
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
			return;
		} 
		
		if (ShowLoading) {
			// While a request is pending, the two loader panels slide right at 70 and 170 units
			// per second.
			PanLoading.transform.Translate( Time.deltaTime * 70,0,0 );
			PanLoadingFast.transform.Translate( Time.deltaTime * 170,0,0 );
		}
		
		// Worked timing: ticks 1–14 show only the post button, bicycle joins at 15–21, car at
		// 22–28, SUV at 29–35, moving truck at 36–42, pickup truck at 43–49, tow truck at 50–56,
		// and from 57 to 400 the restart button fades in too; the schedule depends on frame rate.
		if (ClockTicks<400) {
			ClockTicks++;
			if (ClockTicks<15) {
				FadingIn(ButtonPostRequest);
				FadingInText(ButtonPostRequestText);
				FadingInImage(ButtonPostRequestImage);
			}else{
				
				
				if (ClockTicks<15+ShowPictureInterval*1 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					FadingIn(btnBicycle);
				}else if (ClockTicks<15+ShowPictureInterval*2 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
				}else if (ClockTicks<15+ShowPictureInterval*3 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
					FadingIn(btnSUV);
				}else if (ClockTicks<15+ShowPictureInterval*4 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
					FadingIn(btnSUV);
					FadingIn(btnMovingTruck);
				}else if (ClockTicks<15+ShowPictureInterval*5 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
					FadingIn(btnSUV);
					FadingIn(btnMovingTruck);
					FadingIn(btnPickUpTruck);
				}else if (ClockTicks<15+ShowPictureInterval*6 ) {
					FadingIn(ButtonPostRequest);
					FadingInText(ButtonPostRequestText);
					FadingInImage(ButtonPostRequestImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
					FadingIn(btnSUV);
					FadingIn(btnMovingTruck);
					FadingIn(btnPickUpTruck);
					FadingIn(btnTowTruck);
				}else{
					FadingIn(ButtonPostRequest);
					FadingIn(ButtonRestart);
					
					FadingInText(ButtonPostRequestText);
					FadingInText(ButtonRestartText);
					
					FadingInImage(ButtonPostRequestImage);
					FadingInImage(ButtonRestartImage);
					
					FadingIn(btnBicycle);
					FadingIn(btnCar);
					FadingIn(btnSUV);
					FadingIn(btnMovingTruck);
					FadingIn(btnPickUpTruck);
					FadingIn(btnTowTruck);
				}
			}
		}
	}
	
	
	
	/// <summary>
	/// Turns on the loader before any checks run; CheckDescription and the request callback turn it
	/// back off if the trip is not created.
	/// </summary>
	public void PostRequest () {

		imgLoader.enabled=true;
		imgLoaderBackground.enabled=true;

		ShowLoading=true;
		msg.text=string.Empty;
		
		if (CarTypeSelected.text.Length>0) {
			// UpdateTrip's result is set only inside the CreateTrip callback, so this branch opens
			// the next scene only when that callback has already reported success.
			if(UpdateTrip()){
				PlayerPrefs.SetString("LastScene","SecondScene");
				Application.LoadLevel("User_Upload_PackagePhoto");
			}else{
				
			}
		}else{
			msg.text = "From and To location can not be blant.";
		}
	}

	public void CarTypeChange() {
		CalculateFare();
	}
	
	
	public void Restart () {
		PlayerPrefs.SetString("LastScene","SecondScene");
		Application.LoadLevel("FirstScene");
		
	}
	
	public void Login () {
		PlayerPrefs.SetString("LastScene","SecondScene");
		Application.LoadLevel("Login");
	}
	
	public void OpenDescription () {
	
		PanDescription.SetActive(true);
		PanButtons.SetActive(false);
	}
	
	public void CloseDescription () {
		
		PanDescription.SetActive(false);
		PanButtons.SetActive(true);

		msg.text=string.Empty;
	}
	
	/// <summary>
	/// A description is required unless in ride-share mode; when it is missing, the description
	/// panel opens and the loader state that PostRequest switched on is undone.
	/// </summary>
	bool CheckDescription() {
		bool rt=false;
		
		if (txtDescription.text.Length>0 || ServiceHelper.IsRideShare==1) {
			rt = true;
		}else{
		  	OpenDescription();
		  	msg.text = "Need Description";
			imgLoader.enabled=false;
			imgLoaderBackground.enabled=false;
			
			ShowLoading=false;
			PanLoading.transform.position = PanLoadingPos;
			PanLoadingFast.transform.position = PanLoadingPos;
			
			
			rt = false;
		}
		return rt;
	}
	
	
	/// <summary>
	/// Builds a text such as "(Need suv) for sofa" from the lowercased vehicle label and the
	/// description; the pickup time is appended with no separator. A positive CurrentUserID sends
	/// the request with that user, otherwise it is sent with null user fields.
	/// </summary>
	bool UpdateTrip()
	{
		bool success = false;
		string Message = string.Empty;
	
		
		
		Debug.Log("FirstScene.TripID" + FirstScene.TripID);
		Debug.Log("FirstScene.distance" + FirstScene.distance);
		Debug.Log("FirstScene.StartPoint" + FirstScene.StartPoint);
		
		if (CheckDescription()) {
			try
			{
				// Recomputes the fare so that the estimate sent matches the current vehicle and
				// the current hour.
				CalculateFare(); //To make sure need to calculate
				
				string NeedDescription=string.Empty;
				string NeedCar=CarTypeSelected.text.Trim().ToLower();

				if (ServiceHelper.IsRideShare==1) {
					NeedDescription = "(Need "+NeedCar+") for Ride Share "+ txtDescription.text.Trim();
				}else{
					NeedDescription = "(Need "+NeedCar+") for "+ txtDescription.text.Trim();
				}
				
				if (txtPickUpTime.text.Length>0) {
					NeedDescription =NeedDescription + txtPickUpTime.text;
				}



				if (ServiceHelper.CurrentUserID > 0) {
					StartCoroutine(
					ServiceHelper.CreateTrip(2,FirstScene.TripID, ServiceHelper.CurrentUserID, null,1,
					                         FirstScene.distance,
					                         string.Empty,
					                         string.Empty,
					                         string.Empty,
					                         string.Empty,
					                         NeedDescription,
					                         0,
					                         string.Empty, string.Empty,
					                         FirstScene.StartPoint, FirstScene.EndPoint, DateTime.Now, estimation,NeedCar,
					                         (string  www) => {
						//called when got the www from the call..
						Debug.Log(www);
						
						// The response is expected to be JSON with a numeric "success" field; any
						// value other than 1 counts as failure.
						var N = JSON.Parse(www);
						
						int intSuccess = N["success"].AsInt;
						if ( intSuccess == 1) {
							Message = N["Message"].Value;
							success = true;
							
							// Clears the stored trip id after success; the guest branch below
							// leaves it unchanged.
							FirstScene.TripID = 0;

							PlayerPrefs.SetString("LastScene","SecondScene");
							Application.LoadLevel("User_Upload_PackagePhoto");
						}else{
							imgLoader.enabled=false;
							imgLoaderBackground.enabled=false;
							
							ShowLoading=false;
							PanLoading.transform.position = PanLoadingPos;
							PanLoadingFast.transform.position = PanLoadingPos;
						}
					})
					);
				}else{
					StartCoroutine(
					ServiceHelper.CreateTrip(2,FirstScene.TripID, null, null,null,
					                         FirstScene.distance,
					                         string.Empty,
					                         string.Empty,
					                         string.Empty,
					                         string.Empty,
					                         NeedDescription,
					                         0,
					                         string.Empty, string.Empty,
					                         FirstScene.StartPoint, FirstScene.EndPoint, DateTime.Now, estimation,NeedCar,
					                         (string  www) => {
						
						Debug.Log(www);
						
						var N = JSON.Parse(www);
						
						int intSuccess = N["success"].AsInt;
						if ( intSuccess == 1) {
							Message = N["Message"].Value;
							success = true;
							
							PlayerPrefs.SetString("LastScene","SecondScene");
							Application.LoadLevel("User_Upload_PackagePhoto");
						}else{
							imgLoader.enabled=false;
							imgLoaderBackground.enabled=false;
							
							ShowLoading=false;
							PanLoading.transform.position = PanLoadingPos;
							PanLoadingFast.transform.position = PanLoadingPos;
						}
					})
					);
				}
			}
			catch(Exception ex)
			{
				Debug.Log("ERROR ::::: "+ex.ToString());
				

				imgLoader.enabled=false;
				imgLoaderBackground.enabled=false;
				
				ShowLoading=false;
				PanLoading.transform.position = PanLoadingPos;
				PanLoadingFast.transform.position = PanLoadingPos;
			}
		}
		return success;
	}
	
	
	/// <summary>
	/// Each Select method clears all highlights, shows one, and writes the label that CalculateFare
	/// and UpdateTrip lowercase and match on.
	/// </summary>
	public void SelectBicycle () {
		HideAllSelected();
		btnBicycleSelected.SetActive(true);
		CarTypeSelected.text="Bicycle";
		CalculateFare();

	}

	public void SelectMinVan () {
		HideAllSelected();
		btnMinVanShowSelected.SetActive(true);
		CarTypeSelected.text="MiniVan";
		CalculateFare();

	}
	
	public void SelectCar () {
		HideAllSelected();
		btnCarSelected.SetActive(true);
		CarTypeSelected.text="Car";
		CalculateFare();
	}
	
	public void SelectSUV () {
		HideAllSelected();
		btnSUVSelected.SetActive(true);
		CarTypeSelected.text="SUV";
		CalculateFare();
	}
	
	public void SelectMovingTruck () {
		HideAllSelected();
		btnMovingTruckSelected.SetActive(true);
		CarTypeSelected.text="Moving Truck";
		CalculateFare();
	}
	
	public void SelectPickUpTruck () {
		HideAllSelected();
		btnPickUpTruckSelected.SetActive(true);
		CarTypeSelected.text="Pick up truck";
		CalculateFare();
	}
	
	public void SelectTowTruck () {
		HideAllSelected();
		btnTowTruckSelected.SetActive(true);
		CarTypeSelected.text="Tow truck";
		CalculateFare();
	}
	
	
	/// <summary>
	/// Worked example: distance 300 becomes 80 + 300/50 = 86; SUV gives 103.2; ×0.65 gives 67.08;
	/// +3 gives 70.08; a discountrate of 0.1 gives 63.072; at 22:00 it triples to 189.216, shown as
	/// "$ 189".
	/// </summary>
	decimal CalculateFare () {
		try
		{
			decimal fare=0;
			decimal Platform=3;
			string Car = CarTypeSelected.text.ToLower();
			fare = Convert.ToDecimal(FirstScene.distance);
			int intFare = 0;
			
			
			
			// Distances up to 80 are used unchanged, so a 50-unit car trip gives 50 × 0.65 + 3 =
			// 35.5, which Convert.ToInt32 rounds to even, 36.
			if (fare>80 && fare<600)
			{
				fare = 80 + fare / 50;
			}
			else if (fare>599)
			{
				fare = 80 + fare / 10;
			}
			
			switch(Car){
			// Bicycle ignores distance, so its estimate is 1 × 0.65 + 3 = 3.65, shown as "$ 4".
			case "bicycle":
				estimation=1;
				break;
			case "car":
				estimation=fare*1;
				break;
			case "suv":
				estimation=fare*1.2m;
				break;
			case "minivan":
				estimation=fare*1.3m;
				break;
			case "pick up truck":
				estimation=fare*1.8m;
				break;
			case "moving truck":
				estimation=fare*2.5m;
				break;
			case "tow truck":
				estimation=fare*3;
				break;
			default:
				estimation=fare*1;
				break;
			}
			
			// The landfill surcharge of 30 is added before the 0.65 multiplier, so it adds 19.5 to
			// the result.
			if (ServiceHelper.IsLandFill==1) {
				estimation=estimation + 30;
			}
			
			estimation = estimation *  0.65m;
			estimation = estimation +  Platform;
			
			
			// discountrate is a fraction removed from the total, applied before the night
			// multiplier.
			if(FirstScene.discountrate!=0)
			{
				estimation= estimation -(estimation * System.Convert.ToDecimal(FirstScene.discountrate));
			}
			
			// Local hours 21 through 7 triple the fare.
			if (System.DateTime.Now.Hour>20 || System.DateTime.Now.Hour<8) {
				estimation=estimation * 3;
			}
			
			
			
			intFare = System.Convert.ToInt32(estimation);
			txtEstimateFare.text = "$ "+System.Convert.ToString (intFare);
		}
		catch (Exception)
		{
		}
		return estimation;
	}
	
	/// <summary>
	/// Stops adding alpha once it reaches 0.5, so these images end about half transparent, unlike
	/// those faded with FadingIn.
	/// </summary>
	void FadingInImage(GameObject Logo)
	{
		Color currentColor = Logo.GetComponent<Image>().color;
		if (currentColor.a < 0.5f)
		{
			currentColor.a = currentColor.a + FadeSpeed;
			Logo.GetComponent<Image>().color = currentColor;
		}
	}
	
	/// <summary>
	/// Has no cap, so the text alpha keeps growing for as long as Update calls this.
	/// </summary>
	void FadingInText(GameObject Logo)
	{
		Color currentColor = Logo.GetComponent<Text>().color;
		currentColor.a = currentColor.a + FadeSpeed;
		Logo.GetComponent<Text>().color = currentColor;
	}
	
	
	/// <summary>
	/// Sets alpha to zero on every faded element so that Update's fade-in starts from invisible;
	/// the selection highlights are deactivated rather than faded.
	/// </summary>
	void HideAllLogo()
	{
		HideLogo(ButtonPostRequest);
		HideLogo(ButtonRestart);
		
		HideLogo(ButtonPostRequestImage);
		HideLogo(ButtonRestartImage);
		
		
		HideLogo(btnCar);
		HideLogo(btnBicycle);
		HideLogo(btnSUV);
		HideLogo(btnTowTruck);
		HideLogo(btnMovingTruck);
		HideLogo(btnPickUpTruck);
		
		HideAllSelected();
		
		
		HideText(ButtonPostRequestText);
		HideText(ButtonRestartText);
	}
	
	
	void HideAllSelected() 
	{
		btnCarSelected.SetActive(false);
		btnBicycleSelected.SetActive(false);
		btnSUVSelected.SetActive(false);
		btnTowTruckSelected.SetActive(false);
		btnMovingTruckSelected.SetActive(false);
		btnPickUpTruckSelected.SetActive(false);
		btnMinVanShowSelected.SetActive(false);
	}
	
	/// <summary>
	/// The object must carry an Image component; HideText likewise needs a Text component.
	/// </summary>
	void HideLogo(GameObject Logo)
	{
		Color currentColor = Logo.GetComponent<Image>().color;
		currentColor.a = 0f;
		Logo.GetComponent<Image>().color = currentColor;
	}
	
	void HideText(GameObject Logo)
	{
		Color currentColor = Logo.GetComponent<Text>().color;
		currentColor.a = 0f;
		Logo.GetComponent<Text>().color = currentColor;
	}
	
	/// <summary>
	/// Adds FadeSpeed every call with no cap, so with 0.05 per frame an icon is fully opaque after
	/// 20 frames.
	/// </summary>
	void FadingIn(GameObject Logo)
	{
		Color currentColor = Logo.GetComponent<Image>().color;
		currentColor.a = currentColor.a + FadeSpeed;
		Logo.GetComponent<Image>().color = currentColor;
	}
	
}
