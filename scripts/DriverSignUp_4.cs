/*
 * Finishes driver sign-up: the user types a location, picks a status and submits everything the
 * earlier pages stored. Typing fetches location suggestions, shown on five fixed buttons; clicking
 * one copies it into the field and hides them all. Submitting converts the step-3 strings to
 * numbers and dates and sends the driver request. On success, the new driver ID and location go
 * into statics before the trip list loads.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System.Collections.Generic;


public class DriverSignUp_4 : MonoBehaviour {

	public InputField txtLocation;
	public Dropdown DriverStatus;
	public Text msg;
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
	public static long UserID;
	public static long DrverID;
	public static string DriverCurrentLocation;

	// Use this for initialization
	void Start () {
		UserID = DriverSignUp_3.UserID;
		ClearAllAutoCompleteText();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnLocationChange()
	{
		string strLocation = txtLocation.text;
		// PlayerPrefs.GetString returns an empty string for a missing key, so the lookup then gets
		// empty coordinates.
		string lat = PlayerPrefs.GetString ("CurrentLocationLat");
		string lon = PlayerPrefs.GetString ("CurrentLocationLon");
		// The lookup is a plain call that returns its list before this method goes on; the old
		// suggestions are cleared only after it returns.
		List<string> resLocations = GoogleMapHelper.GetLocation(strLocation,lat,lon);
		ClearAllAutoCompleteText();
		// Each button shows the result at its index. With 3 results, buttons 1 to 3 show and 4 and
		// 5 stay hidden; results past the fifth are dropped.
		if (resLocations.Count > 0) {
			btnAuFr1Text.text = resLocations[0];
			btnAuFr1.gameObject.SetActive(true);
		}
		if (resLocations.Count > 1) {
			btnAuFr2Text.text = resLocations[1];
			btnAuFr2.gameObject.SetActive(true);
		}
		if (resLocations.Count > 2) {
			btnAuFr3Text.text = resLocations[2];
			btnAuFr3.gameObject.SetActive(true);
		}
		if (resLocations.Count > 3) {
			btnAuFr4Text.text = resLocations[3];
			btnAuFr4.gameObject.SetActive(true);
		}
		if (resLocations.Count > 4) {
			btnAuFr5Text.text = resLocations[4];
			btnAuFr5.gameObject.SetActive(true);
		}
	}


	public void CreateDriver()
	{
		msg.text = string.Empty;
		try
		{
			// All conversions run before StartCoroutine, so an unparsable value throws here and no
			// request is sent. DriverStatus.value is the dropdown's selected index.
			StartCoroutine(ServiceHelper.GetInsertUpdateDriver(1, 0, UserID, DriverStatus.value,
				System.Convert.ToInt32(DriverSignUp_3.CreditLimit), System.Convert.ToDateTime(DriverSignUp_3.DateOfBirth),
				DriverSignUp_3.CreditCardNumber, System.Convert.ToDateTime(DriverSignUp_3.CreditCardExpireDate),
				System.Convert.ToInt32(DriverSignUp_3.CreditCardSecurityCode), DriverSignUp_3.DriverLicense, false,
				txtLocation.text, System.DateTime.Now, string.Empty, string.Empty, string.Empty, (string www) =>
				{
					Debug.Log(www);
					JSONNode N = JSON.Parse(www);
					if (N != null)
					{
						if (N["success"].AsInt == 1)
						{
							// The ID is read as an int and widened into the long field.
							DrverID = N["ID"].AsInt;
							DriverCurrentLocation = txtLocation.text;
							Application.LoadLevel("DriverViewTripList");
						}
						else
						{
							msg.text = "Driver creation failed.";
						}
					}
				}));
		}
		catch (System.FormatException)
		{
			// A step-3 value (a date, the limit or the security code) that does not parse.
			msg.text = "Driver creation failed.";
		}
	}

	/// <summary>
	/// Hides every suggestion button and blanks its label, so a stale suggestion cannot be clicked.
	/// </summary>
	private void ClearAllAutoCompleteText()
	{
		btnAuFr1.gameObject.SetActive(false);
		btnAuFr1Text.text = string.Empty;
		btnAuFr2.gameObject.SetActive(false);
		btnAuFr2Text.text = string.Empty;
		btnAuFr3.gameObject.SetActive(false);
		btnAuFr3Text.text = string.Empty;
		btnAuFr4.gameObject.SetActive(false);
		btnAuFr4Text.text = string.Empty;
		btnAuFr5.gameObject.SetActive(false);
		btnAuFr5Text.text = string.Empty;
	}
	/// <summary>
	/// Each click handler copies its button's label into the location field and then hides all the
	/// suggestions.
	/// </summary>
	public void ClickFr1()
	{
		txtLocation.text = btnAuFr1Text.text;
		ClearAllAutoCompleteText ();
	}
	public void ClickFr2()
	{
		txtLocation.text = btnAuFr2Text.text;
		ClearAllAutoCompleteText ();
	}
	public void ClickFr3()
	{
		txtLocation.text = btnAuFr3Text.text;
		ClearAllAutoCompleteText ();
	}
	public void ClickFr4()
	{
		txtLocation.text = btnAuFr4Text.text;
		ClearAllAutoCompleteText ();
	}
	public void ClickFr5()
	{
		txtLocation.text = btnAuFr5Text.text;
		ClearAllAutoCompleteText ();
	}

}
