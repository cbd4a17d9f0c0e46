/*
 * Walks the shopping flow through player commands: the list of nearby stores paged in nearest
 * first, a store's product list, the cart with its quantities and totals, the delivery address,
 * login or registration, and the card step. The store list hands the chosen store to the product
 * screen through its static fields, which OpenGrocer sets directly for the later tests. Orders are
 * checked by reading the user's trips back from the server, and ServiceDown and ServiceUp show
 * what a screen does when the service stops answering.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 24 and 25: the stores near the user, a store's products, the cart and the order.</summary>
public class StoreTests : PlayerTest
{
    [Fact]
    public void StoresLoadPageByPageNearestFirstAndOneOpensItsProducts()
    {
        Do("scene User_StoreList");
        Assert.Equal(5, Rows("Panel").Count);
        User_StoreList list = (User_StoreList)Runtime.Scene;
        // Search is called twice while the first five rows are loading; the typed text is not
        // searched until the button is clicked, so after 240 frames all 12 stores are expected.
        list.Search();
        list.Search();
        Do("set txtSearch pharmacy", "frames 240");
        var rows = Rows("Panel").Select(r => r.GetComponent<ctl_StoreItem>()).ToList();
        Assert.Equal(12, rows.Count);
        Assert.Equal("Loading Completed", Text("txtLoading"));
        // Stripping " KM" leaves whole kilometres, which must already be in ascending order.
        int[] km = rows.Select(r => int.Parse(r.btnDistanceText.text.Replace(" KM", ""))).ToArray();
        Assert.Equal(km.OrderBy(k => k), km);
        ctl_StoreItem pharmacy = rows.Single(r => r.BusinessName == "Stephen Ave Pharmacy");
        Assert.Equal("   Stephen Ave Pharmacy     221 8 Ave SW   ", pharmacy.btnGoText.text);
        Assert.Equal("PharmacyPicture", pharmacy.btnGo.image.sprite.name);

        Do("set txtSearch pharmacy", "click Search", "frames 120");
        Assert.Equal(new[] { "Stephen Ave Pharmacy" }, Rows("Panel").Select(r => r.GetComponent<ctl_StoreItem>().BusinessName));
        Do("press Panel/0/btnGo");
        Assert.Equal("User_StoreProductList", Scene);
        Assert.Equal(2, User_StoreProductList.StoreID);
        Assert.Equal("4035550101", User_StoreProductList.StorenameNumber);
        Do("scene User_StoreList", "click BackToMenu");
        Assert.Equal("FirstScene", Scene);
    }

    /// <summary>
    /// Sets the three statics the product screen reads, then gives it 180 frames to load its
    /// products.
    /// </summary>
    void OpenGrocer()
    {
        User_StoreProductList.StoreID = 1;
        User_StoreProductList.Storename = "Bow River Grocers";
        User_StoreProductList.StorenameNumber = "4035550100";
        Do("scene User_StoreProductList", "frames 180");
    }

    void ShipToCityHall()
    {
        // Typing part of an address and asking for suggestions puts the full address in the first
        // suggestion, which ClickFr1 then picks.
        Do("click Checkout", "set txtAddress city hall", "click OnAddressTextChange");
        Assert.Equal(CityHall, Text("btnAuFr1Text"));
        Do("click ClickFr1", "click Next");
    }

    [Fact]
    public void TheCartIsTotalledShippedAndOrderedThenTheCardIsDeclined()
    {
        string email = NewEmail();
        long user = NewUser(email);
        OpenGrocer();
        Assert.Equal(7, Rows("Panel").Count);
        Assert.Equal("Loading Completed", Text("txtLoading"));
        Do("click Checkout");
        Assert.Equal("No item is added to cart.", Text("txtAlert"));
        Assert.True(Active("PnlAlert"));
        Do("click AlertOK");

        Do("press Panel/0/btnGo");
        Assert.True(Active("pnlAddtocart"));
        Assert.Equal("Apples 1 kg", Text("txtProductName"));
        Do("click AddQty", "click AddQty", "click MinusQty");
        // Two clicks up and one down leave two items: 2 × 4.99 = 9.98.
        Assert.Equal("9.98", Text("txtTotalPrice"));
        Do("click AddToCart", "press Panel/1/btnGo", "click AddToCart");
        // Adding one more product at 3.49 gives the cart 9.98 + 3.49 = 13.47.
        Assert.Equal("Check Out \n$13.47", Text("btnCartText"));
        Assert.False(Active("pnlAddtocart"));

        ShipToCityHall();
        Do("set txtMoreComment Back door | ring twice");
        int shipping = Night ? 15 : 5;
        // The 13.47 cart becomes 15 on the GST-inclusive line; shipping is 5 by day and three
        // times that at night, so the total is $20 by day and $30 by night.
        Assert.Equal("(GST inclusive total + Shipping)=(15+" + shipping + ") = $" + (15 + shipping), Text("txtPaymentDetails"));
        Assert.Equal(new[] { "2 X $4.99", "1 X $3.49" }, Rows("pnlCartItemScroll").Select(r => r.GetComponent<ctl_CartItem>().txtQty.text));
        Do("click Next_Cart");
        Assert.True(Active("PnlLogin"));
        Do("set txtEmail " + email, "set txtPassword secret1", "click Login");
        Assert.True(Active("PnlCheckoutPayment"));
        Assert.Equal("Total: $ " + (15 + shipping), Text("EstimatedFare"));
        var order = Api("GetUserTrip?UserID=" + user)[0];
        // The comment's bar turns into three spaces, and the item list follows the comment with no
        // space, as "name X quantity" joined by commas.
        Assert.Equal("Purchase and deliver from Bow River Grocers   Back door   ring twiceApples 1 kg X 2, Bread X 1", order["GoodDescription"].Value);
        Assert.Equal("118 8 Ave SW T2P 1B3 Calgary AB Canada", order["StartPoint"].Value);
        Assert.Equal(CityHall, order["EndPoint"].Value);

        Do("set txtNameoncard Ann Lee", "set txtCardNumber 4111111111111111", "set txtSecuritycode 123", "set txtExpirationMM 08", "set txtExpirationYYYY 2029", "click Continue");
        Assert.Equal("The card was declined: payments are not taken here.", Text("msg"));
        Assert.Equal("", PlayerPrefs.GetString("CardNumber") + PlayerPrefs.GetString("CVV"));
        Assert.Equal(0, order["Paid"].AsInt);
        Do("click CallStore");
        Assert.Equal("tel:4035550100", Runtime.OpenedUrls.Single());
    }

    [Fact]
    public void AFirstTimeBuyerRegistersAndTheOrderIsSavedForThem()
    {
        string email = NewEmail();
        OpenGrocer();
        Do("set txtSearch coffee", "click Search");
        Do("press Panel/0/btnGo", "click AddToCart");
        Do("click Checkout", "set txtAddress " + CityHall, "click Next");
        Do("click Next_Cart", "click FirstTime");
        Assert.True(Active("pnlRegistration"));
        Do("set txtFname Pat", "set txtLname Ng", "set txtUsername " + email, "set txtPasswordReg pw77", "set txtPasswordConfirm pw77", "set txtPhone 4035550555");
        // With the service down, registration must show its retry message and hide the loading
        // cover so the screen stays usable.
        ServiceDown();
        Do("click UserRegistration");
        Assert.Equal("Please try again later.", Text("msgReg"));
        Assert.False(Active("imgLoaderCoverOverAll"));
        ServiceUp();
        Do("click UserRegistration");
        Assert.True(Active("PnlCheckoutPayment"));
        long user = Api("GetLogin?username=" + email + "&password=pw77")["ID"].AsInt;
        Assert.Equal(user, ServiceHelper.CurrentUserID);
        var order = Api("GetUserTrip?UserID=" + user)[0];
        Assert.Contains("Coffee X 1", order["GoodDescription"].Value);
        Assert.Equal(CityHall, order["EndPoint"].Value);
    }

    [Fact]
    public void AnOrderRetriedAfterNoReplySendsEachItemOnce()
    {
        ServiceHelper.CurrentUserID = NewUser(NewEmail());
        OpenGrocer();
        Do("press Panel/0/btnGo", "click AddToCart");
        ShipToCityHall();
        ServiceDown();
        // Saving fails with the service down, so the payment panel does not appear; the direct
        // SaveOrder then retries.
        Do("click Next_Cart");
        Assert.False(Active("PnlCheckoutPayment"));
        ServiceUp();
        ((User_StoreProductList)Runtime.Scene).SaveOrder();
        // A single entry for the apples shows the failed first attempt left no duplicate item
        // behind.
        Assert.Equal("1,Apples 1 kg,4.99,0,1", ServiceHelper.OrderChild);
    }
}
