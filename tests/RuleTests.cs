/*
 * Checks the rules the screens rely on by calling the helpers directly: shipment prices and
 * rounding, number conversions that give zero on bad input, map lookups against the server, and
 * card checks on both checkout screens. The card cases run through the same list on each screen
 * and expect each bad card to be refused with its message and never stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: prices, conversions, map lookups and card checks.</summary>
public class RuleTests : PlayerTest
{
    [Fact]
    public void ShipmentIsThreePlusAMileRateRoundedUpToWholeDollars()
    {
        // Ten with the car type is expected to give 17, so 14 above the base of three; a distance
        // of zero gives the base alone.
        Assert.Equal(17m, ServiceHelper.CalculateShipment("car", 10, 0));
        Assert.Equal(3m, ServiceHelper.CalculateShipment("car", 0, 0.5));
        // Rounding goes up to the next whole dollar for any fraction, so 2.01 gives 3, while a
        // whole amount stays as it is.
        Assert.Equal(3m, ServiceHelper.RoundPrice(2.01m));
        Assert.Equal(5m, ServiceHelper.RoundPrice(5.00m));
        Assert.Equal(12m, ServiceHelper.RoundPrice(12m));
    }

    [Fact]
    public void ParseHelperConvertsAndGivesZeroOnBadInput()
    {
        // Kilometres are rounded up: 1250 metres give 2, exactly 1000 give 1, and text that is not
        // a number gives 0.
        Assert.Equal(2, ParseHelper.ParseToKM(1250));
        Assert.Equal(1, ParseHelper.ParseToKM(1000));
        Assert.Equal(0, ParseHelper.ParseToKM("far"));
        Assert.Equal(2600, ParseHelper.ParseToMeter(2.6));
        Assert.Equal(2600, ParseHelper.ParseToMeter("2.6"));
        Assert.Equal(2.34m, ParseHelper.ParseToDecimal(2.345m));
        // Doubles keep two places, so "1.249" becomes 1.25, and null gives 0.
        Assert.Equal(1.25, ParseHelper.ParseToDouble("1.249"));
        Assert.Equal(0, ParseHelper.ParseToDouble(null));
        Assert.Equal(12, ParseHelper.ParseToLong("12"));
        Assert.Equal(0, ParseHelper.ParseToInt32("x"));
    }

    [Fact]
    public void MapLookupsSkipBlankPlacesAndGiveNothingForFailedOnes()
    {
        Assert.Equal(3, GoogleMapHelper.GetDistanceInKMByPlace(CityHall, Zoo));
        Assert.Equal(0, GoogleMapHelper.GetDistanceInKMByPlace("", Zoo));
        Assert.Equal(0, GoogleMapHelper.GetDistanceInKMByPlace("null", Zoo));
        Assert.Equal(0, GoogleMapHelper.GetDistanceInKMByPlace(null, Zoo));
        Assert.Equal(0, GoogleMapHelper.GetDistanceInKMByPlace("Nowhere Street", Zoo));
        Assert.Equal(3, GoogleMapHelper.GetDistanceInKM("51.0453", "-114.0581", "51.0459", "-114.0291"));
        Assert.Equal("4 mins", GoogleMapHelper.GetDuration(CityHall, Zoo));
        Assert.Equal("", GoogleMapHelper.GetDuration("null", Zoo));
        // Leading spaces in the place name are expected not to change the lookup.
        Assert.Equal("51.0443", GoogleMapHelper.GetLatByPlace("  " + Tower));
        Assert.Equal("-114.0631", GoogleMapHelper.GetLonByPlace(Tower));
        Assert.Equal("", GoogleMapHelper.GetLatByPlace("Nowhere Street"));
        Assert.Empty(GoogleMapHelper.GetLocation("", "51.0485", "-114.0708"));

        // After this address change the lookups can no longer reach the server; they are expected
        // to give 0 and an empty list rather than throw.
        GoogleMapHelper.MapsUrl = "http://127.0.0.1:9/maps/api/";
        Assert.Equal(0, GoogleMapHelper.GetDistanceInKMByPlace(CityHall, Zoo));
        Assert.Empty(GoogleMapHelper.GetLocation("park", "51.0485", "-114.0708"));
    }

    /// <summary>
    /// Each row differs from a good card in one field only: a blank name, 15 digits, a two-digit
    /// code, month 13, a one-digit month or a two-digit year.
    /// </summary>
    static readonly (string[] card, string message)[] BadCards = {
        (new[] { "", "4111111111111111", "123", "08", "2029" }, "**All data are required"),
        (new[] { "Ann Lee", "411111111111111", "123", "08", "2029" }, "**Invalid card number"),
        (new[] { "Ann Lee", "4111111111111111", "12", "08", "2029" }, "**Invalid security code."),
        (new[] { "Ann Lee", "4111111111111111", "123", "13", "2029" }, "**Invalid expiration date."),
        (new[] { "Ann Lee", "4111111111111111", "123", "8", "2029" }, "**Invalid expiration date."),
        (new[] { "Ann Lee", "4111111111111111", "123", "08", "29" }, "**Invalid expiration date."),
    };

    /// <summary>Each bad card gets its message, sends nothing and is not kept.</summary>
    void CheckCards()
    {
        foreach (var bad in BadCards)
        {
            Do("set txtNameoncard " + bad.card[0], "set txtCardNumber " + bad.card[1], "set txtSecuritycode " + bad.card[2],
                "set txtExpirationMM " + bad.card[3], "set txtExpirationYYYY " + bad.card[4], "click Continue");
            Assert.Equal(bad.message, Text("msg"));
            // An empty stored card number shows the refused card was never kept.
            Assert.Equal("", PlayerPrefs.GetString("CardNumber"));
        }
    }

    [Fact]
    public void ExpressCheckoutRefusesEachBadCard()
    {
        Do("scene Paypal_Express_CheckOut");
        CheckCards();
    }

    [Fact]
    public void StoreCheckoutRefusesEachBadCard()
    {
        // Set before the scene loads, since it is a static the product list reads.
        User_StoreProductList.Storename = "Bow River Grocers";
        Do("scene User_StoreProductList");
        CheckCards();
    }
}
