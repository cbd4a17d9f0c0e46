/*
 * Builds a scrolling list of one user's trips. LoadData asks the service for the trips, clears the
 * panel and creates one ctl_UserTripItem per trip. Each row is sized from its line count and
 * stacked below the previous one. A click stores the chosen trip and opens the next scene.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Net.Mail;
using System.Net;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SimpleJSON;

public class test_scene_scrollview : MonoBehaviour {
	public GameObject Panel;
	public GameObject ctl_UserTripItem;
	public Sprite PaidCheck;	
	public Sprite UnPaidCircle;	
	public Sprite PendingInvoice;
	
	// Use this for initialization
	void Start () {
		// The list is loaded for this fixed user ID.
		ServiceHelper.CurrentUserID=10228;
		LoadData ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void LoadData(){
		
		StartCoroutine (ServiceHelper.GetUserTripByUserID (ServiceHelper.CurrentUserID, (string www) => {
			
			Debug.Log (www);
			var resp1 = JSON.Parse (www);
			float LastBtnPositionY=0;
			// An empty list leaves the items already in the panel untouched.
			if(resp1.Count>0){
				
				foreach(Transform child in Panel.GetComponent<Transform>())
				{
					Destroy(child.gameObject);
				}
				for(int i=0;i<resp1.Count;i++){
					
					string Status=string.Empty;
					// A trip with status New is shown as waiting for the user to confirm.
					if(resp1[i]["Status"].Value=="New"){
						Status="Waiting for You To Confirm";
					}else{
						Status=resp1[i]["Status"].Value;
					}
					string txtInfo=string.Empty+"$"
						+Convert.ToDecimal(resp1[i]["EstimatedFare"].Value)+" "
							+resp1[i]["GoodDescription"].Value
							+"\n";
					txtInfo=txtInfo+Status+"\n";
					
					txtInfo=txtInfo+"From: "
						+resp1[i]["StartPoint"].Value
							+"\n";
					txtInfo=txtInfo+"To: "
						+resp1[i]["EndPoint"].Value.Replace("|","\n")
							;
					
					// Example: one end point gives the four lines fare, status, From and To, so 3
					// newlines. Each extra end point split on '|' adds one more.
					int num_Rows =txtInfo.Count(c => c == '\n') ;
					
					GameObject newButton = UnityEngine.Object.Instantiate (ctl_UserTripItem) as GameObject;
					newButton.transform.SetParent (Panel.transform,false);
					RectTransform rectTransform = newButton.GetComponent<RectTransform> ();
					Vector2 mypos = new Vector2 (0f, 0f);
					// The row is placed below all earlier rows, using the sum of their heights.
					rectTransform.anchoredPosition = new Vector2 (0f, -LastBtnPositionY);
					rectTransform.sizeDelta = mypos;
					int Paid=Convert.ToInt16(resp1[i]["Paid"].Value);
					Button btnGo = newButton.GetComponent<ctl_UserTripItem> ().btnGo;
					AddListenerGoNext(btnGo, newButton);
					
					
					newButton.GetComponent<ctl_UserTripItem> ().TripID=Convert.ToInt64(resp1[i]["TripID"].Value);
					newButton.GetComponent<ctl_UserTripItem> ().Paid = Paid;
					newButton.GetComponent<ctl_UserTripItem> ().DriverID =Convert.ToInt64(resp1[i]["DriverID"].Value);
					newButton.GetComponent<ctl_UserTripItem> ().TotalDriverSignedUp =Convert.ToInt16(resp1[i]["TotalDriverSignedUp"].Value);
					newButton.GetComponent<ctl_UserTripItem> ().DriverCurrentDistance =Convert.ToDouble(resp1[i]["Distance"].Value);
					
					// These static fields are overwritten for every unpaid trip, so the last
					// unpaid trip in list order is the one they keep.
					if (Paid == 0) {
						string TripDescription=@"Fare($): "+Convert.ToDecimal(resp1[i]["EstimatedFare"].Value)+"\n\n";
						TripDescription=TripDescription+"\nStart: "+resp1[i]["StartPoint"].Value+"\n";
						TripDescription=TripDescription+"\nEnd: "+resp1[i]["EndPoint"].Value.Replace("|","\n")+"\n";
						TripDescription=TripDescription+"\nPackage: "+resp1[i]["GoodDescription"].Value+"\n\n";
						
						User_UnPaidTrip.TripDescription=TripDescription;
						User_UnPaidTrip.tripid=Convert.ToInt64(resp1[i]["TripID"].Value);
						User_UnPaidTrip.fare=Convert.ToString(Convert.ToDecimal(resp1[i]["EstimatedFare"].Value));
						User_UnPaidTrip.start=resp1[i]["StartPoint"].Value;
						User_UnPaidTrip.end=resp1[i]["EndPoint"].Value.Replace("|","\n");
					}
					// This changes only the item's Status field. txtInfo was already built with
					// the earlier text.
					if(Status=="Drivers are available" && Convert.ToInt16(resp1[i]["TotalDriverSignedUp"].Value)>0){
						Status=Convert.ToInt16(resp1[i]["TotalDriverSignedUp"].Value)+" drivers signed up";
					}
					// Example: a 35-character status keeps its first 30 characters.
					if(Status.Length>30){Status=Status.Substring(0,30);}
					newButton.GetComponent<ctl_UserTripItem> ().Status=Status;
					
					
					if(Paid==0){
						newButton.GetComponent<ctl_UserTripItem> ().imgPaid.sprite=UnPaidCircle;
					}else{
						newButton.GetComponent<ctl_UserTripItem> ().imgPaid.sprite=PaidCheck;
					}
					
					newButton.GetComponent<ctl_UserTripItem> ().txtItemContent.text = txtInfo;
					// With 3 newlines the row is 350+80×1=430; with 4 it is 510.
					float rowHeight=350+(80*(num_Rows-2));
					LastBtnPositionY=LastBtnPositionY+rowHeight;
					
					RectTransform myRTransform = btnGo.GetComponent<RectTransform> ();
					// The button is as tall as its own row.
					myRTransform.sizeDelta = new Vector2 (0f, rowHeight);
				}
				
			}
			
			
		}));
		
	}
	
	private void AddListenerGoNext ( Button b,GameObject newButton) {
		Debug.Log("================AddListenerGoNext=====================");
		
		// Each lambda captures its own row, so every button opens the trip it was built for.
		b.GetComponent<Button>().onClick.AddListener(() => {
			GoNext(newButton);
		});
		
		
		
	}
	
	
	/// <summary>
	/// Passes the row's trip ID and payment flag through User_MyTrip's static fields. It saves
	/// User_MyTrip as the back target, then loads the next scene.
	/// </summary>
	private void GoNext(GameObject newButton)
	{
		User_MyTrip.SelectedTripId=newButton.GetComponent<ctl_UserTripItem> ().TripID;
		User_MyTrip.Paid=newButton.GetComponent<ctl_UserTripItem> ().Paid;
		
		
		PlayerPrefs.SetString ("LastScene", "User_MyTrip");
		Application.LoadLevel ("User_Trip_selectorCancel");
		
	}
}
