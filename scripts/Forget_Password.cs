/*
 * Sends the entered email to the forgot-password service and shows the Message field of its JSON
 * reply; Back returns to the Login scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class Forget_Password : MonoBehaviour {

	public InputField txtEmail;
	public Text txtmsg;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Back()
    {
        Application.LoadLevel("Login");
    }

	public void ForgetPassword()
	{

		StartCoroutine (ServiceHelper.GetForgetPassword (txtEmail.text, (www) => 
			{

			Debug.Log (www);
			var obj = JSON.Parse(www);
			txtmsg.text = obj["Message"].Value;


				
			}
		)
		);



	}

}
