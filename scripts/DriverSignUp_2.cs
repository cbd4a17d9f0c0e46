/*
 * Runs the address page of the sign-up or edit flow. Address values live in static fields, so
 * going back to the first page and returning restores them. In edit mode with nothing stored, it
 * copies them from the details object DriverSignUp built. Submitting sends the first page's
 * statics and the current address fields in one request and, on success, saves the returned ID and
 * loads the next scene.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System;

public class DriverSignUp_2 : MonoBehaviour {

	public InputField txtAddress;
	public InputField txtCity;
	public InputField txtState;
	public InputField txtCountry;
	public InputField txtPostalcode;
	public Button btnBack_User;
	public Button btnAddressDetailsClear;
	public Text msg;

	public static string fname;
	public static string lname;
	public static string username;
	public static string passwprd;
	public static string phone;
	public static string address;
	public static string city;
	public static string state;
	public static string county;
	public static string postalcode;
	/// <summary>
	/// Set from UpdateDriverInfos when editing and replaced by the ID in a successful reply;
	/// DriverSignUp_3 copies it on start.
	/// </summary>
	public static long UserID;
	public static int IsEditable = 0;//1 is editable ,0 is not editable

	// Use this for initialization

	void Start () {
		// A non-null address means SignUp_UserDetails ran earlier, so the saved values are
		// restored.
		if ((DriverSignUp_2.address != null)) {
			txtAddress.text = address;
			txtCity.text = city;
			txtCountry.text = county;
			txtState.text = state;
			txtPostalcode.text = postalcode;
		}
		IsEditable = UpdateDriverInfos.IsEditable;
		// Loads only on the first visit in edit mode. It reads DriverSignUp.objGetDriverDetails,
		// which is set when the first page's lookup completes.
		if (IsEditable > 0 && address == null && city == null && county == null & state ==null && postalcode == null) {
			LoadDriverData(DriverSignUp.objGetDriverDetails);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SignUp_UserDetails()
	{
		address = txtAddress.text;
		city = txtCity.text;
		state = txtState.text;
		county = txtCountry.text;
		postalcode = txtPostalcode.text;
		// The values are saved before leaving so that Start can restore them on return.
		Application.LoadLevel ("DriverSignup_1");

	}

	public void SignUp_DriverDetails()
	{

		// The request type is 1 for a new user and 2 for an update, which also sends the edited
		// user's ID.
		int type = 1;
		if (IsEditable > 0) {
			type = 2;
			UserID=UpdateDriverInfos.UserID;
		}

        // The address values come straight from the fields, and the rest comes from DriverSignUp's
        // statics.
        StartCoroutine(ServiceHelper.GetInserUpdateUser(type, DriverSignUp_2.UserID , DriverSignUp.username, DriverSignUp.passwprd, DriverSignUp.fname, DriverSignUp.lname, DriverSignUp.phone, txtAddress.text, txtCity.text, txtState.text, txtCountry.text, txtPostalcode.text, DateTime.Now,(string www) =>
        {
            Debug.Log(www);
            JSONNode N = JSON.Parse(www);
            if (N != null)
            {
                int successcode = N["success"].AsInt;
                if (successcode == 1)
                {
                    // The reply's ID is read as an int and kept as the user ID for later pages.
                    // Any other success value shows a retry message.
                    DriverSignUp_2.UserID = N["ID"].AsInt;
                    Debug.Log("UserID : "+ DriverSignUp_2.UserID);
                    Application.LoadLevel("DriverSignup_5");

                }
                else
                {
                    msg.text = "Please try again later.";
                }
            }
        }));
    }

	public void ClearAddressDetails()
	{
		Debug.Log (txtAddress.text);
		txtAddress.text = string.Empty;
		txtCity.text = string.Empty;
		txtState.text = string.Empty;
		txtCountry.text = string.Empty;
		txtPostalcode.text = string.Empty;
	}

	private void LoadDriverData (ServiceHelper.GetDriverDetails objGetDriverDetails)
    {
        
        // Each chained assignment sets both the static and the visible field.
        txtAddress.text = address = objGetDriverDetails.Address;
        txtCity.text = city = objGetDriverDetails.City;
        txtCountry.text = county = objGetDriverDetails.Country;
        txtState.text = state = objGetDriverDetails.ProvinceState;
        txtPostalcode.text = postalcode = objGetDriverDetails.PostalCode;
    }
}
