using System;
using UnityEngine;
using UnityEngine.UI;

public class User_SignUp_2 : MonoBehaviour
{
    public InputField txtAddress;
    public InputField txtCity;
    public InputField txtState;
    public InputField txtCountry;
    public InputField txtPostalcode;
    public Text msg;

    private Login objLogin = new Login();

    public static long UserID = 0;
    public static string fname, lname, username, passwprd, phone, address, city, state, county, postalcode;

    void Start()
    {
        if (address != null)
        {
            txtAddress.text = address;
            txtCity.text = city;
            txtCountry.text = county;
            txtState.text = state;
            txtPostalcode.text = postalcode;
        }

    }

    void Update()
    {

    }
    public void Back()
    {
        address = txtAddress.text;
        city = txtCity.text;
        state = txtState.text;
        county = txtCountry.text;
        postalcode = txtPostalcode.text;
        Application.LoadLevel("User_SignUp_1");
    }
    public void Save()
    {
        if (SaveUser())
        {
            if (FirstScene.TripID > 0)
            {
                if (objLogin.UpdateTripByUserID(UserID, FirstScene.TripID))
                {
                    Application.LoadLevel("User_MyTrip");
                }
                else
                {
                    msg.text = "Please try again.";
                }
            }
            else
            {
                Application.LoadLevel("User_MyTrip");
            }
        }
        else
        {
            msg.text = "Please try again later.";
        }
    }

    public void ClearAddressDetails()
    {
        Debug.Log(txtAddress.text);
        txtAddress.text = string.Empty;
        txtCity.text = string.Empty;
        txtState.text = string.Empty;
        txtCountry.text = string.Empty;
        txtPostalcode.text = string.Empty;
    }

    private bool SaveUser()
    {
        bool success = false;
        try
        {
            object[] arrayPass = new object[]{
				
				"@Mod","1",
				"@UserID",null,
				"@UserName",User_SignUp_1.username,
				"@Password",User_SignUp_1.passwprd,
				"@FirstName",User_SignUp_1.fname,
				"@LastName",User_SignUp_1.lname,
				"@Phone",User_SignUp_1.phone,
				"@Address",this.txtAddress.text,
				"@City",this.txtCity.text,
				"@ProvinceState",this.txtState.text,
				"@Country",this.txtCountry.text,
				"@PostalCode",this.txtPostalcode.text,
				"@CreatedDate",DateTime.Now
            };
        }
        catch (Exception ex)
        {
        }
        return success;
    }
}
