/*
 * Runs the first page of driver sign-up or editing: name, username, password and phone. It keeps
 * them in static fields so they survive scene loads and the address page can read them. In edit
 * mode, taken from UpdateDriverInfos.IsEditable, it fetches the driver by ID, fills the fields,
 * locks the username and builds a details object for the address page. A new driver's username
 * must look like an email address and pass a server availability check before the address scene
 * loads.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class DriverSignUp : MonoBehaviour {

	public InputField txtFname;
	public InputField txtLname;
	public InputField txtUsername;
	public InputField txtPassword;
	public InputField txtPhone;
	public Button btnNext_Address;
	public Button btnUserDetailsClear;
	public Text msg;

	/// <summary>
	/// These statics outlive this scene: Start reads them back when the user returns from the
	/// address page, and DriverSignUp_2 reads them when it submits.
	/// </summary>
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
	public static int IsEditable;

	/// <summary>
	/// Stays null until LoadDriverData's reply arrives; DriverSignUp_2 fills its address fields
	/// from it in edit mode.
	/// </summary>
	public static ServiceHelper.GetDriverDetails objGetDriverDetails = null;

	// Use this for initialization

	void Start () {
		// Editable by default; LoadDriverData turns it off once a driver's data has loaded.
		txtUsername.enabled = true;
		// A non-null first name means this page stored values earlier, for example before moving
		// to the address page, so those values are restored.
		if ((fname != null)) {
			txtFname.text = fname;
			txtLname.text = lname;
			txtUsername.text = username;
			txtPassword.text = passwprd;
			txtPhone.text = phone;
		}
		// Edit mode is any positive value. The load is asynchronous, so when the details arrive
		// they overwrite the values restored above.
		IsEditable = UpdateDriverInfos.IsEditable;
		if (IsEditable >0) {
			LoadDriverData(UpdateDriverInfos.DrverID);	
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void BackToMain()
	{
		Application.LoadLevel ("FirstScene");
	}
	public void SignUp_Address()
	{

		msg.text = string.Empty;
		// Only emptiness is checked, so a field holding just spaces passes.
		if (txtFname.text.Length>0 && txtLname.text.Length >0 && txtUsername.text.Length>0  &&  txtPassword.text.Length>0 && txtPhone.text.Length >0) {
			// Editing skips the email and availability checks; the username field is locked by
			// LoadDriverData.
			if(IsEditable >0)
			{
				fname = txtFname.text;
				lname = txtLname.text;
				username = txtUsername.text;
				passwprd = txtPassword.text;
				phone = txtPhone.text;
				Application.LoadLevel("DriverSignup_2");
			}else
			{
				// Matches the trimmed text, ignoring case, against a local-part@domain pattern
				// whose dot-separated domain labels start and end with a letter or digit.
				bool isEmail = Regex.IsMatch(txtUsername.text.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
				if(!isEmail)
				{
					msg.text = "Invalid email address.";
				}else
				{
					// The request runs as a coroutine, so this method returns at once and the
					// callback decides whether the page changes.
					StartCoroutine(ServiceHelper.GetCheckUserNameAvailability(txtUsername.text,(string www) =>
                    {
                        Debug.Log(www);
                        JSONNode N = JSON.Parse(www);
                        // When the reply does not parse, neither branch runs and the page stays as
                        // it is.
                        if (N != null)
                        {
                            
                            int Availability = N["success"].AsInt;
                            Debug.Log("IsAvailable : " + Availability);
                            // Only a success value of 1 counts as available. The fields are copied
                            // to the statics just before the scene change so the next page can
                            // read them.
                            if (Availability ==1)
							{
                                fname = txtFname.text;
								lname = txtLname.text;
								username = txtUsername.text;
								passwprd = txtPassword.text;
								phone = txtPhone.text;
								Application.LoadLevel ("DriverSignup_2");
							}else
							{
                                // Both the username and the password are cleared, so the user
                                // picks a new name and types the password again.
                                txtUsername.text = string.Empty;
                                txtPassword.text = string.Empty;
								msg.text = "Username already in use.";
							}
                        }
                    }));
				}
			}

		} else {
			msg.text = "**All fields are required!!";
		}


	}

	public void ClearUserDetails()
	{
		Debug.Log (txtFname.text);
		txtFname.text = string.Empty;
		txtLname.text = string.Empty;
		txtUsername.text = string.Empty;
		txtPassword.text = string.Empty;
		txtPhone.text = string.Empty;
		msg.text = string.Empty;
	}

	/// <summary>
	/// Fills the fields and statics from a by-ID lookup and records the remaining details in
	/// objGetDriverDetails for the address page.
	/// </summary>
	private void LoadDriverData (long DriverID)
    {
        StartCoroutine(ServiceHelper.GetDriverDetalisByDriverID(DriverID, (string www) =>
        {
            JSONNode N = JSON.Parse(www);
            if (N != null)
            {
                string driverfname = N["FirstName"].Value;
                txtFname.text = driverfname;
                fname = driverfname;

                string drivelname = N["LastName"].Value;
                txtLname.text = drivelname;
                lname = drivelname;

                string driverusername = N["UserName"].Value;
                txtUsername.text = driverusername;
                username = driverusername;

                // Stays locked until the next Start enables it again.
                txtUsername.enabled = false;

                // The stored password is not shown or kept: the driver types it again to edit.
                string driverpassword = string.Empty;
                txtPassword.text = driverpassword;
                passwprd = driverpassword;

                string driverphone = N["Phone"].Value;
                txtPhone.text = driverphone;
                phone = driverphone;

                // Fields holding the literal string null become empty. DateOfBirth keeps its first
                // 10 characters, so a value with a time part keeps only the date, and anything
                // shorter, including the 4-character null, becomes empty.
                objGetDriverDetails = new ServiceHelper.GetDriverDetails
                {
                    UserName = username,
                    Password = passwprd,
                    FirstName = fname,
                    LastName = lname,
                    Phone = phone,
                    Address = (N["Address"].Value == "null") ? string.Empty : N["Address"].Value,
                    City = (N["City"].Value == "null") ? string.Empty : N["City"].Value,
                    ProvinceState = (N["ProvinceState"].Value == "null") ? string.Empty : N["ProvinceState"].Value,
                    Country = (N["Country"].Value == "null") ? string.Empty : N["Country"].Value,
                    PostalCode = (N["PostalCode"].Value == "null") ? string.Empty : N["PostalCode"].Value,
                    DriverStatusID = N["DriverStatusID"].AsInt,
                    DateOfBirth = (N["DateOfBirth"].Value.Length < 10) ? string.Empty : N["DateOfBirth"].Value.Substring(0, 10),
                    DriverLicense = (N["DriverLicense"].Value == "null") ? string.Empty : N["DriverLicense"].Value,
                    CarYear = (N["CarYear"].Value == "null") ? string.Empty : N["CarYear"].Value,
                    CarType = (N["CarType"].Value == "null") ? string.Empty : N["CarType"].Value
                };
            }
        }));
	}
}
