/*
 * Tests the user's side of a trip after it has been asked for: notifications, the driver list and
 * driver details, trip details, rating, the package photo, payment and the trip list. Trips and
 * drivers are built through server API calls, and the statics that screens read, such as
 * CurrentUserID and the selected trip IDs, are set before each scene loads. Each test then drives
 * the screen with scripted clicks and checks the fields, the scene that follows, the URLs handed
 * to the runtime and the records read back from the server. TripWithDriver and ChooseTrip put
 * these setup steps in order, since a screen reads its statics when it loads.
 */
using System.Linq;
using Endgame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 15 to 23: a user's trip after it is asked for, its drivers, rating and payment.</summary>
public class TripTests : PlayerTest
{
    /// <summary>A user's trip with a driver signed up for it (and chosen, when chosen is true).</summary>
    static (long user, long trip, long driverUser, long driver) TripWithDriver(string driverName, bool chosen, string fare = "12.5")
    {
        // The driver gets a user account of its own, and GetDriverPickTrip signs that driver up
        // for the trip under the driver's user ID.
        long user = NewUser(NewEmail());
        long trip = NewTrip(user, fare: fare);
        long driverUser = NewUser(NewEmail(), driverName);
        long driver = NewDriver(driverUser);
        Api("GetDriverPickTrip?TripID=" + trip + "&DriverUserID=" + driverUser);
        // Only a chosen driver is selected by the user; the tests expect status 3 for a trip with
        // a signed-up driver and status 4 once one is chosen.
        if (chosen) Api("GetUserSelectDriver?DriverID=" + driver + "&TripId=" + trip);
        return (user, trip, driverUser, driver);
    }

    /// <summary>The user picks the trip in a list outside this part, then opens the select screen.</summary>
    void ChooseTrip(long user, long trip)
    {
        // The statics must be set before the scene loads, because the select screen reads them
        // when it starts.
        ServiceHelper.CurrentUserID = user;
        User_MyTrip.SelectedTripId = trip;
        Do("scene User_Trip_selectorCancel");
    }

    static Sprite SpriteOf(Image image) { return image.sprite; }

    [Fact]
    public void AUsersNotificationHandsItsTripToTheSelectScreen()
    {
        var t = TripWithDriver("Hal", false, "18.5");
        // Billing approval is turned on before the authorize call, so the trip is stored as paid
        // and the select screen later reads Paid as 1.
        DeliveryServer.Billing.Approves = true;
        Api("GetAuthorizeddotnetExpress?TripID=" + t.trip);
        ServiceHelper.CurrentUserID = t.user;
        Do("scene NotificationList");
        Assert.Equal("1", Text("txtNoteCount"));
        Assert.Equal("Hal signed up to deliver your trip " + t.trip + ".", Field<ListView>("ListView").Items.Single().Text);
        // Pressing the single notification row loads the select screen and fills its statics with
        // the trip's ID, user, fare, status and paid flag.
        Do("press ListView/0");
        Assert.Equal("User_Trip_selectorCancel", Scene);
        Assert.Equal(t.trip, User_MyTrip.SelectedTripId);
        Assert.Equal(t.trip, User_Trip_selectCancel.TripId);
        Assert.Equal(t.user, User_Trip_selectCancel.UserId);
        Assert.Equal("18.5", User_Trip_selectCancel.Fare);
        Assert.Equal(3, User_Trip_selectCancel.TripStatusID);
        Assert.Equal(1, User_Trip_selectCancel.Paid);
    }

    [Fact]
    public void ADriversNotificationOpensTheTripButtonsWithItsStatusAndDriver()
    {
        var t = TripWithDriver("Ida", true);
        // Signed in as the driver, the notification opens the driver's trip buttons with the trip,
        // its status and the driver set on DriverViewTripList.
        ServiceHelper.CurrentUserID = t.driverUser;
        ServiceHelper.CurrentDriverID = t.driver;
        Do("scene NotificationList");
        Assert.Equal("1", Text("txtNoteCount"));
        Do("press ListView/0");
        Assert.Equal("DriverTripButtons", Scene);
        Assert.Equal(t.trip, DriverViewTripList.TripID);
        Assert.Equal(4, DriverViewTripList.TripStatusID);
        Assert.Equal(t.driver, DriverViewTripList.DriverID);
    }

