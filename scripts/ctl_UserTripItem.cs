/*
 * Holds one trip row for the trip list. test_scene_scrollview fills its IDs, payment flag, driver
 * count, distance, status, paid icon and text, and hooks btnGo.
 */
using UnityEngine;

using Newtonsoft.Json;

using SimpleJSON;
using UnityEngine.UI;


using UnityEngine.EventSystems;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.SceneManagement;
using System.Net.Mail;
using System.Net;

public class ctl_UserTripItem : MonoBehaviour {
	
	
	public Text txtItemContent;
	public Button btnGo;
	public Image imgPaid;
	public GameObject pnl;
	/// <summary>
	/// Both are filled from the trip list response in test_scene_scrollview.
	/// </summary>
	public long TripID, DriverID;
	public double DriverCurrentDistance;
	public int Paid, TotalDriverSignedUp;
	public int TripStatusID;
	public string Status;
	/// <summary>
	/// Declared here but not set by test_scene_scrollview.
	/// </summary>
	public string StartPoint, EndPoint, Fare, OrderPrice; 
	// Use this for initialization
	void Start () {
		RectTransform btnRect = btnGo.GetComponent<RectTransform> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
