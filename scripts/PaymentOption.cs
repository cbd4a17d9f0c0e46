/*
 * Payment choice screen. PayPal opens the site's PayPal page for the selected trip in the browser
 * and then returns to the trip list; Express Credit and Back only switch scenes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class PaymentOption : MonoBehaviour {
	/// <summary>
	/// Start Events
	/// </summary>
	void Start () {
		
	}
	
	/// <summary>
	/// Update events
	/// </summary>
	void Update () {
		
	}

	public void Paypal(){
		// Acts only for an unpaid trip; otherwise the button does nothing.
		if (User_Trip_selectCancel.Paid == 0) {

			StartCoroutine ( ServiceHelper.GetBusinessAccount((string www) => {
				Debug.Log(www);
				SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
				int success=jsonData["success"].AsInt;
				// Opens PayPal only when the business account request reports success 1; otherwise
				// the screen stays.
				if(success == 1){
					
					
					string siteurl = ServiceHelper.SiteUrl;
					siteurl = siteurl + "paypal/index?tripid=" + User_Trip_selectCancel.TripId;
					Application.OpenURL(siteurl);
                    Application.LoadLevel("User_MyTrip");
				}
			}));
		}
	}
	public void ExpressCredit(){
		Application.LoadLevel("Paypal_Express_CheckOut");
	}

	public void Back(){
		Application.LoadLevel("User_Trip_selectorCancel");
	}



}
