using UnityEngine;
using System.Net.Mail;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds one cart row's product, quantity and price, plus the texts showing them.
/// </summary>
public class ctl_CartItem : MonoBehaviour {

	public Text txtProduct;
	public Text txtQty;
	public Button btnGo;
	public long ProductID;
	public int Qty;
	public decimal Price;
	public string Productname;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
