/*
 * Runs one store's shopping screen. It pages the store's products into a scrolling list, lets the
 * user pick quantities into an in-memory cart, and then walks a chain of panels for delivery
 * address, quote, login or registration, order save and card payment. LoadData is polled each
 * second from Start and appends one page of products per reply until a page limit is reached;
 * Search restarts that paging. The checkout path is Checkout, Next, Next_Cart, then SaveOrder
 * (directly or after Login or UserRegistration), then Continue, and each step reads fields filled
 * by the one before, such as the totals and coordinates from Next and TripID from SaveOrder.
 * iCtlNo is the shared row counter for both the product list and the cart list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

public class User_StoreProductList : MonoBehaviour
{
    /// <summary>
    /// Static store context read by Start, CallStore, the product and address requests and
    /// SaveOrder; Storename must be non-null before Start runs because its Length is read there.
    /// </summary>
    public static long StoreID ;
    public static string Storename;
    public static string StorenameNumber;

    /// <summary>
    /// Delivery destination text. Previous, Next and the suggestion clicks set it from the address
    /// field, and Checkout and Previous_Cart use it to refill that field.
    /// </summary>
    string ShippingAdressTo = string.Empty;
    /// <summary>
    /// ShippingAdressFrom and the two Fr coordinates come from the store address reply in Next and
    /// are written into the trip record by SaveOrder.
    /// </summary>
    string ShippingAdressFrom = string.Empty;
    string ShipmentFrLat = string.Empty;
    string ShipmentFrLng = string.Empty;
    decimal GST = .1m;

    /// <summary>
    /// Next product page to request, starting at 1. It advances only when a reply for the current
    /// page and search text arrives.
    /// </summary>
    int itemcount = 1;
    /// <summary>
    /// Scroll content that product rows are parented to; LoadData grows its height as rows are
    /// added.
    /// </summary>
    public GameObject Panel;
    public GameObject ctl_StoreProductItem;

    public Text txtLoading;
    public Image LoaderImage;
    public GameObject imgLoader;
    public GameObject imgLogo;

    public Text btnStorenameText;
    public Text btnCartText;
    /// <summary>
    /// Product IDs already shown, used to skip duplicates across pages; Search replaces it with an
    /// empty list.
    /// </summary>
    List<long> lstProductID = new List<long>();
    /// <summary>
    /// In-memory cart holding at most one entry per ProductID, because AddToCart merges repeats.
    /// </summary>
    List<CartItem> objCart = new List<CartItem>();


    #region Product Detail Popup
    public GameObject pnlAddtocart;

    public Text txtProductName;
    public Text txtDescription;
    public Text txtStoreFullName;

    public Button btnAddtocart;
    public Button btnClose;
    public InputField txtQty;
    public Button btnAdd;
    public Button btnMinus;
    public Text txtPrice;
    public Text txtTotalPrice;
    /// <summary>
    /// Hidden Text that carries the popup's product ID as text from GoNext to AddToCart.
    /// </summary>
    public Text hdnProductID;
    #endregion

    #region shippingPopup
    public InputField txtAddress;
    public GameObject PnlShipment;

    public GameObject PnlAlert;
    public Text txtAlert;
    #endregion

    #region Cartview
    public GameObject PnlCartView;
    public GameObject ctl_CartItem;
    public GameObject pnlCartItemScroll;
    public Text txtCartDetails;
    public Text txtPaymentDetails;
   
    /// <summary>
    /// Row index used for positioning, shared by the product list (200 units per row) and the cart
    /// list (85 per row).
    /// </summary>
    int iCtlNo = 0;
   
    string ShipmentToLat = string.Empty;
    string ShipmentToLng = string.Empty;
    #endregion
    #region CheckoutPayment
    public GameObject PnlCheckoutPayment;


    public InputField txtNameoncard;
    public InputField txtCardNumber;
    public InputField txtSecuritycode;
    public InputField txtExpirationMM;
    public InputField txtExpirationYYYY;
    public Text msg;
    public Text EstimatedFare;

    public GameObject imgLoaderCover;
    public GameObject imgLoaderExpress;

    string CardNumber = string.Empty;
    string NameOnCard = string.Empty;
    string ExpiryDate = string.Empty;
    string CVV = string.Empty;

    /// <summary>
    /// Filled from PlayerPrefs by OnAddressTextChange to bias the address suggestions.
    /// </summary>
    string CurrentLocationLat;
    string CurrentLocationLon;

    /// <summary>
    /// The five suggestion buttons and their labels are filled in order by OnAddressTextChange and
    /// hidden by ClearAllAutoCompleteText.
    /// </summary>
    public Button btnAuFr1;
    public Text btnAuFr1Text;

    public Button btnAuFr2;
    public Text btnAuFr2Text;

    public Button btnAuFr3;
    public Text btnAuFr3Text;

    public Button btnAuFr4;
    public Text btnAuFr4Text;

    public Button btnAuFr5;
    public Text btnAuFr5Text;
    /// <summary>
    /// Kilometres between store and destination from the last Next, sent in the trip record.
    /// </summary>
    double distance;
    #endregion

    #region Login_Signup
    public GameObject PnlLogin;
    public Image imgLoaderLogin;
    public Image imgLoaderBackgroundLogin;
    public InputField txtEmail;
    public InputField txtPassword;
    public Text msgLogin;
    /// <summary>
    /// Order ID from the save reply, passed to the payment request; it stays 0 until a save reply
    /// arrives.
    /// </summary>
    long TripID;

    public GameObject PnlComment;
    public InputField txtMoreComment;
    #endregion
    #region _Registration
    public GameObject pnlRegistration;
    public Text btnCreateUser;
    public InputField txtFname;
    public InputField txtLname;
    public InputField txtUsername;

    public InputField txtPasswordReg;
    public InputField txtPasswordConfirm;
    public InputField txtPhone;

    public Text msgReg;
    #endregion

    #region OverAll
    public GameObject imgLoaderCoverOverAll;
    public GameObject imgLoaderExpressOverall;

    #endregion

    public InputField txtSearch;

    /// <summary>
    /// Search sets this to the trimmed text of the last search; LoadData sends it and compares
    /// against it in its reply guard.
    /// </summary>
    string SearchText = string.Empty;

    public GameObject PanLoading;
    /// <summary>
    /// Hides the popups, checkout panels and loaders so only the product list shows. A store name
    /// over 25 characters is cut to its first 21, so a 30-character name shows 21 characters, while
    /// one of exactly 25 is kept whole.
    /// </summary>
    void Start()
    {

        imgLoader.SetActive(false);
        SearchText = txtSearch.text;
        LoadingCounter = 0;
        pnlAddtocart.SetActive(false);
        PnlShipment.SetActive(false);

        PnlAlert.SetActive(false);
        PnlCartView.SetActive(false);

        PnlCheckoutPayment.SetActive(false);

        PnlLogin.SetActive(false);
        pnlRegistration.SetActive(false);

        PanLoading.SetActive(false);

        imgLoaderCoverOverAll.SetActive(false);
        imgLoaderExpressOverall.SetActive(false);
        btnStorenameText.text = StorenameNumber;

        string name = Storename;
        if (name.Length > 25)
        {
            name = name.Substring(0, 21);
        }
        txtStoreFullName.text = name;

        btnCartText.text = "Check Out \n$0.00";


        // LoadData runs now and then once a second for the object's life. Each call asks for at
        // most one page, so the list fills one page per reply.
        InvokeRepeating("LoadData", 0f, 1f);

    }
    /// <summary>
    /// Page limit for LoadData: 50 without a search. The first search with text raises it to 150,
    /// and no shown code lowers it again.
    /// </summary>
    int maxItemToshow = 50;

    /// <summary>
    /// Frame counter: Update shows PanLoading for the first 50 frames after Start or Search and
    /// hides it after that.
    /// </summary>
    int LoadingCounter = 0;
    void Update()
    {
        if (LoadingCounter<50)
        {
            LoadingCounter++;
            PanLoading.SetActive(true);
        }
        else{
            PanLoading.SetActive(false);
        }
        
    }
    #region LoadData
    /// <summary>
    /// Requests page itemcount of the store's products, filtered by SearchText, and appends each
    /// product not yet in lstProductID as a row. Because this runs every second, several requests
    /// for the same page can be pending at once; the guard in the reply keeps only the first one
    /// that still matches the current page and search.
    /// </summary>
    void LoadData()
    {
        try
        {
            Debug.Log("Load Data 1 " + itemcount);
            // The loading text shows only while the first page is awaited.
            if (itemcount > 1)
            {
                txtLoading.enabled = false;
            }
            else
            {
                txtLoading.enabled = true;
            }

            string record = string.Empty;
            bool alreadyExist = false;
            Debug.Log("Load Data 2" + itemcount);

            if (SearchText.Length > 0)
            {
                maxItemToshow = 150;
            }
            if (itemcount <= maxItemToshow)
            {
                Debug.Log("Load Web Service 3" + itemcount);
                // Later pages keep the text of the last Search; a reply for a page already loaded,
                // or for an earlier search, is dropped.
                int page = itemcount;
                string text = SearchText;
                StartCoroutine(ServiceHelper.Get_StoreProductList_WithSearch(StoreID, page, text, (www) =>
                {
                    if (page != itemcount || text != SearchText) return;
                    itemcount = itemcount + 1;
                    Debug.Log(www);
                    var RawResult = SimpleJSON.JSON.Parse(www);


                    if (RawResult != null && RawResult.Count > 0)
                    {

                        for (int i = 0; i < RawResult.Count; i++)
                        {



                            // With an empty ID list the flag keeps its initial false, so every row
                            // of the first page is added; after that each product is looked up on
                            // its own.
                            if (lstProductID.Count > 0)
                            {
                                var newProductid = System.Convert.ToInt64(RawResult[i]["ProductID"].Value);
                                alreadyExist = lstProductID.Contains(newProductid);
                            }

                            if (!alreadyExist)
                            {
                                // Panel height grows by 200 per row. With 3 rows already placed
                                // (iCtlNo 3) it becomes 800, leaving room for the new row at y
                                // -620.
                                float panelHeight = (iCtlNo * 200) + 200;
                                RectTransform PanelSize = Panel.GetComponent<RectTransform>();
                                PanelSize.sizeDelta = new Vector2(0, panelHeight);
                                // Keeps the current vertical scroll offset and only zeroes x.
                                PanelSize.anchoredPosition = new Vector3(0, PanelSize.anchoredPosition.y, 0);


                                GameObject newButton = Instantiate(ctl_StoreProductItem) as GameObject;
                                newButton.transform.SetParent(Panel.transform, false);
                                RectTransform rectTransform = newButton.GetComponent<RectTransform>();
                                Vector2 scaleVector = new Vector2(0, 0);
                                // Rows are stacked 200 units apart below a 20-unit top margin: row
                                // 0 at -20, row 1 at -220.
                                rectTransform.anchoredPosition = new Vector2(0, -20 - (iCtlNo * 200));

                                // A zero sizeDelta makes the row exactly as large as its anchors'
                                // span in the parent.
                                rectTransform.sizeDelta = scaleVector;


                                Button newB = newButton.GetComponent<ctl_StoreProductItem>().btnGo;

                                // Recorded before the row is filled, so later pages skip this ID.
                                lstProductID.Add(System.Convert.ToInt64(RawResult[i]["ProductID"].Value));

                                newButton.GetComponent<ctl_StoreProductItem>().txtProductname.text = RawResult[i]["ProductName"].Value;
                                newButton.GetComponent<ctl_StoreProductItem>().txtProductprice.text = "$" + RawResult[i]["Price"].Value;
                                newButton.GetComponent<ctl_StoreProductItem>().txtProductdesc.text = RawResult[i]["ProductDesc"].Value;


                                //Hidden
                                newButton.GetComponent<ctl_StoreProductItem>().ProductID = System.Convert.ToInt64(RawResult[i]["ProductID"].Value);
                                newButton.GetComponent<ctl_StoreProductItem>().Productname = RawResult[i]["ProductName"].Value;
                                newButton.GetComponent<ctl_StoreProductItem>().Productdescription = RawResult[i]["ProductDesc"].Value;
                                // GoNext reads these hidden fields. Convert.ToDecimal throws for
                                // price text that is not a number, and the visible label adds a
                                // "$" prefix.
                                newButton.GetComponent<ctl_StoreProductItem>().Price = System.Convert.ToDecimal(RawResult[i]["Price"].Value);

                                AddListenerGoNext(newB, newButton, record);
                                iCtlNo++;


                            }
                        }
                        txtLoading.enabled = false;
                        imgLoader.SetActive(false);
                    }
                    else
                    {
                        // An empty or unparsable reply shows "Loading Completed". Because
                        // itemcount was already advanced, later ticks keep asking for the
                        // following pages until the limit.
                        txtLoading.enabled = true;
                        txtLoading.text = "Loading Completed";
                        imgLoader.SetActive(false);
                    }
                }));
            }
            else
            {
                // Past the limit, each tick only hides the loading text and spinner.
                txtLoading.enabled = false;
                imgLoader.SetActive(false);
            }


        }
        catch (Exception ex)
        {
            Debug.Log("exp " + ex.Message);
        }

    }

    /// <summary>
    /// Hooks the row's Go button so it opens the detail popup for that row's product.
    /// </summary>
    void AddListenerGoNext(Button b, GameObject newButton, string record)
    {
        b.GetComponent<Button>().onClick.AddListener(() => { GoNext(newButton, record); });
    }

    #endregion
    /// <summary>
    /// Opens the platform dialer with a tel: link built from StorenameNumber, the same value Start
    /// shows on the store button.
    /// </summary>
    public void CallStore()
    {
        Application.OpenURL("tel:" + StorenameNumber);
    }

    #region OpenPopup
    /// <summary>
    /// Fills the detail popup from the row's hidden fields with quantity 1, so the total starts
    /// equal to the unit price. AddQty, MinusQty and AddToCart later read these fields back as
    /// text.
    /// </summary>
    void GoNext(GameObject newButton, string record)
     {
         pnlAddtocart.SetActive(true);
         txtProductName.text=newButton.GetComponent<ctl_StoreProductItem>().Productname;
         txtDescription.text = newButton.GetComponent<ctl_StoreProductItem>().Productdescription;
         txtPrice.text=System.Convert.ToString(newButton.GetComponent<ctl_StoreProductItem>().Price);
         txtQty.text = "1";
         txtTotalPrice.text = System.Convert.ToString(newButton.GetComponent<ctl_StoreProductItem>().Price);
         hdnProductID.text = System.Convert.ToString(newButton.GetComponent<ctl_StoreProductItem>().ProductID);
    }


    #endregion


    /// <summary>
    /// Starts a fresh listing for the trimmed search text: paging restarts at page 1, rows and seen
    /// IDs are discarded, and LoadData is called at once instead of waiting for the next tick.
    /// Replies still pending for another text or a later page are dropped by the guard in LoadData.
    /// </summary>
    public void Search()
    {
         SearchText = txtSearch.text.Trim();
        
            itemcount = 1;
            iCtlNo = 0;


            LoadingCounter = 0;

            foreach (Transform child in Panel.GetComponent<Transform>())
            {
                // Unity destroys these at the end of the frame, so the old rows are gone before
                // rows from the next reply are added.
                GameObject.Destroy(child.gameObject);
            }
            lstProductID = new List<long>();
            LoadData();
       
    }

    /// <summary>
    /// Resets the popup fields. hdnProductID is left unchanged and is rewritten by the next GoNext.
    /// </summary>
    public void ClosePopup()
    {

        pnlAddtocart.SetActive(false);
        txtProductName.text = string.Empty;
        txtDescription.text = string.Empty;
        txtPrice.text = string.Empty;
        txtQty.text = "1";
        txtTotalPrice.text = string.Empty;
    }

    public void CloseComment()
    {
        PnlComment.SetActive(false);
    }

    public void OpenComment()
    {
        PnlComment.SetActive(true);
    }

    #region Addremove

    /// <summary>
    /// Adds one to the popup quantity and recomputes the total from the unit price text, so
    /// quantity 2 at 4.50 becomes 3 and 13.50. Convert.ToInt16 throws if the quantity text is not a
    /// whole number within the Int16 range.
    /// </summary>
    public void AddQty()
    {
        int qty = Convert.ToInt16(txtQty.text);
        qty += 1;
        txtQty.text = Convert.ToString(qty);
        decimal Price = Convert.ToDecimal(txtPrice.text);
        decimal totalPrice = qty * Price;
        txtTotalPrice.text = Convert.ToString(totalPrice);
    }

    /// <summary>
    /// Same calculation as AddQty but with a floor of 1: quantity 1 stays 1, so the total never
    /// drops below one unit price.
    /// </summary>
    public void MinusQty()
    {

        int qty = Convert.ToInt16(txtQty.text);

        if (qty > 1)
        {
            qty -= 1;
        }
        else
        {
            qty = 1;
        }


        txtQty.text = Convert.ToString(qty);
        decimal Price = Convert.ToDecimal(txtPrice.text);
        decimal totalPrice = qty * Price;
        txtTotalPrice.text = Convert.ToString(totalPrice);
    }
    #endregion

    /// <summary>
    /// Puts the popup selection into objCart. If the product is already there, its quantity grows
    /// and its total is recomputed from the stored price, so 2 × 3.00 plus 3 more becomes 5 × 3.00
    /// = 15.00. Otherwise a new entry takes its price and total from the popup texts. The checkout
    /// button then shows the sum of all totals, and the popup closes.
    /// </summary>
    public void AddToCart()
    {
        

        if (objCart.Any(x => x.ProductID == Convert.ToInt64(hdnProductID.text)))
        {

            CartItem objCI = objCart.Where(x => x.ProductID == Convert.ToInt64(hdnProductID.text)).FirstOrDefault();

            objCI.Qty = objCI.Qty + Convert.ToInt16(txtQty.text);

            objCI.TotalPrice = objCI.Qty * objCI.Price;
        }
        else
        {
            CartItem Cart = new CartItem();
            Cart.ProductID = Convert.ToInt64(hdnProductID.text);
            Cart.Productname = txtProductName.text;
            Cart.ProductDesc = txtDescription.text;
            Cart.Qty = Convert.ToInt16(txtQty.text);
            Cart.Price = Convert.ToDecimal(txtPrice.text);
            Cart.TotalPrice = Convert.ToDecimal(txtTotalPrice.text);

            objCart.Add(Cart);
        }
        decimal totalcartcost = objCart.Select(c => c.TotalPrice).Sum();
        btnCartText.text = "Check Out \n$" + totalcartcost;
        ClosePopup();
        
    }

    /// <summary>
    /// Leaves this scene for the one named "User_StoreList".
    /// </summary>
    public void Back()
    {
        Application.LoadLevel("User_StoreList");
    }
    
   

    /// <summary>
    /// Proceeds only when the cart total is positive; otherwise it shows an alert. It clears the
    /// comment field, hides old suggestions and opens the shipping panel, refilling the address
    /// field when a destination was entered before.
    /// </summary>
    public void Checkout()
    {
        decimal totalcartcost = objCart.Select(c => c.TotalPrice).Sum();
        txtMoreComment.text = string.Empty;
        if (totalcartcost > 0)
        {
            ClearAllAutoCompleteText();
            if (ShippingAdressTo.Length <= 0)
            {
                PnlShipment.SetActive(true);
            }
            else
            {

                txtAddress.text = ShippingAdressTo;
                PnlShipment.SetActive(true);



            }
        }
        else
        {
            txtAlert.text = "No item is added to cart.";
            PnlAlert.SetActive(true);
        }
    }


    /// <summary>
    /// Closes the shipping panel but keeps the typed address in ShippingAdressTo for the next
    /// Checkout.
    /// </summary>
    public void Previous()
    {
        ShippingAdressTo = txtAddress.text;
        PnlShipment.SetActive(false);

    }

    /// <summary>
    /// Builds the quote. It asks for the address record of StoreID, geocodes the destination, and
    /// derives distance, shipping, tax and total, which SaveOrder and ShowExpressPayment later
    /// read. If the reply is empty, nothing changes on screen and the shipping panel stays open.
    /// </summary>
    public void Next()
    {
        ShippingAdressTo = txtAddress.text;

        StartCoroutine(ServiceHelper.Get_UserAddressByUserID(StoreID, (www) =>
        {

            var RawResult = SimpleJSON.JSON.Parse(www);
            if (RawResult != null && RawResult.Count > 0)
            {
                // The origin text joins the record's address, postal code, city, province or
                // state, and country with spaces.
                ShippingAdressFrom = RawResult["Address"].Value + " " + RawResult["PostalCode"].Value + " " + RawResult["City"].Value + " " + RawResult["ProvinceState"].Value + " " + RawResult["Country"].Value;
                ShipmentFrLat = RawResult["CurrentLocationLat"].Value;
                ShipmentFrLng = RawResult["CurrentLocationLng"].Value;
                double discountrate = RawResult["DiscountRate"].AsDouble;

                // The destination coordinates are kept for the distance below and for the trip
                // record built in SaveOrder.
                ShipmentToLat = GoogleMapHelper.GetLatByPlace(ShippingAdressTo);
                ShipmentToLng = GoogleMapHelper.GetLonByPlace(ShippingAdressTo);




                distance = GoogleMapHelper.GetDistanceInKM(ShipmentFrLat, ShipmentFrLng, ShipmentToLat, ShipmentToLng);




                TotalPaybleItemcost = objCart.Select(c => c.TotalPrice).Sum();

                TotalPaybleShipping = ServiceHelper.CalculateShipment("car", distance, discountrate);

                // Tax is taken on the item sum before that sum is rounded. Both are then rounded
                // by ServiceHelper.RoundPrice, while shipping is left as CalculateShipment
                // returned it.
                TotalPaybleTax = TotalPaybleItemcost * (ServiceHelper.GSTPercentage / 100);
                

                TotalPaybleItemcost = ServiceHelper.RoundPrice(TotalPaybleItemcost);
                TotalPaybleTax = ServiceHelper.RoundPrice(TotalPaybleTax);
                
                

                Debug.Log("Distance " + distance);
                // Shipping is tripled when the local hour is 21 through 23 or 0 through 7: an
                // order at 20:59 pays the base rate, one at 21:00 pays three times it.
                if (DateTime.Now.Hour > 20 || DateTime.Now.Hour < 8)
                {
                    TotalPaybleShipping = TotalPaybleShipping * 3; 
                }


                TotalPaybleAmount = TotalPaybleItemcost + TotalPaybleTax + TotalPaybleShipping;

                // Items 20.00, tax 1.00 and shipping 24.00 display as "(GST inclusive total +
                // Shipping)=(21.00+24.00) = $45.00".
                string paymentdetails = "(GST inclusive total + Shipping)=(" + (TotalPaybleItemcost + TotalPaybleTax) + "+" + TotalPaybleShipping + ") = $" + TotalPaybleAmount;

                // This local name hides the static Storename only inside the callback; the static
                // value used by SaveOrder is unchanged.
                string Storename = RawResult["BusinessName"].Value;


                txtCartDetails.text = Storename +"\n" +  ShippingAdressFrom + "\nShipping Address:\n" + ShippingAdressTo;
                txtPaymentDetails.text = paymentdetails;
                LoadCartItems();

                PnlCartView.SetActive(true);

                // Resets the shared row counter after the cart rows are laid out.
                iCtlNo = 0;
            }

        }));
    }

    /// <summary>
    /// Rebuilds the cart rows from objCart each time the quote is shown. Old rows are destroyed,
    /// and new rows are placed 85 units apart below a 20-unit margin, so the third row sits at
    /// -190. Each row reads, for example, "2 X $3.50".
    /// </summary>
    void LoadCartItems()
    {

        iCtlNo = 0;
        foreach (Transform child in pnlCartItemScroll.GetComponent<Transform>())
        {
            GameObject.Destroy(child.gameObject);
        }


        foreach (CartItem c in objCart)
        {
            GameObject newButton = Instantiate(ctl_CartItem) as GameObject;
            newButton.transform.SetParent(pnlCartItemScroll.transform, false);


            RectTransform rectTransform = newButton.GetComponent<RectTransform>();
            Vector2 scaleVector = new Vector2(0, 0);
            rectTransform.anchoredPosition = new Vector2(0, -20 - (iCtlNo * 85));
            rectTransform.sizeDelta = scaleVector;


            newButton.GetComponent<ctl_CartItem>().txtProduct.text = c.Productname;
            newButton.GetComponent<ctl_CartItem>().txtQty.text = Convert.ToString(c.Qty) + " X $" + c.Price + "";



            //Hidden
            newButton.GetComponent<ctl_CartItem>().ProductID = c.ProductID;
            
            newButton.GetComponent<ctl_CartItem>().Productname = c.Productname;
            newButton.GetComponent<ctl_CartItem>().Qty = c.Qty;
            newButton.GetComponent<ctl_CartItem>().Price = c.Price;

            iCtlNo++;

        }
    }

    /// <summary>
    /// Returns from the quote to the shipping panel with the last destination filled in.
    /// </summary>
    public void Previous_Cart()
    {
        PnlCartView.SetActive(false);
        txtAddress.text = ShippingAdressTo;
        PnlShipment.SetActive(true);
    }

    /// <summary>
    /// A positive CurrentUserID means a user is signed in, so the order is saved at once. Otherwise
    /// the login panel opens with its loader hidden, and Login or UserRegistration call SaveOrder
    /// after a success.
    /// </summary>
    public void Next_Cart()
    {
        Debug.Log("Next Cart");
        if (ServiceHelper.CurrentUserID > 0)
        {
            //save
           SaveOrder();
        }
        else
        {

            imgLoaderLogin.enabled = false;
            imgLoaderBackgroundLogin.enabled = false;
            PnlLogin.SetActive(true);
        }
    }


    /// <summary>
    /// Serializes the quote and the cart into three "|"-delimited strings on ServiceHelper and
    /// posts them. It needs Next to have run, since it sends the distance, addresses, coordinates
    /// and totals computed there. A reply with success 1 opens the payment panel and closes login
    /// and registration; any non-empty reply sets TripID from "ID" and clears the three strings.
    /// </summary>
    public void SaveOrder()
    {
        string finaldetails = string.Empty;
        string line = string.Empty;
        string childLine = string.Empty;
        finaldetails = "Purchase and deliver from " + Storename + "   " + txtMoreComment.text;
        ServiceHelper.OrderChild = string.Empty;
        foreach (CartItem c in objCart)
        {
            // With no comment and a cart of 2 Milk and 1 Bread, this builds "Purchase and deliver
            // from Shop   Milk X 2, Bread X 1"; line supplies the ", " only from the second item
            // on.
            finaldetails = finaldetails + line + c.Productname + " X " + c.Qty;
            line = ", ";

            // The item's fields are joined with "," and the items with "|", so a name keeps neither.
            ServiceHelper.OrderChild = ServiceHelper.OrderChild + childLine + c.ProductID + "," + c.Productname.Replace(",", " ").Replace("|", " ") + "," + c.Price+ "," +0+","+c.Qty+"";
          
          

            // From the second item on, items are separated by "|", so two items give
            // "12,Milk,3.50,0,2|15,Bread,2.00,0,1": ID, name, price, a constant 0 and quantity.
            childLine = "|";
        }
        // The trip and order records are joined with "|", so the comment and names keep none.
        finaldetails = finaldetails.Replace("|", " ");

        // Eleven fields in order: user ID, distance, details, origin, destination, shipping,
        // origin lat and lng, destination lat and lng, and the fixed "car".
        ServiceHelper.Tripdetails = ServiceHelper.CurrentUserID + "|" + distance + "|" + finaldetails + "|" + this.ShippingAdressFrom + "|" + this.ShippingAdressTo + "|" + this.TotalPaybleShipping + "|" + ShipmentFrLat + "|" + ShipmentFrLng + "|" + this.ShipmentToLat + "|" + this.ShipmentToLng + "|car";
        // Nine fields, ending with the same order text as the trip record.
        ServiceHelper.Ordermaster = ServiceHelper.CurrentUserID + "|" + this.ShippingAdressTo + "|" + ShippingAdressTo + "|" + this.TotalPaybleAmount + "|" + StoreID + "|" + this.TotalPaybleTax  + "|" + this.TotalPaybleItemcost + "|" + this.TotalPaybleShipping + "|" + finaldetails;

        StartCoroutine(ServiceHelper.POST_SaveOrder(ServiceHelper.Tripdetails, ServiceHelper.Ordermaster, ServiceHelper.OrderChild, (www) =>
        {

            Debug.Log(www);

            var RawResult = SimpleJSON.JSON.Parse(www);
            
            // A null or empty reply only hides the overall loader; the three strings stay set
            // until the next SaveOrder overwrites them.
            if (RawResult != null && RawResult.Count > 0)
            {

                int success = RawResult["success"].AsInt;
                TripID = RawResult["ID"].AsInt;
                if (success == 1)
                {
                    ShowExpressPayment();
                    PnlCheckoutPayment.SetActive(true);
                    PnlLogin.SetActive(false);
                    pnlRegistration.SetActive(false);

                    imgLoaderCoverOverAll.SetActive(false);
                    imgLoaderExpressOverall.SetActive(false);

                }

                ServiceHelper.Tripdetails = string.Empty;
                ServiceHelper.Ordermaster = string.Empty;
                ServiceHelper.OrderChild = string.Empty;

            }
            else
            {
                imgLoaderCoverOverAll.SetActive(false);
                imgLoaderExpressOverall.SetActive(false);
            }

        }));


    }
    /// <summary>
    /// Checks that both fields are filled and the email is well formed, then signs in. The returned
    /// ID, email and upper-cased name become the current user on ServiceHelper even when the ID is
    /// 0 or less. Only a positive ID is stored in PlayerPrefs and leads straight to SaveOrder, and
    /// every failing path shows a message and hides the login loader.
    /// </summary>
    public void Login()
    {
        long UserID = 0;

        imgLoaderLogin.enabled = true;
        imgLoaderBackgroundLogin.enabled = true;

        msgLogin.color = Color.red;
        msgLogin.text = string.Empty;
        if (txtEmail.text.Length > 0 && txtPassword.text.Length > 0)
        {
            // The pattern must match the whole trimmed text: a local part of allowed symbols in
            // dot-separated runs, then "@", then dot-separated domain labels that start and end
            // with a letter or digit, in any letter case.
            bool isEmailAddressValidated = Regex.IsMatch(txtEmail.text.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            if (!isEmailAddressValidated)
            {
                msgLogin.text = "Invalid email";
                imgLoaderLogin.enabled = false;
                imgLoaderBackgroundLogin.enabled = false;
            }
            else
            {
                StartCoroutine(ServiceHelper.Login(txtEmail.text.Trim(), txtPassword.text.Trim(), (www) =>
                {

                    Debug.Log(www);

                    var RawResult = SimpleJSON.JSON.Parse(www);

                    if (RawResult != null)
                    {

                        UserID = RawResult["ID"].AsInt;
                        ServiceHelper.CurrentUserID = UserID;
                        ServiceHelper.CurrentUserEmail = txtEmail.text.Trim();
                        ServiceHelper.CurrentUserName = RawResult["Message"].Value.ToUpper();
                        if (UserID > 0)
                        {
                            PlayerPrefs.SetInt("AppCurrentUserID", Convert.ToInt32(ServiceHelper.CurrentUserID));
                            PlayerPrefs.SetString("AppCurrentUserEmail", ServiceHelper.CurrentUserEmail);
                            PlayerPrefs.SetString("AppCurrentUserName", ServiceHelper.CurrentUserName);
                           
                            SaveOrder();
                        }
                        else
                        {
                            msgLogin.text = "Invalid login";
                            imgLoaderLogin.enabled = false;
                            imgLoaderBackgroundLogin.enabled = false;
                        }
                    }
                    else
                    {
                        msgLogin.text = "Try again.";
                        imgLoaderLogin.enabled = false;
                        imgLoaderBackgroundLogin.enabled = false;
                    }
                }));
            }
        }
        else
        {
            msgLogin.text = "Email or Password Missing.";
            imgLoaderLogin.enabled = false;
            imgLoaderBackgroundLogin.enabled = false;
        }
    }


    /// <summary>
    /// Opens registration on top of the login panel.
    /// </summary>
    public void FirstTime()
    {
        pnlRegistration.SetActive(true);
    }

    /// <summary>
    /// Clears the registration form and returns to the login panel.
    /// </summary>
    public void Back_Reg()
    {
        pnlRegistration.SetActive(false);

        ClearRegForm();
        PnlLogin.SetActive(true);
    }

    void ClearRegForm()
    {
        txtFname.text = string.Empty;
        txtLname.text = string.Empty;
        txtUsername.text = string.Empty;
        txtPasswordReg.text = string.Empty;
        txtPasswordConfirm.text = string.Empty;
        txtPhone.text = string.Empty;

    }


    /// <summary>
    /// Registers a user and then saves the order. Name, username, password and phone must be
    /// non-empty, the username must pass the same email pattern as Login, and the confirmation must
    /// equal the password. The username is then checked for availability and, when success is 1,
    /// created with mode 1, 0 as the second argument and the remaining profile fields blank. On
    /// success only the new ID is stored before SaveOrder continues checkout; each failure shows a
    /// message and hides the overall loader.
    /// </summary>
    public void UserRegistration()
    {

        imgLoaderCoverOverAll.SetActive(true);
        imgLoaderExpressOverall.SetActive(true);

        msgReg.text = string.Empty;
        int mode = 1;
        if (txtFname.text.Length > 0 && txtLname.text.Length > 0 && txtUsername.text.Length > 0 && txtPasswordReg.text.Length > 0 && txtPhone.text.Length > 0)
        {

            bool isEmailAddressValidated = Regex.IsMatch(txtUsername.text.Trim(), @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            if (!isEmailAddressValidated)
            {
                msgReg.text = "Invalid email address.";

                imgLoaderCoverOverAll.SetActive(false);
                imgLoaderExpressOverall.SetActive(false);
            }
            else if (txtPasswordConfirm.text != txtPasswordReg.text)
            {
                msgReg.text = "Password doesn't match";

                imgLoaderCoverOverAll.SetActive(false);
                imgLoaderExpressOverall.SetActive(false);
            }
            else
            {
                

                StartCoroutine(ServiceHelper.GetCheckUserNameAvailability(txtUsername.text, (www) =>
                {
                    Debug.Log(www);

                    var RawResult = SimpleJSON.JSON.Parse(www);
                    if (RawResult != null)
                    {
                        int IsAvailable = RawResult["success"].AsInt;


                        Debug.Log("IsAvailable : " + IsAvailable);
                        if (IsAvailable == 1)
                        {
                            StartCoroutine(ServiceHelper.GetInserUpdateUser(mode, 0, txtUsername.text.Trim(), txtPasswordReg.text.Trim(), txtFname.text.Trim(), txtLname.text.Trim(), txtPhone.text.Trim(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, System.DateTime.Now, (saveReply) =>
                            {

                                Debug.Log(saveReply);
                                var UserRawResult = SimpleJSON.JSON.Parse(saveReply);

                                if (UserRawResult != null)
                                {
                                    int success = UserRawResult["success"].AsInt;
                                    if (success == 1)
                                    {
                                        long UserID = UserRawResult["ID"].AsInt;
                                        ServiceHelper.CurrentUserID = UserID;
                                       
                                        PlayerPrefs.SetInt("AppCurrentUserID", Convert.ToInt32(ServiceHelper.CurrentUserID));
                                        Debug.Log("UserID : " + UserID);
                                        SaveOrder();


                                    }
                                    else
                                    {
                                        msgReg.text = "Please try again later.";

                                        imgLoaderCoverOverAll.SetActive(false);
                                        imgLoaderExpressOverall.SetActive(false);
                                    }

                                }
                                else
                                {
                                    msgReg.text = "Please try again later.";
                                    imgLoaderCoverOverAll.SetActive(false);
                                    imgLoaderExpressOverall.SetActive(false);
                                }
                            }));


                        }
                        else
                        {
                            // A taken username clears the username and both password fields so
                            // they are typed again.
                            txtUsername.text = string.Empty;
                            txtPasswordReg.text = string.Empty;
                            txtPasswordConfirm.text = string.Empty;
                            msgReg.text = "Username already in use.";

                            imgLoaderCoverOverAll.SetActive(false);
                            imgLoaderExpressOverall.SetActive(false);
                        }
                    }
                    else
                    {
                        msgReg.text = "Please try again later.";
                        imgLoaderCoverOverAll.SetActive(false);
                        imgLoaderExpressOverall.SetActive(false);
                    }

                }));
            }

        }
        else
        {
            msgReg.text = "**All fields are required!!";
            imgLoaderCoverOverAll.SetActive(false);
            imgLoaderExpressOverall.SetActive(false);
        }
    }

    public void AlertOK()
    {
        PnlAlert.SetActive(false);
        txtAlert.text = string.Empty;
    }

    #region Payment_Express
    /// <summary>
    /// Prefills the card form from PlayerPrefs, where a missing key gives an empty field. Continue
    /// deletes the "CardNumber" and "CVV" keys, so those two fields come up empty after a payment
    /// attempt. The total shown is TotalPaybleAmount from Next.
    /// </summary>
    public void ShowExpressPayment()
    {
        imgLoaderCover.SetActive(false);
        imgLoaderExpress.SetActive(false);

        txtCardNumber.text = PlayerPrefs.GetString("CardNumber");
        txtNameoncard.text = PlayerPrefs.GetString("NameOnCard");
        txtExpirationMM.text = PlayerPrefs.GetString("ExpiryDateMM");
        txtExpirationYYYY.text = PlayerPrefs.GetString("ExpiryDateYYYY");
        txtSecuritycode.text = PlayerPrefs.GetString("CVV");
        EstimatedFare.text = "Total: $ " + TotalPaybleAmount;

    }

    /// <summary>
    /// Goes back to the quote by running Next again, which requests the store address and
    /// recomputes the totals. The cart panel is shown at once and refilled when the reply arrives.
    /// </summary>
    public void Previous_Express()
    {
        PnlCheckoutPayment.SetActive(false);
        Next();
        PnlCartView.SetActive(true);



    }

    /// <summary>
    /// Validates the card form, keeps the name and expiry in PlayerPrefs for next time, and sends
    /// the card data with TripID for payment. Success loads the "User_MyTrip" scene. A failing
    /// reply shows the service message with every "null" removed and hides the loader, as a failed
    /// validation also does.
    /// </summary>
    public void Continue()
    {


        imgLoaderCover.SetActive(true);
        imgLoaderExpress.SetActive(true);

        try
        {
            if (ValidateEntry())
            {
                //Save card details on player prefab; the card number and security code are not kept
                PlayerPrefs.DeleteKey("CardNumber");
                PlayerPrefs.SetString("NameOnCard", txtNameoncard.text.Trim());
                PlayerPrefs.SetString("ExpiryDateMM", txtExpirationMM.text.Trim());
                PlayerPrefs.SetString("ExpiryDateYYYY", txtExpirationYYYY.text.Trim());
                PlayerPrefs.DeleteKey("CVV");


                StartCoroutine(ServiceHelper.GetAuthorizeddotnetExpress(TripID, txtCardNumber.text.Trim(), txtSecuritycode.text.Trim(), txtExpirationMM.text.Trim(), txtExpirationYYYY.text.Trim(), (www) =>
                {
                    Debug.Log(www);
                    var VerificationRawResult = SimpleJSON.JSON.Parse(www);

                    if (VerificationRawResult != null)
                    {
                        int success = VerificationRawResult["success"].AsInt;
                        string Message = VerificationRawResult["Message"].Value;
                        if (success == 1)
                        {
                            msg.text = "Payment completed successfully.";

                            Application.LoadLevel("User_MyTrip");

                        }
                        else
                        {
                            msg.text = Message.Replace("null", string.Empty);
                            



                            imgLoaderCover.SetActive(false);
                            imgLoaderExpress.SetActive(false);
                        }




                    }


                }));
            }
            else
            {

                imgLoaderCover.SetActive(false);
                imgLoaderExpress.SetActive(false);
            }
        }
        catch (Exception)
        {
        }



    }

    /// <summary>
    /// Checks in order and stops at the first problem, writing its message to msg: all five fields
    /// filled, card number exactly 16 characters after trimming, security code 3 or 4, month 2 and
    /// year 4 characters, and month value 1 to 12. Card, code and year are checked only for length.
    /// "07" passes, "13" fails, and "ab" makes Convert.ToInt16 throw, which the catch reports as an
    /// invalid expiration date.
    /// </summary>
    bool ValidateEntry()
    {
        bool isValidated = false;
        try
        {
            if (txtCardNumber.text.Length > 0 && txtNameoncard.text.Length > 0 && txtSecuritycode.text.Length > 0 && txtExpirationMM.text.Length > 0 && txtExpirationYYYY.text.Length > 0)
            {


                if (txtCardNumber.text.Trim().Length == 16)
                {
                    if (txtSecuritycode.text.Trim().Length == 3 || txtSecuritycode.text.Trim().Length == 4)
                    {

                        if (txtExpirationMM.text.Trim().Length == 2 && txtExpirationYYYY.text.Trim().Length == 4)
                        {
                            int MM = Convert.ToInt16(txtExpirationMM.text.Trim());

                            if (MM > 0 && MM <= 12)
                            {
                                isValidated = true;
                            }
                            else
                            {
                                msg.text = "**Invalid expiration date.";
                            }



                        }
                        else
                        {
                            msg.text = "**Invalid expiration date.";
                        }

                    }
                    else
                    {
                        msg.text = "**Invalid security code.";
                    }
                }
                else
                {
                    msg.text = "**Invalid card number";
                }


            }
            else
            {
                msg.text = "**All data are required";
            }
        }
        catch
        {
            msg.text = "**Invalid expiration date.";
        }


        return isValidated;
    }

    #endregion

    #region

    /// <summary>
    /// Refreshes up to five address suggestions for the current address text, biased by the
    /// location kept in PlayerPrefs, with fixed default coordinates when none is stored. Results
    /// beyond the fifth are ignored. All five buttons are cleared first, so any button without a
    /// result stays hidden.
    /// </summary>
    public void OnAddressTextChange()
    {
        CurrentLocationLat = PlayerPrefs.GetString("CurrentLocationLat");
        CurrentLocationLon = PlayerPrefs.GetString("CurrentLocationLon");
        if (CurrentLocationLat.Length <1)
        {
            CurrentLocationLat = "51.0485";
        }
        if (CurrentLocationLon.Length <1)
        {
            CurrentLocationLon = "-114.0708";
        }

        string PlaceSearched = txtAddress.text;
        List<string> FilteredLocations = GoogleMapHelper.GetLocation(PlaceSearched, CurrentLocationLat, CurrentLocationLon);

        ClearAllAutoCompleteText();

        if (FilteredLocations.Count > 0)
        {
            btnAuFr1Text.text = FilteredLocations[0];
            btnAuFr1.gameObject.SetActive(true);
        }

        if (FilteredLocations.Count > 1)
        {
            btnAuFr2Text.text = FilteredLocations[1];
            btnAuFr2.gameObject.SetActive(true);
        }

        if (FilteredLocations.Count > 2)
        {
            btnAuFr3Text.text = FilteredLocations[2];
            btnAuFr3.gameObject.SetActive(true);
        }

        if (FilteredLocations.Count > 3)
        {
            btnAuFr4Text.text = FilteredLocations[3];
            btnAuFr4.gameObject.SetActive(true);
        }

        if (FilteredLocations.Count > 4)
        {
            btnAuFr5Text.text = FilteredLocations[4];
            btnAuFr5.gameObject.SetActive(true);
        }

        
    }

    /// <summary>
    /// Hides all five suggestion buttons and blanks their labels, so no stale suggestion can be
    /// picked.
    /// </summary>
    void ClearAllAutoCompleteText()
    {
        btnAuFr1.gameObject.SetActive(false);
        btnAuFr1Text.text = string.Empty;


        btnAuFr2.gameObject.SetActive(false);
        btnAuFr2Text.text = string.Empty;


        btnAuFr3.gameObject.SetActive(false);
        btnAuFr3Text.text = string.Empty;


        btnAuFr4.gameObject.SetActive(false);
        btnAuFr4Text.text = string.Empty;


        btnAuFr5.gameObject.SetActive(false);
        btnAuFr5Text.text = string.Empty;
    }

    /// <summary>
    /// Copies the chosen suggestion into the address field and ShippingAdressTo, then hides the
    /// list; ClickFr2 to ClickFr5 do the same for their own buttons.
    /// </summary>
    public void ClickFr1()
    {
        txtAddress.text = btnAuFr1Text.text;
        ShippingAdressTo = txtAddress.text;
        ClearAllAutoCompleteText();
    }

    public void ClickFr2()
    {
        txtAddress.text = btnAuFr2Text.text;
        ShippingAdressTo = txtAddress.text;
        ClearAllAutoCompleteText();
    }

    public void ClickFr3()
    {
        txtAddress.text = btnAuFr3Text.text;
        ShippingAdressTo = txtAddress.text;
        ClearAllAutoCompleteText();
    }

    public void ClickFr4()
    {
        txtAddress.text = btnAuFr4Text.text;
        ShippingAdressTo = txtAddress.text;
        ClearAllAutoCompleteText();
    }

    public void ClickFr5()
    {
        txtAddress.text = btnAuFr5Text.text;
        ShippingAdressTo = txtAddress.text;
        ClearAllAutoCompleteText();
    }
    #endregion


    /// <summary>
    /// Quote totals set by Next: item sum and tax are rounded, shipping may be tripled at night,
    /// and the amount is their sum. SaveOrder sends them, and ShowExpressPayment displays the
    /// amount.
    /// </summary>
    decimal TotalPaybleAmount;
    decimal TotalPaybleItemcost;
    decimal TotalPaybleTax;
    decimal TotalPaybleShipping;
	/// <summary>
	/// One cart line per product. After a merge, TotalPrice is Qty times Price; for a new entry it
	/// is copied from the popup's total text.
	/// </summary>
	public class CartItem
	{
		public long ProductID { get; set; }
		public string Productname { get; set; }
		public string ProductDesc { get; set; }
		public int Qty { get; set; }
		public decimal Price { get; set; }
		public decimal TotalPrice { get; set; }
	}
}
