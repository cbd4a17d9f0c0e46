/*
 * Runs the first sign-up page, and the same page also edits an existing user. Start refills the
 * fields from static copies of the name, username, password and phone, so a return from another
 * scene keeps what was typed. When UserDetailsInfo.IsEditable is positive and every field is
 * empty, Start instead loads that user, locks the username and relabels the button Update.
 * SignUp_Address validates the fields, then either updates the user (mode 2) or checks that the
 * username is free and creates the user (mode 1). After a successful save it links
 * FirstScene.TripID to the user when that ID is positive, then loads User_MyTrip. User_SignUp_2
 * reads this class's static name, username, password and phone.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
public class User_SignUp_1 : MonoBehaviour
{
    public Text btnCreateUser;
    public InputField txtFname;
    public InputField txtLname;
    public InputField txtUsername;
    public InputField txtPassword;
    public InputField txtPasswordConfirm;
    public InputField txtPhone;

    public Text msg;

    private Login objLogin = new Login();
    /// <summary>
    /// The user being edited. Start takes it from UserDetailsInfo, and LoadUserData rebuilds it
    /// from a service reply.
    /// </summary>
    public static ServiceHelper.GetDriverDetails objGetUserDetails = null;
    /// <summary>
    /// Copied from UserDetailsInfo in Start. Any positive value puts the screen in update mode, and
    /// Update re-applies that mode every frame.
    /// </summary>
    public static int IsEditable = 0;
    /// <summary>
    /// The trip taken from FirstScene in Start. When it is positive, it is linked to the user after
    /// a successful save.
    /// </summary>
    public static long TripID = 0;
    /// <summary>
    /// The user to update in mode 2. It is replaced by the ID the service returns after each
    /// successful save.
    /// </summary>
    public static long UserID = 0;
    /// <summary>
    /// Static copies of the form that survive scene loads. fname through phone are written on every
    /// save attempt that passes validation and are emptied by ClearUserDetails.
    /// </summary>
    public static string fname, lname, username, passwprd, phone, address, city, state, county, postalcode;

    public GameObject btnBack;


    void Start()
    {
        Debug.Log("User_SignUp_1");

        txtUsername.enabled = true;

        // A non-null fname marks a previous visit, and its values are written back into the
        // fields. ClearUserDetails sets these to empty, not null, so after a clear this branch
        // still runs and writes empty text.
        if (fname != null)
        {
            txtFname.text = fname;
            txtLname.text = lname;
            txtUsername.text = username;
            txtPassword.text = passwprd;
            txtPhone.text = phone;
        }

        // Read on every Start, so a trip set on FirstScene is picked up even when the form is
        // restored.
        TripID = FirstScene.TripID;

        // Check for User Update ====================
        IsEditable = UserDetailsInfo.IsEditable;
        // The profile is loaded for editing only when all five fields are still empty, so values
        // restored from the statics above take priority over the stored profile.
        if (IsEditable > 0 && txtFname.text.Length <= 0 && txtLname.text.Length <= 0 && txtUsername.text.Length <= 0 && txtPassword.text.Length <= 0 && txtPhone.text.Length <= 0)
        {
            Debug.Log("IsEditable : " + IsEditable);

            // The user ID and details come from UserDetailsInfo; fname and the other statics are
            // set too, so a later visit restores these values.
            UserID = UserDetailsInfo.UserID;
            objGetUserDetails = UserDetailsInfo.objGetUserDetails;
            txtFname.text = fname = objGetUserDetails.FirstName;
            txtLname.text = lname = objGetUserDetails.LastName;
            txtUsername.text = username = objGetUserDetails.UserName;
            // The stored password is not shown or kept: the user types it again to update.
            txtPassword.text = passwprd = string.Empty;
            txtPhone.text = phone = objGetUserDetails.Phone;
            // The username cannot be changed during an update. It is disabled here, and Update
            // keeps it disabled.
            txtUsername.enabled = false;
            btnCreateUser.text = "Update";
            // In edit mode the back button is hidden; Escape still returns through "LastScene".
            btnBack.SetActive(false);
            Debug.Log("Update");

        }
        else
        {
            // The create path keeps the username editable and labels the button Create.
            txtUsername.enabled = true;
            btnCreateUser.text = "Create";
        }
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            // Escape returns to the scene named by "LastScene" and skips the mode refresh below
            // for this frame.
            Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
            return;
        }

        // Applied on every frame, so the username lock and the button label always match
        // IsEditable, even if it changes while the scene is open.
        if (IsEditable > 0)
        {
            txtUsername.enabled = false;
            btnCreateUser.text = "Update";
            Debug.Log("Update");
        }
        else
        {
            txtUsername.enabled = true;
            btnCreateUser.text = "Create";
        }

    }
    public void Back()
    {
        // Always goes to Login and does not write "LastScene".
        Application.LoadLevel("Login");
    }
    public void ViewAgreement()
    {
        // Opens the terms page in the system browser.
        Application.OpenURL("http://www.talvetec.com/TripStatus/TermAgreement");
    }

    /// <summary>
    /// The checks run in this order: all five fields filled, then username as an email address,
    /// then password equal to its confirmation. Only the first failing check sets a message, and
    /// nothing is sent to the service until all of them pass.
    /// </summary>
    public void SignUp_Address()
    {
        // Clears the previous message so that only this attempt's outcome is shown.
        msg.text = string.Empty;

        // Mode 1 creates a user and mode 2 updates one; GetInserUpdateUser takes it as its first
        // argument.
        int mode = 1;

        // The confirmation field is not part of this check; an empty confirmation instead fails
        // the mismatch test below unless the password is also empty.
        if (txtFname.text.Length > 0 && txtLname.text.Length > 0 && txtUsername.text.Length > 0 && txtPassword.text.Length > 0 && txtPhone.text.Length > 0)
        {

            bool isValidEmail = Regex.IsMatch(txtUsername.text.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            if (!isValidEmail)
            {
                msg.text = "Invalid email address.";
            }
            else if (txtPasswordConfirm.text != txtPassword.text)
            {
                msg.text = "Password doesn't match";
            }
            else if (IsEditable > 0)
            {
                // Update path: the existing UserID is sent, and the address parts go as empty
                // strings because this page has no address fields.
                mode = 2;

                // The statics are stored before the request, so they keep the typed values even if
                // the update fails.
                fname = txtFname.text;
                lname = txtLname.text;
                username = txtUsername.text;
                passwprd = txtPassword.text;
                phone = txtPhone.text;

                // UPDATE USER ================                
                StartCoroutine(
                            ServiceHelper.GetInserUpdateUser(
                                                                mode
                                                                , UserID
                                                                , txtUsername.text.Trim()
                                                                , txtPassword.text.Trim()
                                                                , txtFname.text.Trim()
                                                                , txtLname.text.Trim()
                                                                , txtPhone.text.Trim()
                                                                , string.Empty
                                                                , string.Empty
                                                                , string.Empty
                                                                , string.Empty
                                                                , string.Empty
                                                                , DateTime.Now, (www) =>
                                                                {
                                                                    Debug.Log(www);

                                                                    var N = SimpleJSON.JSON.Parse(www);
                                                                    // A reply that does not parse ends the callback with
                                                                    // no message.
                                                                    if (N != null)
                                                                    {
                                                                        // A "success" value of 1 means the save went
                                                                        // through. The reply's ID then becomes UserID and is
                                                                        // also shared through ServiceHelper.CurrentUserID.
                                                                        int flag = N["success"].AsInt;
                                                                        if (flag == 1)
                                                                        {
                                                                            UserID = N["ID"].AsInt;
                                                                            ServiceHelper.CurrentUserID = UserID;
                                                                            Debug.Log("UserID : " + UserID);

                                                                            // With a pending trip, the trip is linked before
                                                                            // leaving. The third argument is 1 on this update
                                                                            // path and 2 on the create path.
                                                                            if (TripID > 0)
                                                                            {
                                                                                StartCoroutine(ServiceHelper.UpdateTripByUserID(UserID, TripID,1, (tripReply) =>
                                                                                {
                                                                                    Debug.Log(tripReply);
                                                                                    var N1 = SimpleJSON.JSON.Parse(tripReply);
                                                                                    // In the trip reply, ID acts as a status flag, and 1
                                                                                    // means the trip was linked.
                                                                                    int flag1 = N1["ID"].AsInt;
                                                                                    if (flag1 == 1)
                                                                                    {
                                                                                        // The form and its statics are emptied before
                                                                                        // leaving, so the next visit does not refill the
                                                                                        // submitted values.
                                                                                        ClearUserDetails();
                                                                                        PlayerPrefs.SetString("LastScene", "User_SignUp_1");
                                                                                        Application.LoadLevel("User_MyTrip");
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A failed link keeps the user on this page with the
                                                                                        // update already saved.
                                                                                        msg.text = "Please try again.";
                                                                                    }
                                                                                }));
                                                                            }
                                                                            else
                                                                            {
                                                                                // With no pending trip, the user goes straight to My
                                                                                // Trip after the form is cleared.
                                                                                ClearUserDetails();
                                                                                PlayerPrefs.SetString("LastScene", "User_SignUp_1");
                                                                                Application.LoadLevel("User_MyTrip");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Any "success" value other than 1 leaves the form
                                                                            // filled so the user can retry.
                                                                            msg.text = "Please try again later.";
                                                                        }
                                                                    }
                                                                }));
            }
            else
            {
                // For a new user, the username is checked first. The create request is sent only
                // from inside this reply, and only when the reply reports the name as free.
                StartCoroutine(ServiceHelper.GetCheckUserNameAvailability(txtUsername.text, (www) =>
                {
                    Debug.Log(www);
                    var N = SimpleJSON.JSON.Parse(www);

                    if (N != null)
                    {
                        int flag = N["success"].AsInt;
                        Debug.Log("IsAvailable : " + flag);
                        // A value of 1 means the name is available; any other value is treated as
                        // taken.
                        if (flag == 1)
                        {
                            // Stored only after the name is confirmed free; the page after this
                            // one reads these statics.
                            fname = txtFname.text;
                            lname = txtLname.text;
                            username = txtUsername.text;
                            passwprd = txtPassword.text;
                            phone = txtPhone.text;

                            // SAVE USER ================
                            StartCoroutine(
                                ServiceHelper.GetInserUpdateUser(
                                                                    mode
                                                                    , UserID
                                                                    , txtUsername.text.Trim()
                                                                    , txtPassword.text.Trim()
                                                                    , txtFname.text.Trim()
                                                                    , txtLname.text.Trim()
                                                                    , txtPhone.text.Trim()
                                                                    , string.Empty
                                                                    , string.Empty
                                                                    , string.Empty
                                                                    , string.Empty
                                                                    , string.Empty
                                                                    , DateTime.Now, (saveReply) =>
                                                                    {
                                                                        Debug.Log(saveReply);

                                                                        var N2 = SimpleJSON.JSON.Parse(saveReply);
                                                                        if (N2 != null)
                                                                        {
                                                                            int flag2 = N2["success"].AsInt;
                                                                            if (flag2 == 1)
                                                                            {
                                                                                // The new user's ID is kept for the trip link below
                                                                                // and shared through ServiceHelper.CurrentUserID.
                                                                                UserID = N2["ID"].AsInt;
                                                                                ServiceHelper.CurrentUserID = UserID;
                                                                                Debug.Log("UserID : " + UserID);

                                                                                // The same trip-link step as the update path, but
                                                                                // sent with 2 as its third argument.
                                                                                if (TripID > 0)
                                                                                {
                                                                                    StartCoroutine(ServiceHelper.UpdateTripByUserID(UserID, TripID,2, (tripReply) =>
                                                                                    {
                                                                                        Debug.Log(tripReply);
                                                                                        var N1 = SimpleJSON.JSON.Parse(tripReply);
                                                                                        int flag1 = N1["ID"].AsInt;
                                                                                        // ID 1 in the trip reply means linked; the form is
                                                                                        // then cleared and My Trip loaded.
                                                                                        if (flag1 == 1)
                                                                                        {
                                                                                            ClearUserDetails();
                                                                                            PlayerPrefs.SetString("LastScene", "User_SignUp_1");
                                                                                            Application.LoadLevel("User_MyTrip");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            msg.text = "Please try again.";
                                                                                        }
                                                                                    }));
                                                                                }
                                                                                else
                                                                                {
                                                                                    // With no pending trip, the new user goes straight
                                                                                    // to My Trip.
                                                                                    ClearUserDetails();
                                                                                    PlayerPrefs.SetString("LastScene", "User_SignUp_1");
                                                                                    Application.LoadLevel("User_MyTrip");
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // A failed create keeps the form filled for another
                                                                                // attempt.
                                                                                msg.text = "Please try again later.";
                                                                            }
                                                                        }
                                                                    }));
                        }
                        else
                        {
                            // A taken name empties the username and password fields, while the
                            // statics keep whatever they last held.
                            txtUsername.text = string.Empty;
                            txtPassword.text = string.Empty;
                            msg.text = "Username already in use.";
                        }
                    }
                }));
            }



        }
        else
        {
            // If any of the five fields is empty, none of the other checks run.
            msg.text = "**All fields are required!!";
        }

    }

    /// <summary>
    /// Empties the fields and their statics to string.Empty rather than null and also clears the
    /// confirmation and the message.
    /// </summary>
    public void ClearUserDetails()
    {
        Debug.Log("ClearUserDetails");
        txtFname.text = fname = string.Empty;
        txtLname.text = lname = string.Empty;
        txtUsername.text = username = string.Empty;
        txtPassword.text = passwprd = string.Empty;
        txtPasswordConfirm.text = string.Empty;
        txtPhone.text = phone = string.Empty;
        msg.text = string.Empty;
    }

    /// <summary>
    /// Sends the same availability request that SignUp_Address uses. The reply is logged, and a
    /// "success" value of 1 sets the local success flag.
    /// </summary>
    bool CheckUserNameAvailability()
    {
        bool success = false;
        try
        {
            StartCoroutine(ServiceHelper.GetCheckUserNameAvailability(txtUsername.text, (www) =>
            {
                Debug.Log(www);
                var N = SimpleJSON.JSON.Parse(www);
                if (N != null)
                {
                    int flag = N["success"].AsInt;
                    Debug.Log("IsAvailable : " + flag);
                    if (flag == 1)
                    {
                        success = true;
                    }
                }
            }));
        }
        catch (Exception ex)
        {
        }
        return success;
    }

    /// <summary>
    /// Button handler that creates a user straight from the fields through SaveUser, without the
    /// validation or availability steps of SignUp_Address.
    /// </summary>
    public void Save()
    {
        SaveUser();
    }

    /// <summary>
    /// Always sends mode 1 with user ID 0 and empty address parts; the reply is checked for
    /// "success" equal to 1.
    /// </summary>
    private bool SaveUser()
    {
        bool success = false;
        try
        {

            // SAVE USER ================
            StartCoroutine(
                ServiceHelper.GetInserUpdateUser(
                                                    1
                                                    , 0
                                                    , txtUsername.text.Trim()
                                                    , txtPassword.text.Trim()
                                                    , txtFname.text.Trim()
                                                    , txtLname.text.Trim()
                                                    , txtPhone.text.Trim()
                                                    , string.Empty
                                                    , string.Empty
                                                    , string.Empty
                                                    , string.Empty
                                                    , string.Empty
                                                    , DateTime.Now, (www) =>
                                                    {
                                                        Debug.Log(www);

                                                        var N = SimpleJSON.JSON.Parse(www);
                                                        if (N != null)
                                                        {
                                                            int flag = N["success"].AsInt;
                                                            if (flag == 1)
                                                            {
                                                                success = true;
                                                                // On success only UserID is updated; unlike
                                                                // SignUp_Address, ServiceHelper.CurrentUserID is not
                                                                // set.
                                                                UserID = N["ID"].AsInt;
                                                                Debug.Log("UserID : " + UserID);
                                                            }
                                                        }
                                                    }));

        }
        catch (Exception ex)
        {

        }
        return success;
    }

    /// <summary>
    /// Fetches a user by ID, fills the five fields and their statics, and rebuilds
    /// objGetUserDetails from the same reply; the password is always set to empty.
    /// </summary>
    private void LoadUserData(long UserID)
    {
        StartCoroutine(ServiceHelper.GetUserDetalisByUserID(UserID, (www) =>
        {
            var N = SimpleJSON.JSON.Parse(www);
            if (N != null)
            {
                string s = N["FirstName"].Value;
                txtFname.text = s;
                fname = s;

                s = N["LastName"].Value;
                txtLname.text = s;
                lname = s;

                s = N["UserName"].Value;
                txtUsername.text = s;
                username = s;

                // The password is not taken from the reply; the field and its static copy are
                // emptied.
                s = string.Empty;
                txtPassword.text = s;
                passwprd = s;

                s = N["Phone"].Value;
                txtPhone.text = s;
                phone = s;

                // The address, licence and car fields turn the literal "null" into empty text.
                // DateOfBirth keeps its first 10 characters, and any value shorter than 10
                // characters becomes empty.
                objGetUserDetails = new ServiceHelper.GetDriverDetails
                {
                    UserName = username
                        ,
                    Password = passwprd
                        ,
                    FirstName = fname
                        ,
                    LastName = lname
                        ,
                    Phone = phone
                        ,
                    Address = N["Address"].Value == "null" ? string.Empty : N["Address"].Value
                        ,
                    City = N["City"].Value == "null" ? string.Empty : N["City"].Value
                        ,
                    ProvinceState = N["ProvinceState"].Value == "null" ? string.Empty : N["ProvinceState"].Value
                         ,
                    Country = N["Country"].Value == "null" ? string.Empty : N["Country"].Value
                         ,
                    PostalCode = N["PostalCode"].Value == "null" ? string.Empty : N["PostalCode"].Value
                         ,
                    DriverStatusID = N["DriverStatusID"].AsInt,
                    DateOfBirth = N["DateOfBirth"].Value.Length < 10 ? string.Empty : N["DateOfBirth"].Value.Substring(0, 10)
                         ,
                    DriverLicense = N["DriverLicense"].Value == "null" ? string.Empty : N["DriverLicense"].Value
                         ,
                    CarYear = N["CarYear"].Value == "null" ? string.Empty : N["CarYear"].Value
                         ,
                    CarType = N["CarType"].Value == "null" ? string.Empty : N["CarType"].Value
                };
            }
        }));
    }

    /// <summary>
    /// Button handler for the username availability check; its returned value is not used.
    /// </summary>
    public void CheckName()
    {
        CheckUserNameAvailability();
    }

}
