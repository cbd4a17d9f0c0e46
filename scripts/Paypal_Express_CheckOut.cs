/*
 * Shows a card payment form for the selected trip and sends the entered card details to a payment
 * service through ServiceHelper. Start fills the fields from PlayerPrefs and shows the fare.
 * Continue runs ValidateEntry first and only starts the payment request if every check passes. The
 * loader images are shown while a request is pending and hidden again on any failing path. On a
 * success flag of 1 the scene changes to User_MyTrip.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
 
public class Paypal_Express_CheckOut : MonoBehaviour
 {
 public InputField txtNameoncard;
	public InputField txtCardNumber;
	public InputField txtSecuritycode;
    public InputField txtExpirationMM;
    public InputField txtExpirationYYYY;
    public Text msg;
    public Text Fare;
    /// <summary>
    /// Loading overlay: enabled while work is pending and disabled once a result or a validation
    /// failure is shown.
    /// </summary>
    public Image imgLoader, imgLoaderPanel;
    
    string CardNumber = string.Empty;
    string NameOnCard = string.Empty;
    string ExpiryDate= string.Empty;
    string CVV= string.Empty;
    
    // Use this for initialization
    void Start()
    {
        imgLoader.enabled = true;
        imgLoaderPanel.enabled = true;
        
        // Fields are prefilled from PlayerPrefs. Continue deletes the CardNumber and CVV keys
        // after a valid entry, so those two fields come back empty on the next visit while the
        // name and expiry remain.
        txtCardNumber.text= PlayerPrefs.GetString("CardNumber");
        txtNameoncard.text = PlayerPrefs.GetString("NameOnCard");
        txtExpirationMM.text =PlayerPrefs.GetString("ExpiryDateMM");
        txtExpirationYYYY.text = PlayerPrefs.GetString("ExpiryDateYYYY");
        txtSecuritycode.text = PlayerPrefs.GetString("CVV");

        // The fare is read from a static on User_Trip_selectCancel and shown without any number
        // formatting.
        Fare.text = "Total: $ " + User_Trip_selectCancel.Fare;
        
       
        imgLoader.enabled = false;
        imgLoaderPanel.enabled = false;
    }
 
    // Update is called once per frame
    void Update()
    {
        
    }
 
    public void Back()
    {
        // Returns to whatever scene name was stored under the LastScene key.
        Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
    }
   
    public void Continue()
    {
        imgLoader.enabled = true;
        imgLoaderPanel.enabled = true;
        
        try
        {
            // On failure ValidateEntry has already written the reason to msg, so this method only
            // hides the loader.
            if (ValidateEntry())
            {         
                // The card number and security code are not kept.
                PlayerPrefs.DeleteKey("CardNumber");
                PlayerPrefs.SetString("NameOnCard",txtNameoncard.text.Trim());
                PlayerPrefs.SetString("ExpiryDateMM", txtExpirationMM.text.Trim());
                PlayerPrefs.SetString("ExpiryDateYYYY",txtExpirationYYYY.text.Trim());
                PlayerPrefs.DeleteKey("CVV");

				// Trimmed card values go to the service together with the trip id. The lambda runs
				// when the coroutine delivers the response text.
				StartCoroutine(ServiceHelper.GetAuthorizeddotnetExpress(User_Trip_selectCancel.TripId, txtCardNumber.text.Trim(), txtSecuritycode.text.Trim(), txtExpirationMM.text.Trim(), txtExpirationYYYY.text.Trim(), (string www) =>
                                                                         {
                    Debug.Log(www);

					var N = SimpleJSON.JSON.Parse(www);
					if (N != null)
					{
						// A missing success key reads as 0, which takes the failure branch.
						int success =N["success"].AsInt;
						string message = N["Message"].Value;
				
						if (success == 1)
						{
							msg.text = "Payment completed successfully.";
                            Application.LoadLevel("User_MyTrip");
						}
						else
						{
							// Removes any literal "null" text the service puts in its message.
							msg.text = message.Replace("null",string.Empty);
							imgLoader.enabled = false;
							imgLoaderPanel.enabled = false;
						}
					}
					else
					{
						msg.text = "Please try again later.";
						imgLoader.enabled = false;
						imgLoaderPanel.enabled = false;
					}
				}));
            }
            else
            {
                imgLoader.enabled = false;
                imgLoaderPanel.enabled = false;

            }
        }catch(Exception) 
        {
            
        }
    }
    private bool ValidateEntry()
    {
        bool result = false;
        
        try
        {
            // Untrimmed lengths are checked here, so a field of only spaces passes this test but
            // then fails the trimmed-length checks below.
            if (txtCardNumber.text.Length > 0 &&  txtNameoncard.text.Length > 0 && txtSecuritycode.text.Length > 0 && txtExpirationMM.text.Length > 0 && txtExpirationYYYY.text.Length > 0)
            {
                // Rules are checked in order, and msg gets the first one that fails. Only the
                // lengths of the card number and security code are checked.
                if (txtCardNumber.text.Trim().Length == 16)
                {
                    if (txtSecuritycode.text.Trim().Length == 3 || txtSecuritycode.text.Trim().Length == 4)
                    {
                        if (txtExpirationMM.text.Trim().Length == 2 && txtExpirationYYYY.text.Trim().Length == 4)
                        {
                            // Convert.ToInt16 throws on non-numeric text such as "ab", which the
                            // catch below reports as an invalid expiration date. For "07", month
                            // is 7 and passes. For "13", the range check fails.
                            int month = Convert.ToInt16(txtExpirationMM.text.Trim());
                            if (month > 0 && month <= 12)
                            {
                                result = true;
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

        return result;
    }
    
    private void LoadData()
    {
        // Fetches the saved card for ServiceHelper.CurrentUserID. An ExpiryDate containing '-' is
        // split, with the first piece going to the month field and the second to the year field.
        StartCoroutine(ServiceHelper.GetUserCardDetails(ServiceHelper.CurrentUserID, (string www) => {
            Debug.Log(www);

            var N = SimpleJSON.JSON.Parse(www);
            if (N != null)
            {
                txtCardNumber.text =N["CardNumber"].Value;
                txtNameoncard.text = N["NameOnCard"].Value;
                string ExpiryDate = N["ExpiryDate"].Value;
                if (ExpiryDate.Contains("-"))
                {
                    string[] expiry = ExpiryDate.Split('-');
                    txtExpirationMM.text = expiry[0];
                    txtExpirationYYYY.text = expiry[1];
                }
                imgLoader.enabled = false;
                imgLoaderPanel.enabled = false;
            }
            else
            {
                imgLoader.enabled = false;
                imgLoaderPanel.enabled = false;
            }
        }));
    }
}
