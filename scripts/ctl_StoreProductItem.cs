/*
 * Holds the button, the name, price and description labels, and the product ID, name, description
 * and price for one product entry. Start and Update do nothing.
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

public class ctl_StoreProductItem : MonoBehaviour {

	public Button  btnGo;
	
	public Text txtProductname;
	public Text txtProductprice;
	public Text txtProductdesc;
	public long ProductID;
	public string Productname;
	public string Productdescription;
	public decimal Price;


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
