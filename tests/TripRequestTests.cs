/*
 * Drives the start screen (FirstScene) and the pricing screen (SecondScene) through scripted
 * steps. It checks the visible fields, the static trip state left on FirstScene and ServiceHelper,
 * and the trips the server stores. Each test loads its scene itself, so statics set by one step
 * are what the next scene or API call reads. Fare turns a daytime amount into the shown price
 * text, tripling it when Night is set. The band test sets distance, discount and landfill before
 * reloading SecondScene, so the price is worked out again from those values.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 3 to 6 and 8: a trip asked for on the start screen, then priced and sent.</summary>
public class TripRequestTests : PlayerTest
{
    const string Prince = "Prince's Island Park, 698 Eau Claire Ave SW, Calgary, AB";
    const string Stampede = "Stampede Park, 1410 Olympic Way SE, Calgary, AB";

    [Fact]
    public void AddressButtonsOpenThePanelWithTheReverseGeocodedFix()
    {
        // A GPS fix is set before the scene loads; the test expects the address buttons to fill
        // the fields from that fix, so both fields show Tower.
        Do("gps 51.0443 -114.0631", "scene FirstScene", "click PickUpFromCurrentAddress");
        Assert.True(Active("PanAddress"));
        Assert.False(Active("PanDelivryType"));
        Assert.Equal(Tower, Text("txtFrom"));
        Do("click DeliveryToCurrentAddress");
        Assert.Equal(Tower, Text("txtTo"));

        // The scene is reloaded between buttons so each starts from a fresh panel; RideShare sets
        // the flag to 1 and DeliveryToAnywhere sets it back to 0.
        Do("scene FirstScene", "click RideShare");
        Assert.True(Active("PanAddress"));
        Assert.Equal(1, ServiceHelper.IsRideShare);
        Do("scene FirstScene", "click DeliveryToAnywhere");
        Assert.True(Active("PanAddress"));
        Assert.Equal(0, ServiceHelper.IsRideShare);
    }

    [Fact]
    public void LandFillPutsTheNearestLandfillIntoToAndMarksTheTrip()
    {
        // With this fix the To field is expected to hold the named landfill, and IsLandFill is set
        // to 1 so the fare later adds its landfill charge.
        Do("gps 51.02 -113.95", "scene FirstScene", "click LandFill");
        Assert.True(Active("PanAddress"));
        Assert.Equal("East Calgary Landfill, 3801 68 St SE, Calgary, AB", Text("txtTo"));
        Assert.Equal(1, ServiceHelper.IsLandFill);
    }

    [Fact]
    public void WithTheGpsOffTheAddressButtonsSayItIsNotAvailable()
    {
        // No gps step comes before this, so both buttons report the missing fix and leave their
        // fields empty.
        Do("scene FirstScene", "click PickUpFromCurrentAddress");
        Assert.Equal("GPS not available", Text("msg"));
        Assert.Equal("", Text("txtFrom"));
        Do("scene FirstScene", "click LandFill");
        Assert.Equal("GPS not available", Text("msg"));
        Assert.Equal("", Text("txtTo"));
    }

    [Fact]
    public void SuggestionsHoldTheTypedTextNearestFirstAndAClickTakesOne()
    {
        // Typing PARK yields three suggestions with the parks in this order, since the fourth
        // button stays hidden; clicking the second copies its text into the field, then hides and
        // clears every suggestion button.
        Do("scene FirstScene", "set txtFrom PARK", "click OnFromTextChange");
        Assert.Equal(Prince, Text("btnAuFr1Text"));
        Assert.Equal(Stampede, Text("btnAuFr2Text"));
        Assert.True(Active("btnAuFr3"));
        Assert.False(Active("btnAuFr4"));
        Do("click ClickFr2");
        Assert.Equal(Stampede, Text("txtFrom"));
        Assert.False(Active("btnAuFr1"));
        Assert.Equal("", Text("btnAuFr1Text"));

        Do("set txtTo calgary", "click OnToTextChange");
        Assert.True(Active("btnAuTo5"));
        Assert.Contains("Calgary", Text("btnAuTo5Text"));
        Do("click ClickTo5");
        Assert.Contains("Calgary", Text("txtTo"));
        Assert.False(Active("btnAuTo5"));
    }

    [Fact]
    public void StopsMakeOneRowEachCutAt27AndCancelRemovesOne()
    {
        // A stop's button text is cut at 27 characters and followed by four dots ("City Hall, 800
        // Macleod Trai...."), while FullDest keeps the whole address; adding a stop empties txtTo
        // for the next one.
        Do("scene FirstScene", "set txtTo " + CityHall, "click AddMoreDestination", "set txtTo Zoo", "click AddMoreDestination");
        Assert.Equal(new[] { "City Hall, 800 Macleod Trai....", "Zoo" }, Rows("Panel").Select(r => r.GetComponent<ctl_dest>().buttonText.text));
        Assert.Equal("", Text("txtTo"));
        Assert.True(Active("ScrollView"));
        // Cancel on row 0 removes that row, and the scroll view hides once no rows remain.
        Do("press Panel/0/cancel");
        Assert.Equal(new[] { "Zoo" }, Rows("Panel").Select(r => r.GetComponent<ctl_dest>().FullDest));
        Do("press Panel/0/cancel");
        Assert.Empty(Rows("Panel"));
        Assert.False(Active("ScrollView"));
    }

    [Fact]
    public void PostRequestCreatesTheTripWithItsMeasuredDistance()
    {
        Do("scene FirstScene", "set txtFrom " + Tower, "set txtTo " + CityHall, "click PostRequest");
        Assert.Equal("User_NearBy_Drivers", Scene);
        // A one-leg trip from Tower to CityHall is measured as 1, and the stored trip carries the
        // same distance.
        Assert.Equal(1, FirstScene.distance);
        long user = NewUser(NewEmail());
        // The trip is read back through a fresh user: this call with the user's ID and status 1 is
        // what lets GetUserTrip return it as that user's first entry.
        Api("GetUpdateTripByUserID?UserID=" + user + "&TripID=" + FirstScene.TripID + "&TripStatusID=1");
        var trip = Api("GetUserTrip?UserID=" + user)[0];
        Assert.Equal(Tower, trip["StartPoint"].Value);
        Assert.Equal(CityHall, trip["EndPoint"].Value);
        Assert.Equal(1, trip["Distance"].AsInt);
    }

    [Fact]
    public void AMultiStopTripSumsItsLegsAndJoinsItsStops()
    {
        // With the service down the post fails with a retry message and the loader image is turned
        // off; after ServiceUp the same filled form posts on a second click.
        ServiceDown();
        Do("scene FirstScene", "set txtFrom " + Tower, "set txtTo " + CityHall, "click AddMoreDestination", "set txtTo " + Zoo, "click AddMoreDestination", "click PostRequest");
        Assert.Equal("Please try again later.", Text("msg"));
        Assert.False(Field<Image>("imgLoader").enabled);
        ServiceUp();
        Do("click PostRequest");
        Assert.Equal("User_NearBy_Drivers", Scene);
        // Stops are joined with "|" into EndPoint, and the distance sums the legs: 1 for Tower to
        // CityHall plus 3 for CityHall to Zoo.
        Assert.Equal(CityHall + "|" + Zoo, FirstScene.EndPoint);
        Assert.Equal(1 + 3, FirstScene.distance);
    }

    [Fact]
    public void PostRequestRefusesBlankAndUnknownPlaces()
    {
        // The trip count is read first so the last assert can show that neither refused post
        // created a trip.
        int trips = Api("GetTripStatusCount")["Count"].AsInt;
        Do("scene FirstScene", "set txtFrom " + Tower, "click PostRequest");
        Assert.Equal("From and To location can not be blank.", Text("msg"));
        Do("set txtTo Nowhere Street", "click PostRequest");
        Assert.Equal("Please check locations", Text("msg"));
        Assert.Equal("FirstScene", Scene);
        Assert.Equal(trips, Api("GetTripStatusCount")["Count"].AsInt);
    }

    /// <summary>
    /// Convert.ToInt32 rounds the decimal to the nearest whole number, for example 3 * 0.65 + 3 =
    /// 4.95 gives "$ 5" by day and 14.85 gives "$ 15" at night.
    /// </summary>
    static string Fare(decimal day) { return "$ " + Convert.ToInt32(Night ? day * 3 : day); }

    [Fact]
    public void SecondScenePricesTheVehicleAndSendsTheTrip()
    {
        long user = NewUser(NewEmail());
        Do("scene FirstScene", "set txtFrom " + Tower, "set txtTo " + Zoo, "click PostRequest", "scene SecondScene");
        long trip = FirstScene.TripID;
        // The Tower to Zoo trip has distance 3; a car costs 3 * 0.65 + 3, and an SUV scales the
        // distance by 1.2.
        Assert.Equal(Fare(3 * 0.65m + 3), Text("txtEstimateFare"));
        Do("click SelectSUV");
        Assert.Equal(Fare(3 * 1.2m * 0.65m + 3), Text("txtEstimateFare"));
        Assert.True(Active("btnSUVSelected"));
        Assert.False(Active("btnCarSelected"));

        // Posting with no description is refused, opens the description panel and stays on
        // SecondScene.
        Do("click PostRequest");
        Assert.Equal("Need Description", Text("msg"));
        Assert.True(Active("PanDescription"));
        Assert.Equal("SecondScene", Scene);

        // The current user is set so the sent trip belongs to this user; it is reset to 0
        // afterwards so the Login button leads to the Login scene.
        ServiceHelper.CurrentUserID = user;
        Do("click CloseDescription", "set txtDescription A lamp & shade", "click PostRequest");
        Assert.Equal("User_Upload_PackagePhoto", Scene);
        var sent = Api("GetUserTrip?UserID=" + user)[0];
        Assert.Equal(trip, sent["TripID"].AsInt);
        // The sent description is prefixed with the chosen vehicle, and FirstScene.TripID is
        // cleared to 0 once the trip has been sent.
        Assert.Equal("(Need suv) for A lamp & shade", sent["GoodDescription"].Value);
        Assert.Equal((3 * 1.2m * 0.65m + 3) * (Night ? 3 : 1), decimal.Parse(sent["EstimatedFare"].Value));
        Assert.Equal(0, FirstScene.TripID);
        ServiceHelper.CurrentUserID = 0;
        Do("scene SecondScene", "click Login");
        Assert.Equal("Login", Scene);
        Do("scene SecondScene", "click Restart");
        Assert.Equal("FirstScene", Scene);
    }

    [Fact]
    public void TheFareFollowsDistanceBandsVehicleLandfillAndDiscount()
    {
        // The statics are set before SecondScene loads so the shown fare is worked out from them.
        string FareFor(double distance, string select, int landfill = 0, double discount = 0)
        {
            FirstScene.distance = distance;
            FirstScene.discountrate = discount;
            ServiceHelper.IsLandFill = landfill;
            Do("scene SecondScene", "click " + select);
            return Text("txtEstimateFare");
        }
        Assert.Equal(Fare(50 * 0.65m + 3), FareFor(50, "SelectCar"));
        // Distance 300 is billed as 86: 86 * 0.65 + 3 = 58.9, shown as "$ 59" by day.
        Assert.Equal(Fare(86 * 0.65m + 3), FareFor(300, "SelectCar"));
        Assert.Equal(Fare(150 * 0.65m + 3), FareFor(700, "SelectCar"));
        Assert.Equal(Fare(82 * 3 * 0.65m + 3), FareFor(100, "SelectTowTruck"));
        Assert.Equal(Fare(80 * 2.5m * 0.65m + 3), FareFor(80, "SelectMovingTruck"));
        Assert.Equal(Fare(1 * 0.65m + 3), FareFor(300, "SelectBicycle"));
        // Landfill adds 30 before the rate and a 0.1 discount multiplies by 0.9: ((86 * 1.2 + 30)
        // * 0.65 + 3) * 0.9 = 80.622, shown as "$ 81".
        Assert.Equal(Fare(((86 * 1.2m + 30) * 0.65m + 3) * 0.9m), FareFor(300, "SelectSUV", 1, 0.1));
    }
}
