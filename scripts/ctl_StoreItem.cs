/*
 * Holds the button, two labels and the store and owner fields for one store entry. Start and
 * Update do nothing.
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

public class ctl_StoreItem : MonoBehaviour {

	public Button  btnGo;
	/// <summary>
	/// The button label and the distance label are declared together.
	/// </summary>
	public Text btnGoText, btnDistanceText;
	public long UserID;
	public long StoreID;
	public string Username;
	public string FirstName;
	public string LastName;
	public string Phone;
	public string Address;
	public string City;
	public string ProvinceState;
	public string Country;
	public string PostalCode;
	public string BusinessName;
	public int Category;
	


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