    [Fact]
    public void RateDriverStoresTheRatingThenReturnsToTheTrips()
    {
        var t = TripWithDriver("Ike", true);
        User_ViewTripDetails.TripID = t.trip;
        User_ViewTripDetails.DriverID = t.driver;
        User_ViewTripDetails.UserID = t.user;
        Do("scene RateDriver");
        Assert.Equal("Ike Lee", Text("txtDriver"));
        Assert.Equal("4035550123", Text("txtPhone"));
        // Rate with nothing selected is refused; of the two star clicks the later one wins, so 4
        // is stored.
        Do("click Rate");
        Assert.Equal("Please select a rate.", Text("msg"));
        Do("click ButtonRate2", "click ButtonRate4", "click Rate");
        Assert.Equal("Thank you for your rating.", Text("msg"));
        Assert.Equal(4, Api("GetDriverDetalisByDriverID?DriverID=" + t.driver)["Rating"].AsInt);
        // The return to the trip list comes after a delay, so frames are run before the scene is
        // checked; reloading RateDriver clears the earlier choice.
        Do("frames 100");
        Assert.Equal("User_MyTrip", Scene);
        Do("scene RateDriver", "click Rate");
        Assert.Equal("Please select a rate.", Text("msg"));
    }

    [Fact]
    public void TripDetailsShowTheTripMapAndDriverAndStoreALike()
    {
        var t = TripWithDriver("Jo", true);
        // The driver's location is placed at the Zoo so the screen shows a drive time to the
        // destination.
        Api("GetUpdateDriverCurrentLocation?driverID=" + t.driver + "&currentLocation=" + Zoo + "&currentLocationLat=51.0459&currentLocationLng=-114.0291");
        Upload("Images/Drivers", t.driver + ".jpg", Picture(40, 30));
        ChooseTrip(t.user, t.trip);
        Do("scene User_ViewTripDetails");
        Assert.Equal(Tower, Text("txtStart"));
        Assert.Equal(CityHall, Text("txtEnd"));
        Assert.Equal("A box", Text("txtDescription"));
        Assert.Equal("12.5", Text("txtEstimatedFare"));
        Assert.Equal("Driver selected", Text("txtStatus"));
        Assert.Equal("Jo Lee", Text("txtDriver"));
        Assert.Equal("4 MINS", Text("txtDurationToDestination"));
        Assert.Equal(638, SpriteOf(Field<Image>("ImgMap")).texture.width);
        Assert.Equal(40, SpriteOf(Field<Image>("imgDriver")).texture.width);
        Assert.False(Field<Text>("loader").enabled);
        // The like button stays hidden until the trip reaches status 8 and Refresh reloads the
        // details.
        Assert.False(Active("btnLike"));

        // Pay, call and text each hand a URL to the runtime in click order, so index 0 is the
        // payment page with the trip's amount and ID, followed by the tel: and sms: links.
        Do("click Pay", "click CallDriver", "click TextDriver");
        Assert.Contains("&amount=12.5&", Runtime.OpenedUrls[0]);
        Assert.Contains("/paypal/ipn?tripId=" + t.trip + "&", Runtime.OpenedUrls[0]);
        Assert.Equal(new[] { "tel:4035550123", "sms:4035550123" }, Runtime.OpenedUrls.Skip(1));

        Do("click Satelite", "click ZoonIn", "click ZoonOut");
        Assert.Equal(FontStyle.Bold, Field<Text>("txtbtnSatelite").fontStyle);
        Api("GetUpdateTripByUserID?UserID=" + t.user + "&TripID=" + t.trip + "&TripStatusID=8");
        Do("click Refresh");
        Assert.True(Active("btnLike"));
        // Like stores a driver rate of 5 and swaps the button sprite; dislike replaces it with 1.
        Do("click LikeTrip");
        Assert.Equal("lkresult", Field<Button>("btnLike").image.sprite.name);
        Assert.Equal(5, Api("GetTripViewDetails?TripID=" + t.trip)["DriverRate"].AsInt);
        Do("click DisLikeTrip");
        Assert.Equal(1, Api("GetTripViewDetails?TripID=" + t.trip)["DriverRate"].AsInt);
        Do("click RateDriver");
        Assert.Equal("RateDriver", Scene);
    }

