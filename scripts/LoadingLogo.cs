/*
 * Runs a splash scene driven by a frame counter: Start makes every logo image and the OnDemandText
 * text transparent and starts the location service, then each Update advances ClockTicks and fades
 * in a growing set of pictures. At tick 50 it also asks the trip-count service and writes progress
 * into DatabaseStatus, and from tick 300 it loads FirstScene after recording Intro as LastScene.
 * While location runs, a repeating call stores the device position in PlayerPrefs as
 * CurrentLocationLat and CurrentLocationLon for other scenes.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System.Globalization;

public class LoadingLogo : MonoBehaviour {
	
	public GameObject	LogoV;
	public GameObject	LogoA;
	public GameObject	LogoE;
	public GameObject	LogoS;
	public GameObject	LogoT;
	public GameObject	LogoO;
	public GameObject   OnDemandText;
	public GameObject	Car;
	public GameObject	PickUp;
	public GameObject	MiniVan;
	public GameObject	MovingTrunk;
	public GameObject	DatabaseStatus;

	/// <summary>
	/// Frames each picture stage lasts; stage n ends at tick 50 + 25 * n.
	/// </summary>
	private int	ShowPictureInterval = 25;
	/// <summary>
	/// Counts Update calls, so the timeline runs in frames and its length in seconds depends on
	/// frame rate.
	/// </summary>
	private int ClockTicks =0;
	/// <summary>
	/// Alpha added per frame by the fade helpers; starting from 0, an element reaches full alpha
	/// after 100 frames of fading.
	/// </summary>
	private float FadeSpeed =0.01f;
	
	private bool gpsInit = false;
	private LocationInfo currentGPSPosition;

	void Start () {
		HideAllLogo ();
		StartGPS ();
		ClockTicks = 0;
	}


	/// <summary>
	/// Example: Car first fades on tick 50 and reaches alpha 1 around tick 150; ticks 175 to 299
	/// only keep fading everything in, and every frame from tick 300 up to 1199 requests the
	/// FirstScene load.
	/// </summary>
	void Update () {
		ClockTicks++;
		// Escape leaves the splash at once for the scene name stored under LastScene.
		if (Input.GetKey(KeyCode.Escape)) 
		{
			Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
			return;
		}

		// The trip-count request fires once, on the frame the counter equals 50, the same frame
		// the second stage begins.
		if(ClockTicks == 50)
		{
			ConnectToDB ();
		}


		if(ClockTicks < 50)
		{
			FadingIn(LogoV);
		}
		else if(ClockTicks < 50+ShowPictureInterval*1)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
		}
		else if(ClockTicks < 50+ShowPictureInterval*2)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
			FadingIn(PickUp);
		}
		else if(ClockTicks < 50+ShowPictureInterval*3)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
			FadingIn(PickUp);
			FadingIn(MiniVan);
		}
		else if(ClockTicks < 50+ShowPictureInterval*4)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
			FadingIn(PickUp);
			FadingIn(MiniVan);
			FadingIn(MovingTrunk);
		}
		else if(ClockTicks < 50+ShowPictureInterval*5)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
			FadingIn(PickUp);
			FadingIn(MiniVan);
			FadingIn(MovingTrunk);
			FadingInText(OnDemandText);
		}
		else if(ClockTicks < 50+ShowPictureInterval*10)
		{
			FadingIn(LogoV);
			FadingIn(LogoA);
			FadingIn(LogoE);
			FadingIn(LogoS);
			FadingIn(LogoT);
			FadingIn(LogoO);
			FadingIn(Car);
			FadingIn(PickUp);
			FadingIn(MiniVan);
			FadingIn(MovingTrunk);
			FadingInText(OnDemandText);
		}
		else if(ClockTicks < 1200)
		{
			//call next level
			PlayerPrefs.SetString("LastScene","Intro");
			Application.LoadLevel("FirstScene");
		}
	}

	/// <summary>
	/// Starts location updates with a desired accuracy of 0.5 meters, then checks the status up to
	/// 1000 times while it reports Initializing. Unless it reports Failed, RetrieveGPSData is
	/// scheduled at once and every 3 seconds after. When the user has location disabled, fixed
	/// fallback coordinates are written to the same PlayerPrefs keys instead.
	/// </summary>
	void StartGPS()
	{
		Input.location.Start(0.5f);
		int maxWait = 1000;
		if (Input.location.isEnabledByUser)
		{
			while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) 
			{

				maxWait--;

			}


			if (Input.location.status == LocationServiceStatus.Failed)
			{
			} 
			else 
			{

				gpsInit = true;
				{
					InvokeRepeating("RetrieveGPSData",0,3.0f);
				}

			}
		}
		else 
		{
			PlayerPrefs.SetString("CurrentLocationLat", "51.0486");
			PlayerPrefs.SetString("CurrentLocationLon", "-114.0708");
		}
	}

	/// <summary>
	/// Shows connection progress in DatabaseStatus and requests the trip status count; the callback
	/// shows the Count field only when success is 1, otherwise the text stays at Connection Open.
	/// Both catches show the exception message plus up to two inner-exception messages; the outer
	/// one also rethrows.
	/// </summary>
	void ConnectToDB ()
	{
		try
		{
			int StatusCount = 0;
			try
			{
				DatabaseStatus.GetComponent<Text>().text = "Establishing Connection"; 
				StartCoroutine(ServiceHelper.GetTripStatusCount((
				www =>
				{
					DatabaseStatus.GetComponent<Text>().text = "Connection Open"; 
					Debug.Log(www);
					var obj = JSON.Parse(www);
					int success = obj["success"].AsInt;
					if(success == 1)
					{


					StatusCount = obj["Count"].AsInt;
					DatabaseStatus.GetComponent<Text>().text = StatusCount.ToString() + " record found"; 
					}
				}))
				);
			}
			catch (System.Exception ex)
			{
				string message = ex.Message;
				if (ex.InnerException != null)
				{
					message += ex.InnerException.Message;
					if (ex.InnerException.InnerException != null)
						message += ex.InnerException.InnerException.Message;
				}
				DatabaseStatus.GetComponent<Text>().text = message;
			}

		}
		catch (System.Exception ex)
		{
			string message = ex.Message;
			if (ex.InnerException != null)
			{
				message += ex.InnerException.Message;
				if (ex.InnerException.InnerException != null)
					message += ex.InnerException.InnerException.Message;
			}
			DatabaseStatus.GetComponent<Text>().text = message;

			throw;
		}
	}

    /// <summary>
    /// Saves the last known position to PlayerPrefs as text so other scenes can read it; while the
    /// service is still initializing there is no fix yet, and the stored position stays.
    /// </summary>
    void RetrieveGPSData()
    {
        try
        {
            if (Input.location.status != LocationServiceStatus.Running) return;
            currentGPSPosition = Input.location.lastData;





            // Invariant culture keeps a period as decimal separator whatever the device locale,
            // matching the fallback strings written in StartGPS.
            PlayerPrefs.SetString("CurrentLocationLat", currentGPSPosition.latitude.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.SetString("CurrentLocationLon", currentGPSPosition.longitude.ToString(CultureInfo.InvariantCulture));
        }
        catch (System.Exception)
        {
        }
    }
	

	/// <summary>
	/// Each call raises the Image alpha by FadeSpeed, so the fade's pace follows the Update
	/// timeline; FadingInText does the same for a Text component.
	/// </summary>
	void FadingIn(GameObject Logo)
	{
		Color tempColor = Logo.GetComponent<Image>().color;
		tempColor.a = tempColor.a+FadeSpeed;
		Logo.GetComponent<Image>().color = tempColor;
	}

	void FadingInText(GameObject Logo)
	{
		Color tempColor = Logo.GetComponent<Text>().color;
		tempColor.a = tempColor.a+FadeSpeed;
		Logo.GetComponent<Text>().color = tempColor;
	}

	/// <summary>
	/// Sets alpha to 0 on every picture and the text so they all start invisible before the fades
	/// begin.
	/// </summary>
	void HideAllLogo()
	{
		HideLogo (LogoV);
		HideLogo (LogoA);
		HideLogo (LogoE);
		HideLogo (LogoS);
		HideLogo (LogoT);
		HideLogo (LogoO);
		HideLogo (Car);
		HideLogo (MiniVan);
		HideLogo (PickUp);
		HideLogo (MovingTrunk);
		HideText (OnDemandText);
	}

	void HideLogo(GameObject Logo)
	{
		Color tempColor = Logo.GetComponent<Image>().color;
		tempColor.a = 0;
		Logo.GetComponent<Image>().color = tempColor;
	}

	void HideText(GameObject Logo)
	{
		Color tempColor = Logo.GetComponent<Text>().color;
		tempColor.a = 0;
		Logo.GetComponent<Text>().color = tempColor;
	}
}
