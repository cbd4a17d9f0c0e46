/*
 * Runs the second sign-up page, which collects the address. Start restores the address fields from
 * static copies that Back writes, so the values survive a trip back to the first page. Save
 * creates the user from User_SignUp_1's static name, username, password and phone plus this page's
 * fields. If FirstScene.TripID is positive, Save then links that trip through
 * Login.UpdateTripByUserID before loading User_MyTrip.
 */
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

    /// <summary>
    /// The ID returned by a successful create; the trip link uses it.
    /// </summary>
    public static long UserID = 0;
    /// <summary>
    /// Only address, city, state, county and postalcode are read or written here, and county holds
    /// the Country field.
    /// </summary>
    public static string fname, lname, username, passwprd, phone, address, city, state, county, postalcode;

    void Start()
    {
        // A non-null address means Back has run before, and the saved text is put back into the
        // fields.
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
        // The fields are saved before the first page loads, so Start can restore them on the next
        // visit.
        address = txtAddress.text;
        city = txtCity.text;
        state = txtState.text;
        county = txtCountry.text;
        postalcode = txtPostalcode.text;
        Application.LoadLevel("User_SignUp_1");
    }
    public void Save()
    {
        // The callback runs when the create reply arrives. A failed save or a failed trip link
        // shows a message and stays on this page.
        SaveUser((bool saved) =>
        {
        if (saved)
        {
            if (FirstScene.TripID > 0)
            {
                // The link call returns a bool that is checked directly here.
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
        });
    }

    public void ClearAddressDetails()
    {
        // Logs the address before all five fields are emptied; the static copies are left
        // unchanged.
        Debug.Log(txtAddress.text);
        txtAddress.text = string.Empty;
        txtCity.text = string.Empty;
        txtState.text = string.Empty;
        txtCountry.text = string.Empty;
        txtPostalcode.text = string.Empty;
    }

    private void SaveUser(Action<bool> done)
    {
        try
        {
            // Create mode 1 with user ID 0; the name, username, password and phone come from
            // User_SignUp_1's statics, which that page fills only after validation.
            StartCoroutine(ServiceHelper.GetInserUpdateUser(1, 0, User_SignUp_1.username, User_SignUp_1.passwprd, User_SignUp_1.fname,
                User_SignUp_1.lname, User_SignUp_1.phone, this.txtAddress.text, this.txtCity.text, this.txtState.text,
                this.txtCountry.text, this.txtPostalcode.text, DateTime.Now, (string www) =>
                {
                    Debug.Log(www);
                    var N = SimpleJSON.JSON.Parse(www);
                    // Success needs a parsed reply with "success" equal to 1. The new ID is stored
                    // only on success, and done is called in both cases.
                    bool success = N != null && N["success"].AsInt == 1;
                    if (success)
                    {
                        UserID = N["ID"].AsInt;
                    }
                    done(success);
                }));
        }
        catch (Exception ex)
        {
        }
    }
}