    [Fact]
    public void PaymentOptionOpensThePaymentPageForAnUnpaidTripOnly()
    {
        var t = TripWithDriver("Kay", true);
        ChooseTrip(t.user, t.trip);
        // For an unpaid trip Paypal opens the payment page and returns to the trip list, while
        // ExpressCredit and Back go to their own scenes.
        Do("scene PaymentOption", "click Paypal");
        Assert.Equal(Url + "paypal/index?tripid=" + t.trip, Runtime.OpenedUrls.Single());
        Assert.Equal("User_MyTrip", Scene);
        Do("scene PaymentOption", "click ExpressCredit");
        Assert.Equal("Paypal_Express_CheckOut", Scene);
        Do("scene PaymentOption", "click Back");
        Assert.Equal("User_Trip_selectorCancel", Scene);
        DeliveryServer.Billing.Approves = true;
        Api("GetAuthorizeddotnetExpress?TripID=" + t.trip);
        ChooseTrip(t.user, t.trip);
        // After the trip is marked paid, Paypal opens nothing more, so the list still holds the
        // first URL, and the screen stays put.
        Do("scene PaymentOption", "click Paypal");
        Assert.Single(Runtime.OpenedUrls);
        Assert.Equal("PaymentOption", Scene);
    }

    [Fact]
    public void ExpressCheckoutKeepsTheNameButNotTheCardNumberAndShowsTheDecline()
    {
        var t = TripWithDriver("Lee", true, "20");
        ChooseTrip(t.user, t.trip);
        // LastScene is set before the checkout loads; the screen reads its fare from the chosen
        // trip.
        PlayerPrefs.SetString("LastScene", "PaymentOption");
        Do("scene Paypal_Express_CheckOut");
        Assert.Equal("Total: $ 20", Text("Fare"));
        Do("set txtNameoncard Ann Lee", "set txtCardNumber 4111111111111111", "set txtSecuritycode 123", "set txtExpirationMM 08", "set txtExpirationYYYY 2029", "click Continue");
        // Billing does not approve by default, so the card is declined; the name on card is kept,
        // while the card number and CVV are not, so both read back empty and the trip stays
        // unpaid.
        Assert.Equal("The card was declined: payments are not taken here.", Text("msg"));
        Assert.Equal("Ann Lee", PlayerPrefs.GetString("NameOnCard"));
        Assert.Equal("", PlayerPrefs.GetString("CardNumber") + PlayerPrefs.GetString("CVV"));
        Assert.Equal(0, Api("GetTripDetailsByTripID?TripID=" + t.trip)["Paid"].AsInt);
        // After leaving and reopening, the expiry year is still filled in, but the card number and
        // code must be typed again before the approved retry marks the trip paid.
        Do("click Back", "scene Paypal_Express_CheckOut");
        Assert.Equal("2029", Text("txtExpirationYYYY"));

        DeliveryServer.Billing.Approves = true;
        Do("set txtCardNumber 4111111111111111", "set txtSecuritycode 123", "click Continue");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(1, Api("GetTripDetailsByTripID?TripID=" + t.trip)["Paid"].AsInt);
    }

    [Fact]
    public void DriverDetailShowsTheDriverAndSelectsThemForTheTrip()
    {
        string email = NewEmail();
        long user = NewUser(NewEmail());
        long trip = NewTrip(user);
        long driverUser = NewUser(email, "Mo");
        long driver = NewDriver(driverUser);
        Api("GetDriverPickTrip?TripID=" + trip + "&DriverUserID=" + driverUser);
        // A rating of 4 is stored for the driver beforehand so the detail screen shows it in
        // txtRate.
        Api("GetRateDriverByUser?TripID=" + trip + "&UserID=" + user + "&DriverID=" + driver + "&Rate=4&Remarks=");
        Upload("Images/Drivers", driver + ".jpg", Picture(30, 30));
        Upload("Images/Cars", driver + ".jpg", Picture(60, 20));
        // The detail scene reads the driver and trip from these statics; SelectDriver stores this
        // driver on the trip and returns to the list.
        User_MyDetails.Selected_DriverID = driver;
        User_MyDetails.TripId = trip;
        Do("scene User_SeeDriverDetail_Select");
        Assert.Equal("Mo Lee", Text("txtDriver"));
        Assert.Equal("4035550123", Text("txtPhone"));
        Assert.Equal(email, Text("txtEmail"));
        Assert.Equal("4", Text("txtRate"));
        Assert.Equal(30, SpriteOf(Field<Image>("imgDriver")).texture.width);
        Assert.Equal(60, SpriteOf(Field<Image>("imgCar")).texture.width);
        Assert.False(Active("ImgCarLoading"));
        Do("click SelectDriver");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(driver, Api("GetTripViewDetails?TripID=" + trip)["DriverID"].AsInt);
        Do("scene User_SeeDriverDetail_Select", "click UserSetting");
        Assert.Equal("UserDetailsInfo", Scene);
    }

