/*
 * Drives the account screens through player commands (scene, set, click, static, gps) and checks
 * both the text left on screen and what the server returns afterwards for the same account. Each
 * test builds its own users and drivers with NewUser and NewDriver on addresses from NewEmail.
 * Some tests set statics such as FirstScene.TripID, ServiceHelper.CurrentUserID or a screen's edit
 * flags before the scene command that loads the screen reading them. Server state is then read
 * back through Api queries, such as TripOwner.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 9 to 14: logging in, a forgotten password, and user and driver sign-up.</summary>
public class AccountTests : PlayerTest
{
    /// <summary>
    /// Reads the UserID stored on a trip, so a test can tell which user a pending trip was attached
    /// to.
    /// </summary>
    static long TripOwner(long trip) { return Api("GetTripDetailsByTripID?TripID=" + trip)["UserID"].AsInt; }
    /// <summary>
    /// Makes a trip from Tower to CityHall with mode 1 and distance 1, with no user in the query,
    /// and returns its TripID; the tests use it as the trip waiting to be attached at login or
    /// sign-up.
    /// </summary>
    static long LoneTrip() { return Api("GetCreateTrip?mode=1&startPoint=" + Tower + "&endPoint=" + CityHall + "&distance=1")["TripID"].AsInt; }

    [Fact]
    public void LoginChecksItsFieldsAndRefusesAWrongPassword()
    {
        string email = NewEmail();
        NewUser(email);
        Do("scene Login", "click PostRequest");
        Assert.Equal("Email or Password Missing.", Text("msg"));
        // ann.mail.example has no @, so it must be refused as an address before any password
        // check; the wrong password after it gives a different message, and the scene stays Login
        // through all three clicks.
        Do("set txtEmail ann.mail.example", "set txtPassword secret1", "click PostRequest");
        Assert.Equal("Invalid email", Text("msg"));
        Do("set txtEmail " + email, "set txtPassword wrong", "click PostRequest");
        Assert.Equal("Invalid login", Text("msg"));
        Assert.Equal("Login", Scene);

        Do("click ForgetPassword");
        Assert.Equal("Forget_Password", Scene);
        // Each link leaves Login, so the scene is loaded again before the next link is clicked.
        Do("scene Login", "click UserSignUp");
        Assert.Equal("User_SignUp_1", Scene);
        Do("scene Login", "click LoadFirstScene");
        Assert.Equal("FirstScene", Scene);
    }

    [Fact]
    public void AUserReachesTheirTripsWithATripMadeBeforeLoginAttachedFirst()
    {
        string email = NewEmail();
        long user = NewUser(email, "Bea");
        long trip = LoneTrip();
        // A trip made before login waits in FirstScene.TripID; a successful login must hand it to
        // this user and then reset the static to 0.
        FirstScene.TripID = trip;
        Do("scene Login", "set txtEmail " + email, "set txtPassword secret1", "click PostRequest");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(user, TripOwner(trip));
        Assert.Equal(0, FirstScene.TripID);
        Assert.Equal((int)user, PlayerPrefs.GetInt("AppCurrentUserID"));
        // The name given to NewUser as Bea must come back in upper case, as BEA.
        Assert.Equal("BEA", ServiceHelper.CurrentUserName);
    }

    [Fact]
    public void ADriverReachesTheDriverTripList()
    {
        string email = NewEmail();
        // NewDriver makes the same user a driver, so the same login form must route to the driver
        // list and store the driver id under AppCurrentDriverID.
        long driver = NewDriver(NewUser(email));
        Do("scene Login", "set txtEmail " + email, "set txtPassword secret1", "click PostRequest");
        Assert.Equal("DriverViewTripList", Scene);
        Assert.Equal((int)driver, PlayerPrefs.GetInt("AppCurrentDriverID"));
    }

    [Fact]
    public void AStoredLoginAttachesThePendingTripToThatUser()
    {
        long user = NewUser(NewEmail());
        long trip = LoneTrip();
        // With CurrentUserID already set, loading Login alone, with no typing or clicks, must go
        // straight to User_MyTrip and attach the pending trip.
        ServiceHelper.CurrentUserID = user;
        FirstScene.TripID = trip;
        Do("scene Login");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(user, TripOwner(trip));
    }

    [Fact]
    public void ForgetPasswordShowsTheServersMessage()
    {
        string email = NewEmail();
        NewUser(email);
        Do("scene Forget_Password", "set txtEmail " + email, "click ForgetPassword");
        // The server's message names the address, so both a known and an unknown address are
        // checked before Back returns to Login.
        Assert.Equal("A link to reset your password was sent to " + email + ".", Text("txtmsg"));
        Do("set txtEmail nobody@mail.example", "click ForgetPassword");
        Assert.Equal("No account uses this email.", Text("txtmsg"));
        Do("click Back");
        Assert.Equal("Login", Scene);
    }

    /// <summary>
    /// Builds the six set commands for the first sign-up screen; names and phone are fixed, and
    /// password and confirmation default to the same value, so a mismatch needs both given.
    /// </summary>
    string[] SignUpFields(string email, string password = "pw1234", string confirm = "pw1234")
    {
        return new[] { "set txtFname Cam", "set txtLname Diaz", "set txtUsername " + email, "set txtPassword " + password, "set txtPasswordConfirm " + confirm, "set txtPhone 4035550999" };
    }

    [Fact]
    public void SignUpCreatesTheAccountAttachesAPendingTripAndOpensTheTrips()
    {
        // The address and password hold + and &, which change meaning in a query string unless
        // escaped; the GetLogin check escapes them, and the login form must still find the account
        // with them.
        string email = "cam+" + NewEmail(), password = "pw+12&34";
        long trip = LoneTrip();
        FirstScene.TripID = trip;
        Do("scene User_SignUp_1");
        // Create on the button marks the new-account mode, while EditModeUpdatesTheAccount expects
        // Update.
        Assert.Equal("Create", Text("btnCreateUser"));
        Do(SignUpFields(email, password, password));
        Do("click SignUp_Address");
        Assert.Equal("User_MyTrip", Scene);
        long user = Api("GetLogin?username=" + Uri.EscapeDataString(email) + "&password=" + Uri.EscapeDataString(password))["ID"].AsInt;
        Assert.True(user > 0);
        Assert.Equal(user, TripOwner(trip));
        // Clearing CurrentUserID makes the login go through the form rather than through a stored
        // login.
        ServiceHelper.CurrentUserID = 0;
        Do("scene Login", "set txtEmail " + email, "set txtPassword " + password, "click PostRequest");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(user, ServiceHelper.CurrentUserID);
    }

    [Fact]
    public void SignUpRefusesMissingFieldsABadEmailAMismatchAndATakenName()
    {
        string taken = "cam+" + NewEmail();
        NewUser(taken);
        // Only the first name is filled, so the required-fields message comes first; each later
        // attempt mends the previous problem and breaks one other thing, so the four messages are
        // checked in that order.
        Do("scene User_SignUp_1", "set txtFname Cam", "click SignUp_Address");
        Assert.Equal("**All fields are required!!", Text("msg"));
        Do(SignUpFields("cam.mail.example"));
        Do("click SignUp_Address");
        Assert.Equal("Invalid email address.", Text("msg"));
        Do(SignUpFields(NewEmail(), "pw1234", "pw9999"));
        Do("click SignUp_Address");
        Assert.Equal("Password doesn't match", Text("msg"));
        Do(SignUpFields(taken));
        Do("click SignUp_Address");
        Assert.Equal("Username already in use.", Text("msg"));
        // A taken name also empties the username box, and the screen stays on step one.
        Assert.Equal("", Text("txtUsername"));
        Assert.Equal("User_SignUp_1", Scene);
    }

    [Fact]
    public void EditModeUpdatesTheAccount()
    {
        string email = NewEmail();
        long user = NewUser(email);
        // IsEditable 1 with a UserID opens the sign-up screen for editing; the static commands
        // fill UserDetailsInfo.objGetUserDetails member by member before the scene loads, creating
        // the object where it is null.
        UserDetailsInfo.IsEditable = 1;
        UserDetailsInfo.UserID = user;
        Do("static UserDetailsInfo.objGetUserDetails.FirstName Ann", "static UserDetailsInfo.objGetUserDetails.LastName Lee",
            "static UserDetailsInfo.objGetUserDetails.UserName " + email, "static UserDetailsInfo.objGetUserDetails.Password secret1",
            "static UserDetailsInfo.objGetUserDetails.Phone 4035550123", "scene User_SignUp_1");
        Assert.Equal("Update", Text("btnCreateUser"));
        Assert.Equal(email, Text("txtUsername"));
        // The stored password is not shown and the username box is disabled, so only the new
        // password pair changes; GetLogin with newpass proves the update reached the server.
        Assert.Equal("", Text("txtPassword"));
        Assert.False(Field<InputField>("txtUsername").enabled);
        Do("set txtPassword newpass", "set txtPasswordConfirm newpass", "click SignUp_Address");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(user, Api("GetLogin?username=" + email + "&password=newpass")["ID"].AsInt);
    }

    [Fact]
    public void SaveAndCheckNameReachTheServer()
    {
        string email = NewEmail();
        Do("scene User_SignUp_1");
        Do(SignUpFields(email));
        // CheckName is verified only through the log, which must hold the server's IsAvailable : 1
        // for an unused name; Save must then create the account and keep its id in
        // User_SignUp_1.UserID.
        Do("click CheckName");
        Assert.Contains("IsAvailable : 1", Log);
        Do("click Save");
        long user = Api("GetLogin?username=" + email + "&password=pw1234")["ID"].AsInt;
        Assert.True(user > 0);
        Assert.Equal(user, User_SignUp_1.UserID);
    }

    [Fact]
    public void SignUpStepTwoSavesTheAccountWithItsAddressAndAttachesThePendingTrip()
    {
        string email = NewEmail();
        long trip = LoneTrip();
        FirstScene.TripID = trip;
        // Step two takes the first step's answers from User_SignUp_1's statics, so they are set
        // directly instead of going through step one.
        User_SignUp_1.username = email;
        User_SignUp_1.passwprd = "pw5678";
        User_SignUp_1.fname = "Eve";
        User_SignUp_1.lname = "Fox";
        User_SignUp_1.phone = "4035550777";
        Do("scene User_SignUp_2", "set txtAddress 12 Main St", "set txtCity Calgary", "set txtState AB", "set txtCountry Canada", "set txtPostalcode T2P 1A1", "click Save");
        Assert.Equal("User_MyTrip", Scene);
        long user = Api("GetLogin?username=" + email + "&password=pw5678")["ID"].AsInt;
        Assert.Equal(user, User_SignUp_2.UserID);
        Assert.Equal(user, TripOwner(trip));
        // The address is read back through the driver details, which are looked up by DriverID, so
        // a driver is made for the new user first.
        var details = Api("GetDriverDetalisByDriverID?DriverID=" + NewDriver(user));
        Assert.Equal("12 Main St", details["Address"].Value);
        Assert.Equal("T2P 1A1", details["PostalCode"].Value);
    }

    [Fact]
    public void SignUpStepTwoSaysTryLaterWhenTheSaveIsRefused()
    {
        string taken = NewEmail();
        NewUser(taken);
        // Saving step two under an already used username must be refused; the screen says to try
        // later and stays on step two.
        User_SignUp_1.username = taken;
        Do("scene User_SignUp_2", "set txtAddress 12 Main St", "click Save");
        Assert.Equal("Please try again later.", Text("msg"));
        Assert.Equal("User_SignUp_2", Scene);
        Do("click ClearAddressDetails");
        Assert.Equal("", Text("txtAddress"));
        // Back must keep the city typed on step two in the static User_SignUp_2.city.
        Do("set txtCity Banff", "click Back");
        Assert.Equal("User_SignUp_1", Scene);
        Assert.Equal("Banff", User_SignUp_2.city);
    }

    [Fact]
    public void DriverSignUpCreatesTheUserAndDriverAndKeepsThePhotos()
    {
        string email = NewEmail();
        // Steps one and two create the user; its id, read from DriverSignUp_2.UserID, must match a
        // login with the same email and password.
        Do("scene DriverSignup_1", "set txtFname Dan", "set txtLname Ray", "set txtUsername " + email, "set txtPassword pw42", "set txtPhone 4035550142", "click SignUp_Address");
        Assert.Equal("DriverSignup_2", Scene);
        Do("set txtAddress 5 Elm St", "set txtCity Calgary", "set txtState AB", "set txtCountry Canada", "set txtPostalcode T2T 2T2", "click SignUp_DriverDetails");
        Assert.Equal("DriverSignup_5", Scene);
        long user = DriverSignUp_2.UserID;
        Assert.Equal(user, Api("GetLogin?username=" + email + "&password=pw42")["ID"].AsInt);

        // A birth date that does not parse must stop Create with a message; with 1988-04-05 the
        // driver is made, and the server returns the date with a midnight time part.
        Do("set txtDOB someday", "set txtDriverLicense D-42", "set txtCarYear 2018", "set ddlCartype SUV", "click Create");
        Assert.Equal("** Invalid birth date.", Text("msg"));
        Do("set txtDOB 1988-04-05", "click Create");
        Assert.Equal("DriverSignup_Picture", Scene);
        long driver = DriverSignUp_5.DrverID;
        Assert.Equal(driver, Api("GetDriverIDByUserID?UserID=" + user)["ID"].AsInt);
        var details = Api("GetDriverDetalisByDriverID?DriverID=" + driver);
        Assert.Equal("Dan", details["FirstName"].Value);
        Assert.Equal("5 Elm St", details["Address"].Value);
        Assert.Equal("1988-04-05T00:00:00", details["DateOfBirth"].Value);
        Assert.Equal("SUV", details["CarType"].Value);

        Do("click TakeSnapshot");
        Assert.Equal("**Photo taken successfully", Text("msg"));
        // The snapshot is fetched from the server's Images/Drivers folder under the driver id;
        // Runtime.Settle is called before photo is read so the request can finish, and the image
        // must be 500 wide.
        WWW photo = new WWW(Url + "Images/Drivers/" + driver + ".jpg");
        Runtime.Settle();
        Assert.Null(photo.error);
        Assert.Equal(500, photo.texture.width);
        // With the service down, the same snapshot must fail with the retry message; ServiceUp
        // restores it so the later steps reach the server.
        ServiceDown();
        Do("click TakeSnapshot");
        Assert.Equal("**Please try again.", Text("msg"));
        ServiceUp();

        // The three document photos must be kept as PNG files under DataPath/Documents, one folder
        // each, named by driver id.
        Do("click TakeDriverLicensePhoto", "click TakeCarPhoto", "click TakeInsurancePhoto");
        foreach (string folder in new[] { "DriverLicensePhoto", "DriverCarPhoto", "DriverInsurancePhoto" })
            Assert.True(File.Exists(Path.Combine(Runtime.DataPath, "Documents", folder, driver + ".png")));
        Do("click Next");
        Assert.Equal("DriverViewTripList", Scene);
    }

    [Fact]
    public void DriverEditModeLoadsAndUpdatesTheDriver()
    {
        long user = NewUser(NewEmail(), "Gus");
        long driver = NewDriver(user);
        // Edit mode takes the driver and user ids from UpdateDriverInfos; the driver also picks a
        // trip and is selected for it, so saving the profile with GPS on must write that trip's
        // CurrentLocation.
        UpdateDriverInfos.IsEditable = 1;
        UpdateDriverInfos.DrverID = driver;
        UpdateDriverInfos.UserID = user;
        long trip = NewTrip(NewUser(NewEmail()));
        Api("GetDriverPickTrip?TripID=" + trip + "&DriverUserID=" + user);
        Api("GetUserSelectDriver?DriverID=" + driver + "&TripId=" + trip);
        Do("gps 51.0459 -114.0291", "scene DriverSignup_1");
        Assert.Equal("Gus", Text("txtFname"));
        Assert.Equal("", Text("txtPassword"));
        Do("set txtPhone 4035550200", "set txtPassword pw77", "click SignUp_Address", "set txtCity Banff", "click SignUp_DriverDetails");
        Assert.Equal("DriverSignup_5", Scene);
        // The GPS position given before the scene must reach the trip as Zoo, and the stored birth
        // date must fill txtDOB before Create.
        Assert.Equal(Zoo, Api("GetTripViewDetails?TripID=" + trip)["CurrentLocation"].Value);
        Assert.Equal("1990-02-03", Text("txtDOB"));
        Do("set txtCarYear 2021", "click Create");
        Assert.Equal("DriverSignup_Picture", Scene);
        var details = Api("GetDriverDetalisByDriverID?DriverID=" + driver);
        Assert.Equal("4035550200", details["Phone"].Value);
        Assert.Equal("Banff", details["City"].Value);
        Assert.Equal("2021", details["CarYear"].Value);
    }

    [Fact]
    public void DriverSignUpStepsThreeAndFourCreateTheDriverWithCardLocationAndStatus()
    {
        long user = NewUser(NewEmail());
        DriverSignUp_2.UserID = user;
        // CreateDriver must refuse with the same message both with no fields set and with every
        // field but the card expiry date set.
        Do("scene DriverSignUp_3", "click CreateDriver");
        Assert.Equal("**Some required fields are blenk.", Text("msg"));
        Do("set txtCreditLimit 500", "set txtDateOfBirth 1985-06-07", "set txtCreditCardNumber 4111111111111111",
            "set txtCreditCardSecurityCode 123", "set txtDriverLicense LIC-9", "click CreateDriver");
        Assert.Equal("**Some required fields are blenk.", Text("msg"));
        Do("set txtCreditCardExpireDate 2029-08", "click CreateDriver");
        Assert.Equal("DriverSignUp_4", Scene);
        // OnLocationChange must put the Tower address on the first button; ClickFr1 picks it, and
        // DriverStatus 2 is set before CreateDriver saves the driver.
        Do("set txtLocation tower", "click OnLocationChange");
        Assert.Equal(Tower, Text("btnAuFr1Text"));
        Do("click ClickFr1", "set DriverStatus 2", "click CreateDriver");
        Assert.Equal("DriverViewTripList", Scene);
        Assert.Equal(Tower, DriverSignUp_4.DriverCurrentLocation);
        Assert.Equal(DriverSignUp_4.DrverID, Api("GetDriverIDByUserID?UserID=" + user)["ID"].AsInt);
        // The stored license, status 2 and birth date are read back by the new DrverID, the date
        // again with a midnight time part.
        var details = Api("GetDriverDetalisByDriverID?DriverID=" + DriverSignUp_4.DrverID);
        Assert.Equal("LIC-9", details["DriverLicense"].Value);
        Assert.Equal(2, details["DriverStatusID"].AsInt);
        Assert.Equal("1985-06-07T00:00:00", details["DateOfBirth"].Value);
    }
}
