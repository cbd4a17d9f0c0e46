/*
 * Builds a scrollable list of stores near the current user, fetched page by page through
 * ServiceHelper. Start reads the device location, then a once-a-second timer calls LoadData, which
 * requests page itemcount with the current search text and coordinates. The reply callback
 * instantiates one ctl_StoreItem per unseen StoreID under Panel, stacking them 200 units apart and
 * growing Panel to fit. Search resets the page and item counters, clears the panel and the seen-ID
 * list, and starts again. Tapping an item copies its store details into static fields of
 * User_StoreProductList and loads that scene.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using System.Collections.Generic;
using System.Globalization;

using System.Linq;


public class User_StoreList : MonoBehaviour
{
    public GameObject Panel;
    /// <summary>
    /// Prefab cloned once per store; it must carry a ctl_StoreItem component whose btnGo, btnGoText
    /// and btnDistanceText are filled in here.
    /// </summary>
    public GameObject ctl_StoreItem;

		public Text txtLoading;
		public Image LoaderImage;
    public GameObject imgLogo;
    public GameObject PanLoading;

    /// <summary>
    /// Sprites picked by AddButtonPicture from each store's Category number.
    /// </summary>
    public Sprite ArtPicture;
    public Sprite AudioPicture;
    public Sprite BabyPicture;
    public Sprite BikePicture;
    public Sprite BookPicture;
    public Sprite IndustrialPicture;
    public Sprite CamerasPicture;
    public Sprite CDPicture;
    public Sprite ClothPicture;
    public Sprite ComputerPicture;
    public Sprite ElectronicPicture;
    public Sprite FurniturePicture;
    public Sprite FoodPicture;
    public Sprite HealthPicture;
    public Sprite HobbiesPicture;
    public Sprite AppliancePicture;
    public Sprite HomePicture;
    public Sprite RenoPicture;
    public Sprite JewelleryPicture;
    public Sprite MusicalPicture;
    public Sprite PhonePicture;
    public Sprite SportPicture;
    public Sprite ToolPicture;
    public Sprite ToyPicture;
    public Sprite TVPicture;

     public Sprite ConveniencePicture;
     public Sprite SupermarketPicture;
     public Sprite DessertPicture;
     public Sprite PharmacyPicture;
     public Sprite FlowerPicture;
     public Sprite PetsPicture;
     public Sprite FastfoodPicture;
     public Sprite LiquorPicture;
     public Sprite CellPicture;


		public InputField txtSearch; 

    /// <summary>
    /// Text of the last search, captured in Start and in Search; it is sent with each request and
    /// used to reject replies to an earlier search.
    /// </summary>
    private string SearchText=string.Empty;
    /// <summary>
    /// Count of items placed in Panel; it sets both the next item's y offset and the panel height.
    /// </summary>
    private int iCtlNo;

	/// <summary>
	/// Next page number to request, starting at 1; only an accepted reply advances it.
	/// </summary>
	private int itemcount = 1;
	/// <summary>
	/// Page cap; raised to 150 once a non-empty search text is seen, and nothing here lowers it
	/// again.
	/// </summary>
	private int maxItemToshow = 50;

    /// <summary>
    /// Frames counted by Update since Start or the last Search.
    /// </summary>
    private int LoadingCounter;

    private bool gpsInit;
    private LocationInfo currentGPSPosition;

    /// <summary>
    /// Default coordinates, sent as strings when no location fix replaces them.
    /// </summary>
    private string Lat= "51.0485";
    private string Lng= "-114.0708";
	/// <summary>
	/// Store IDs already shown, used to skip duplicates both within a page and across pages.
	/// </summary>
	List<long> lstStoreID = new List<long>();

    void Start()
    {
        SearchText = txtSearch.text;

        // Read the location before the timer starts so the first request can use the fix.
        GetCurrentLocation();

        Debug.Log("Current Lat -- " + PlayerPrefs.GetString("CurrentLocationLat"));

        // Calls LoadData by name at once and then every second. A page can be requested again
        // while its reply is still outstanding; the callback drops the extra replies.
        InvokeRepeating("LoadData", 0f, 1f);

        LoadingCounter = 0;
        

    }

    void Update()
    {
        // Shows the loading panel for 80 frames and then hides it, so how long it stays up depends
        // on the frame rate.
        if (LoadingCounter < 80)
        {
            LoadingCounter++;
            PanLoading.SetActive(true);
        }
        else
        {
            PanLoading.SetActive(false);
        }
        
    }

    void LoadData()
    {

        // Catches only exceptions raised while the request is set up. The reply callback runs
        // later inside the coroutine, so a parse or conversion failure there is not caught here.
        try
        {

						long uid = ServiceHelper.CurrentUserID;

						int CategoryId = 0;
				
						// The loading text stays visible only until the first page has been
						// accepted.
						if(itemcount>1)
						{
							txtLoading.enabled = false;
						}
						else
						{
							txtLoading.enabled = true;
						}

						string records =string.Empty;       

            // Stays false while lstStoreID is empty, so the first item of a fresh list is always
            // added.
            bool alreadyExist = false ;

			if (SearchText.Length > 0)
			{
				// Searches may go to 150 pages instead of 50.
				maxItemToshow = 150;
			}
			
						// Once itemcount passes the cap, later timer ticks only hide the loading
						// text.
						if (itemcount <= maxItemToshow)
						{

							// Falls back to the coordinates saved by GetCurrentLocation only when
							// the string is empty.
							if (Lat.Length < 1)
							{
								Lat = PlayerPrefs.GetString("CurrentLocationLat");
							}

							if (Lng.Length < 1)
							{
								Lng = PlayerPrefs.GetString("CurrentLocationLon");
							}

							
						

								// Later pages keep the text of the last Search, so typing
								// without searching does not change them.
								int page = itemcount;
								string text = SearchText;
								StartCoroutine(ServiceHelper.Get_StoreList_WithSearch(uid, page, text, Lat, Lng, (www) =>
								{
									// A reply for a page already loaded, or for an earlier search,
									// is dropped. Otherwise the page number advances before the
									// reply is parsed, so an empty or unparsable page still moves on.
									// The once-a-second timer keeps asking for later pages until
									// itemcount passes maxItemToshow.
									if (page != itemcount || text != SearchText) return;
									itemcount = itemcount + 1; 

										Debug.Log(www);

									  // The reply is read as a JSON array of store objects whose
									  // fields are read as strings through Value.
									  var data = SimpleJSON.JSON.Parse(www);
                    // A null or empty array shows "Loading Completed"; the page number has already
                    // advanced, so the next tick asks for the following page.
                    if (data != null && data.Count > 0)
                    {

                        for (int j = 0; j < data.Count; j++)
                        {

                            if (lstStoreID.Count > 0)
                            {
                                    // A non-numeric StoreID makes Convert.ToInt64 throw and ends
                                    // the callback for the rest of this page.
                                    long cID = Convert.ToInt64(data[j]["StoreID"].Value);
                                    alreadyExist = lstStoreID.Contains(cID);
                            }

                            if (alreadyExist == false)
                            {
                                // Panel height is 200 per item plus 200. For example, when iCtlNo
                                // is 2 (the third item) the panel becomes 600 high and the item
                                // sits at y = -20 - 400 = -420.
                                int currentHeightPanel = (iCtlNo * 200 + 200);

                                RectTransform rectPan = Panel.GetComponent<RectTransform>();
                                rectPan.sizeDelta = new Vector2(0, currentHeightPanel);
                                // Resets x to 0 while keeping the current vertical scroll
                                // position.
                                rectPan.anchoredPosition = new Vector3(0, rectPan.anchoredPosition.y);


                                var newButton = Instantiate(ctl_StoreItem) as GameObject;
                                // Passing false keeps the prefab's local layout instead of its
                                // world position.
                                newButton.transform.SetParent(Panel.transform, false);

                                RectTransform rect = newButton.GetComponent<RectTransform>();
                                Vector2 size = new Vector2(0, 0);
                                rect.anchoredPosition = new Vector2(0, -20 - iCtlNo * 200);
                                // A zero sizeDelta makes the item take exactly the size its
                                // anchors give it.
                                rect.sizeDelta = size;


                                Button b = newButton.GetComponent<ctl_StoreItem>().btnGo;

                                    // The ID is recorded before the fields are filled, so a later
                                    // copy of the same store in this page or a later page is
                                    // skipped.
                                    lstStoreID.Add(Convert.ToInt64(data[j]["StoreID"].Value));

                                    newButton.GetComponent<ctl_StoreItem>().UserID = Convert.ToInt64(data[j]["UserID"].Value);
                                    newButton.GetComponent<ctl_StoreItem>().StoreID = Convert.ToInt64(data[j]["StoreID"].Value);
                                    newButton.GetComponent<ctl_StoreItem>().Username = data[j]["Username"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().FirstName = data[j]["FirstName"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().LastName = data[j]["LastName"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().Phone = data[j]["Phone"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().Address = data[j]["Address"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().City = data[j]["City"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().ProvinceState = data[j]["ProvinceState"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().Country = data[j]["Country"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().PostalCode = data[j]["PostalCode"].Value;
                                    newButton.GetComponent<ctl_StoreItem>().BusinessName = data[j]["BusinessName"].Value;

                                    // Category is parsed as Int16, so a non-numeric value throws
                                    // here.
                                    newButton.GetComponent<ctl_StoreItem>().Category = Convert.ToInt16(data[j]["Category"].Value);
                                    CategoryId = Convert.ToInt16(data[j]["Category"].Value);

                                    string storename = data[j]["BusinessName"].Value;
                                    string storeaddress = data[j]["Address"].Value;
                                    
                                    // Adds 1 km to the distance, then rounds to the nearest whole
                                    // number with ties going to the even number. For example, 2.3
                                    // becomes 3.3 and shows "3 KM", while 1.5 becomes 2.5 and
                                    // shows "2 KM". The string is parsed in the device's current
                                    // culture.
                                    string storedistance = (Math.Round(Convert.ToDecimal(data[j]["CurrentDistance"].Value) + 1).ToString())+ " KM";

									// Only names longer than 20 characters are cut, and they are
									// cut to 18. A 25-character name shows 18 characters, while a
									// 20-character name is kept whole.
									if (storename.Length > 20)
									{
										storename = storename.Substring(0, 18);
									}
									

									if (storeaddress.Length > 20)
									{
										storeaddress = storeaddress.Substring(0, 18);
									}
									

                                    newButton.GetComponent<ctl_StoreItem>().btnGoText.text = "   " + storename + "     " + storeaddress+"   ";
										
										newButton.GetComponent<ctl_StoreItem>().btnDistanceText.text = storedistance;

                                    AddButtonPicture(b, newButton, CategoryId);

                                    // records is always the empty string at this point.
                                    AddListenerGoNext(b, newButton, records);

                                    // Incremented after the item is placed, so the next item sits
                                    // 200 units lower.
                                    iCtlNo = iCtlNo + 1;
                            }


                        }


                        

                        // Hides the loading text after any page that contained at least one entry.
                        txtLoading.enabled = false;
                    }
                    else
                    {
                        txtLoading.enabled = true;
                        txtLoading.text = "Loading Completed";
                    }

								}));

							

						}
						else
						{
							txtLoading.enabled = false;
						}


        }
        catch (Exception exp)
        {
               Debug.Log("exp " + exp.Message);
        }

    }


    /// <summary>
    /// The delegate captures newButton, so each item's listener reads that item's own ctl_StoreItem
    /// at the moment it is tapped.
    /// </summary>
    void AddListenerGoNext(Button b, GameObject newButton, string records)
    {
        b.GetComponent<Button>().onClick.AddListener(delegate
        {
            GoNext(newButton, records);
        });


    }

    /// <summary>
    /// Maps Category numbers 0 through 37 to sprites, with several numbers sharing one: 0 and 1 use
    /// Art, 2 and 21 use Musical, 16 to 18 use Home, and 10 and 34 use Computer.
    /// </summary>
    void AddButtonPicture(Button b, GameObject newButton, int CategoryId)
    {

        Debug.Log("CategoryId "+CategoryId);

        //Off-License, Art
        if (CategoryId == 0)
        {
            b.GetComponent<Image>().sprite = ArtPicture;
        }
        else if (CategoryId == 1)
        {
            b.GetComponent<Image>().sprite = ArtPicture;
        }
        //Audio, MusicalInstruments
        else if (CategoryId == 2)
        {
            b.GetComponent<Image>().sprite = MusicalPicture;
        }
        //Baby
        else if (CategoryId == 3)
        {
            b.GetComponent<Image>().sprite = BabyPicture;
        }
        //Bike
        else if (CategoryId == 4)
        {
            b.GetComponent<Image>().sprite = BikePicture;
        }
        //Book
        else if (CategoryId == 5)
        {
            b.GetComponent<Image>().sprite = BookPicture;
        }
        //Business-Industrial
        else if (CategoryId == 6)
        {
            b.GetComponent<Image>().sprite = IndustrialPicture;
        }
        //Cameras
        else if (CategoryId == 7)
        {
            b.GetComponent<Image>().sprite = CamerasPicture;
        }
        //CDDVDBluray
        else if (CategoryId == 8)
        {
            b.GetComponent<Image>().sprite = CDPicture;
        }
        //Cloths
        else if (CategoryId == 9)
        {
            b.GetComponent<Image>().sprite = ClothPicture;
        }
        //Computer
        else if (CategoryId == 10)
        {
            b.GetComponent<Image>().sprite = ComputerPicture;
        }
        //CellPhones
        else if (CategoryId == 11)
        {
            b.GetComponent<Image>().sprite = ElectronicPicture;
        }
        else if (CategoryId == 12)
        {
            b.GetComponent<Image>().sprite = FurniturePicture;
        }
        //Food
        else if (CategoryId == 13)
        {
            b.GetComponent<Image>().sprite = FoodPicture;
        }
        //Health
        else if (CategoryId == 14)
        {
            b.GetComponent<Image>().sprite = HealthPicture;
        }
        //Hobbies
        else if (CategoryId == 15)
        {
            b.GetComponent<Image>().sprite = HobbiesPicture;
        }
        //Home
        else if (CategoryId == 16)
        {
            b.GetComponent<Image>().sprite = HomePicture;
        }
        //HomeAppliances
        else if (CategoryId == 17)
        {
            b.GetComponent<Image>().sprite = HomePicture;
        }
        //HomeDecor
        else if (CategoryId == 18)
        {
            b.GetComponent<Image>().sprite = HomePicture;
        }
        //immprovement
        else if (CategoryId == 19)
        {
            b.GetComponent<Image>().sprite = RenoPicture;
        }
        //Jewellery
        else if (CategoryId == 20)
        {
            b.GetComponent<Image>().sprite = JewelleryPicture;
        }
        //MusicalInstruments
        else if (CategoryId == 21)
        {
            b.GetComponent<Image>().sprite = MusicalPicture;
        }
        //Phone
        else if (CategoryId == 22)
        {
            b.GetComponent<Image>().sprite = PhonePicture;
        }
        //Sport
        else if (CategoryId == 23)
        {
            b.GetComponent<Image>().sprite = SportPicture;
        }
        else if (CategoryId == 24)
        {
            b.GetComponent<Image>().sprite = ToolPicture;
        }
        else if (CategoryId == 25)
        {
            b.GetComponent<Image>().sprite = ToyPicture;
        }
        else if (CategoryId == 26)
        {
            b.GetComponent<Image>().sprite = TVPicture;
        }
		else if (CategoryId == 28)
        {
            b.GetComponent<Image>().sprite = ConveniencePicture;
        }
		else if (CategoryId == 29)
        {
            b.GetComponent<Image>().sprite = SupermarketPicture;
        }
		else if (CategoryId == 30)
        {
            b.GetComponent<Image>().sprite = DessertPicture;
        }
		else if (CategoryId == 31)
        {
            b.GetComponent<Image>().sprite = FlowerPicture;
        }
		else if (CategoryId == 32)
        {
            b.GetComponent<Image>().sprite = PharmacyPicture;
        }
		else if (CategoryId == 33)
        {
            b.GetComponent<Image>().sprite = PetsPicture;
        }
		else if (CategoryId == 34)
        {
            b.GetComponent<Image>().sprite = ComputerPicture;
        }
		
		else if (CategoryId == 35)
        {
            b.GetComponent<Image>().sprite = FastfoodPicture;
        }
		else if (CategoryId == 36)
        {
            b.GetComponent<Image>().sprite = LiquorPicture;
        }
		else if (CategoryId == 37)
        {
            b.GetComponent<Image>().sprite = CellPicture;
        }
        else
        {
            // Any other value, including 27, negatives and numbers above 37, gets BabyPicture.
            b.GetComponent<Image>().sprite = BabyPicture;
        }
        
    }

    public void BackToMenu()
    {
        // Loading another scene destroys this list along with its pending timer.
        Application.LoadLevel("FirstScene"); 
    }

    /// <summary>
    /// The data is passed through static fields because loading the scene destroys this object; the
    /// fields must be set before the scene loads.
    /// </summary>
    void GoNext(GameObject newButton, string records)
    {
        User_StoreProductList.StoreID = newButton.GetComponent<ctl_StoreItem>().StoreID;
        User_StoreProductList.Storename = newButton.GetComponent<ctl_StoreItem>().BusinessName;
        // The store's Phone value is what StorenameNumber receives.
        User_StoreProductList.StorenameNumber = newButton.GetComponent<ctl_StoreItem>().Phone;

        Application.LoadLevel("User_StoreProductList");


    }

    public void Search()
    {

        // Trimmed here, unlike the untrimmed value captured in Start.
        SearchText = txtSearch.text.Trim();
        itemcount = 1;
        iCtlNo = 0;
        LoadingCounter = 0;

        // Destroy takes effect at the end of the frame; replies still pending for the old search
        // are rejected by the text check in LoadData's callback.
        foreach (Transform child in Panel.GetComponent<Transform>())
        {
            Destroy(child.gameObject);
        }

        // A fresh list lets stores shown before the search appear again.
        lstStoreID = new List<long>();
        // Requests page 1 immediately instead of waiting for the next tick. If the timer also asks
        // for page 1, whichever reply arrives second is dropped because itemcount has already
        // advanced.
        LoadData();




    }


   /// <summary>
   /// Starts the location service and reads the last fix at once. The wait loop only counts down
   /// and does not yield, so it ends within the same frame; a service that has not yet started
   /// leaves the default Lat and Lng.
   /// </summary>
   void GetCurrentLocation()
    {
        // Start the location service, then check if user has it enabled
        Input.location.Start(0.5f);

        int maxwait = 1000;

        if (Input.location.isEnabledByUser)
        {
            // Wait until service initializes

            while (Input.location.status == LocationServiceStatus.Initializing && maxwait > 0)
            {
                maxwait--;
            }

            if (Input.location.status != LocationServiceStatus.Running)
            {
            }
            else
            {

                gpsInit = true;
                currentGPSPosition = Input.location.lastData;

                

                // The invariant culture keeps a dot as the decimal mark, so the value is sent as
                // "51.0485" and never as "51,0485".
                Lat = Convert.ToString(currentGPSPosition.latitude, CultureInfo.InvariantCulture);
                Lng = Convert.ToString(currentGPSPosition.longitude, CultureInfo.InvariantCulture);


                // Saved for LoadData's empty-coordinate fallback and for the log line in Start.
                PlayerPrefs.SetString("CurrentLocationLat", Lat);
                PlayerPrefs.SetString("CurrentLocationLon", Lng);

            }

        }
        else
        {

            Debug.Log("GPS not available");

            
        }


    }

}
