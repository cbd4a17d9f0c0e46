/*
 * Checks the start of the program by advancing frames and reading stored preferences: the intro's
 * trip count, its default or GPS-fed position, and the move to the first scene. It then checks
 * that the first scene restores a stored login and routes each button to its screen or link. Frame
 * counts bracket each timed step, with one check just before and one just after.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1, 2 and 7: the start of the program and the start screen's navigation.</summary>
public class StartTests : PlayerTest
{
    [Fact]
    public void IntroShowsTheTripCountKeepsTheDefaultPositionThenOpensFirstScene()
    {
        int trips = Api("GetTripStatusCount")["Count"].AsInt;
        // After 60 frames the count is shown and GPS is off, so the default latitude is kept; 300
        // more frames are needed before the intro gives way.
        Do("scene Intro", "frames 60");
        Assert.Equal(trips + " record found", Text("DatabaseStatus"));
        Assert.Equal("51.0486", PlayerPrefs.GetString("CurrentLocationLat"));
        Assert.Equal("Intro", Scene);
        Do("frames 300");
        Assert.Equal("FirstScene", Scene);
    }

    [Fact]
    public void IntroKeepsTheGpsFixEveryThreeSeconds()
    {
        Do("gps 51.1 -114.2", "scene Intro");
        Assert.Equal("51.1", PlayerPrefs.GetString("CurrentLocationLat"));
        // The new fix is not taken after 100 frames but is after 190 in all, bracketing the three
        // seconds.
        Do("gps 51.2 -114.3", "frames 100");
        Assert.Equal("51.1", PlayerPrefs.GetString("CurrentLocationLat"));
        Do("frames 90");
        Assert.Equal("51.2", PlayerPrefs.GetString("CurrentLocationLat"));
        Assert.Equal("-114.3", PlayerPrefs.GetString("CurrentLocationLon"));
    }

    [Fact]
    public void FirstSceneRestoresTheStoredLoginAndSendsADriverOnAfterOneSecond()
    {
        PlayerPrefs.SetInt("AppCurrentUserID", 1234);
        PlayerPrefs.SetString("AppCurrentUserEmail", "ann@mail.example");
        PlayerPrefs.SetInt("AppCurrentDriverID", 77);
        Do("scene FirstScene");
        Assert.Equal(1234, ServiceHelper.CurrentUserID);
        Assert.Equal(77, ServiceHelper.CurrentDriverID);
        Assert.Equal("ann@mail.example", ServiceHelper.CurrentUserEmail);
        // The move happens between frames 50 and 65, bracketing the one second.
        Do("frames 50");
        Assert.Equal("FirstScene", Scene);
        Do("frames 15");
        Assert.Equal("DriverViewTripList", Scene);
    }

    [Fact]
    public void FirstSceneKeepsAStoredUserWhoIsNoDriver()
    {
        PlayerPrefs.SetInt("AppCurrentUserID", 1234);
        Do("scene FirstScene", "frames 120");
        Assert.Equal("FirstScene", Scene);
        Assert.Equal(0, ServiceHelper.CurrentDriverID);
    }

    [Fact]
    public void LoginRoutesByTheStoredLoginAndTheOtherButtonsOpenTheirScreens()
    {
        Do("scene FirstScene", "click GoToLogin");
        Assert.Equal("Login", Scene);
        Do("scene FirstScene", "click GoToShopping");
        Assert.Equal("User_StoreList", Scene);
        Do("click BackToMenu", "click StartOver");
        Assert.Equal("FirstScene", Scene);
        Do("click DriverSignUp", "click DriverWithUs", "click ListMyStore");
        Assert.Equal(new[] { "http://www.rideapp.example/Drivers/signup", "http://www.rideapp.example/Drivers/signup", "http://www.rideapp.example/Users/BusinessSignUp" },
            Runtime.OpenedUrls.ToArray());

        // Login routes by what is stored: nothing goes to Login, a user ID alone to User_MyTrip,
        // and a user with a driver ID to DriverViewTripList.
        Do("click Login");
        Assert.Equal("Login", Scene);
        PlayerPrefs.SetInt("AppCurrentUserID", 1234);
        Do("scene FirstScene", "click Login");
        Assert.Equal("User_MyTrip", Scene);
        PlayerPrefs.SetInt("AppCurrentDriverID", 77);
        Do("scene FirstScene", "click Login");
        Assert.Equal("DriverViewTripList", Scene);
    }
}
