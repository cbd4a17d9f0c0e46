using UnityEngine;
using System.Net.Mail;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Data for one driver row offered for a trip, with yes and no buttons.
/// </summary>
public class ctrl_Driver : MonoBehaviour {

	public Text name;
	public Image carImage;
	public Image DriverImage;
	public Text Rate;
	public long DriverID;
	public long TripID;
	public Button btnYES ;
	public Button btnNO;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
