/*
 * Collects the credit and licence details of driver sign-up into static fields, checks the
 * required ones and loads the next page, where they are converted and submitted. Start carries the
 * user ID forward from the address page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriverSignUp_3 : MonoBehaviour {

	public InputField txtCreditLimit;
	public InputField txtDateOfBirth;
	public InputField txtCreditCardNumber;
	public InputField txtCreditCardExpireDate;
	public InputField txtCreditCardSecurityCode;
	public InputField txtDriverLicense;
	public Text msg;

	public static long UserID;
	public static string CreditLimit;
	public static string DateOfBirth;
	public static string CreditCardNumber;
	public static string CreditCardExpireDate;
	public static string CreditCardSecurityCode;
	public static string DriverLicense;

	void Start () {
		UserID = DriverSignUp_2.UserID;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Clear()
	{
		txtCreditLimit.text = string.Empty;
		txtDateOfBirth.text = string.Empty;
		txtCreditCardNumber.text = string.Empty;
		txtCreditCardExpireDate.text = string.Empty;
		txtCreditCardSecurityCode.text = string.Empty;
		txtDriverLicense.text = string.Empty;
		msg.text = string.Empty;
	}

	public void CreateDriver()
	{
		msg.text = string.Empty;

		CreditLimit = txtCreditLimit.text;
		DateOfBirth = txtDateOfBirth.text;
		CreditCardNumber = txtCreditCardNumber.text;
		// Appends day 01 so that a year-month entry becomes a full date for Convert.ToDateTime on
		// the next page.
		CreditCardExpireDate = txtCreditCardExpireDate.text + "-01";
		CreditCardSecurityCode = txtCreditCardSecurityCode.text;
		DriverLicense = txtDriverLicense.text;

		// Checks the raw expiry text, because the suffixed value is never empty. Date of birth is
		// not required here, although the next page parses it.
		if (CreditLimit.Length>0 && CreditCardSecurityCode.Length > 0 && CreditCardNumber.Length > 0 && txtCreditCardExpireDate.text.Length > 0 && DriverLicense.Length > 0) {
			Application.LoadLevel ("DriverSignUp_4");
		} 
		else 
		{
			msg.text = "**Some required fields are blenk.";
		}
	}


}