    [Fact]
    public void SeePackageShowsThePhotoForTheTripsStatusOrHidesTheLoader()
    {
        long user = NewUser(NewEmail());
        long trip = NewTrip(user);
        // A new trip's status shows the photo uploaded to the first-image folder; once the trip is
        // at status 8 no sprite is set, and in both cases the loader is turned off.
        Upload("Images/Trip/1stImage", trip + ".jpg", Picture(20, 10));
        ChooseTrip(user, trip);
        Do("scene User_SeePackage");
        Assert.Equal(20, SpriteOf(Field<Image>("imgPackage")).texture.width);
        Assert.False(Field<Image>("imgLoader").enabled);

        Api("GetUpdateTripByUserID?UserID=" + user + "&TripID=" + trip + "&TripStatusID=8");
        ChooseTrip(user, trip);
        Do("scene User_SeePackage");
        Assert.Null(Field<Image>("imgPackage").sprite);
        Assert.False(Field<Image>("imgLoader").enabled);
        Do("click Back");
        Assert.Equal("User_Trip_selectorCancel", Scene);
    }

    [Fact]
    public void SignedDriversListEachDriverAndYesOrNoDecides()
    {
        var t = TripWithDriver("Ned", false);
        long otherUser = NewUser(NewEmail(), "Oz");
        long other = NewDriver(otherUser);
        Api("GetDriverPickTrip?TripID=" + t.trip + "&DriverUserID=" + otherUser);
        Upload("Images/Drivers", t.driver + ".jpg", Picture(30, 30));
        Upload("Images/Cars", t.driver + ".jpg", Picture(60, 20));
        User_MyTrip.SelectedTripId = t.trip;
        User_MyTrip.UserID = t.user;
        Do("scene User_Signed_Drivers");
        // Rows follow sign-up order; a driver with no rating shows Rate:0/5, and the driver and
        // car photos load into each row.
        ctrl_Driver[] rows = Rows("Panel").Select(r => r.GetComponent<ctrl_Driver>()).ToArray();
        Assert.Equal(new[] { "Ned Lee", "Oz Lee" }, rows.Select(r => r.name.text));
        Assert.Equal("Rate:0/5", rows[0].Rate.text);
        Assert.Equal(30, rows[0].DriverImage.sprite.texture.width);
        Assert.Equal(60, rows[0].carImage.sprite.texture.width);

        // NO on the second row removes only that driver and stays on the screen; YES on the
        // remaining row selects that driver for the trip.
        Do("press Panel/1/btnNO");
        Assert.Equal("User_Signed_Drivers", Scene);
        Assert.Equal(new[] { t.driver }, Rows("Panel").Select(r => r.GetComponent<ctrl_Driver>().DriverID));
        Do("press Panel/0/btnYES");
        Assert.Equal("User_MyTrip", Scene);
        Assert.Equal(t.driver, Api("GetTripViewDetails?TripID=" + t.trip)["DriverID"].AsInt);
    }

    [Fact]
    public void TheTripListShowsUser10228sTripsAndARowHandsItsTripOn()
    {
        // The list scene shows user 10228's trips, so the expected row count is read from the
        // server, since that user may hold other trips too.
        NewTrip(10228, fare: "12.5");
        long multi = NewTrip(10228, Tower, CityHall + "|" + Zoo, "30");
        DeliveryServer.Billing.Approves = true;
        Api("GetAuthorizeddotnetExpress?TripID=" + multi);
        int count = Api("GetUserTrip?UserID=10228").Count;
        Do("scene test_scene_scrollview");
        var rows = Rows("Panel");
        Assert.Equal(count, rows.Count);
        // The multi-stop trip, paid through the authorize call, shows as the first row with the
        // paid sprite, and the unpaid 12.5 trip comes next.
        Assert.Equal("PaidCheck", rows[0].GetComponent<ctl_UserTripItem>().imgPaid.sprite.name);
        Assert.Equal("UnPaidCircle", rows[1].GetComponent<ctl_UserTripItem>().imgPaid.sprite.name);
        string first = rows[0].GetComponent<ctl_UserTripItem>().txtItemContent.text;
        // Row text puts the fare and description, the status text, then From and To, with each
        // stop after the first on its own line where EndPoint had "|".
        Assert.Equal("$30 A box\nWaiting for You To Confirm\nFrom: " + Tower + "\nTo: " + CityHall + "\n" + Zoo, first);
        Do("press Panel/0/btnGo");
        Assert.Equal("User_Trip_selectorCancel", Scene);
        Assert.Equal(multi, User_MyTrip.SelectedTripId);
        Assert.Equal(multi, User_Trip_selectCancel.TripId);
        Assert.Equal("30", User_Trip_selectCancel.Fare);
    }
}
