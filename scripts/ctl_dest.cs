using UnityEngine;

using Newtonsoft.Json;

using SimpleJSON;
using UnityEngine.UI;


using UnityEngine.EventSystems;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.SceneManagement;
using System.Net.Mail;

/// <summary>
/// One destination entry in a list: its full text and index, with a select button and a cancel
/// button.
/// </summary>
public class ctl_dest : MonoBehaviour {

	
	public Button button;
	public Text buttonText;
	public Button cancel;
	public string FullDest;
	public int index;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
