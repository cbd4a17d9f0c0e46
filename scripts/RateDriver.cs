/*
 * Lets the user give the driver of a trip a rating from 1 to 5 with optional remarks. Start copies
 * the trip, driver and user ids from User_ViewTripDetails, clears the selection and loads the
 * driver's name and phone. Each star button clears all five highlights, then highlights itself and
 * records its value. Rate submits only when a value has been picked, then returns to User_MyTrip
 * after a short delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
 
public class RateDriver : MonoBehaviour
{

    public static long DriverID;
    public static long UserID;
    public static long TripID = 0;
    
    public Text txtDriver;
    public Text txtPhone;

    public Button btn1, btn2, btn3, btn4, btn5, btnRate;
    public Text msg;

    public InputField txtRemaks;
    /// <summary>
    /// Static, so the value would carry over between scene loads; Start resets it to 0, meaning
    /// nothing is selected.
    /// </summary>
    static int SelectedRate;
    /// <summary>
    /// colorblock marks the chosen button in blue, and colorReset restores the default white and
    /// grey states.
    /// </summary>
    ColorBlock colorblock = ColorBlock.defaultColorBlock;
    ColorBlock colorReset = ColorBlock.defaultColorBlock;

    // Use this for initialization
    void Start()
    {
		TripID = User_ViewTripDetails.TripID;
		DriverID = User_ViewTripDetails.DriverID;
		UserID = User_ViewTripDetails.UserID;
		SelectedRate = 0;


        colorblock.normalColor = new Color(0.05f, 0.65f, 0.95f,1);
        colorblock.highlightedColor = new Color(0.05f, 0.65f, 0.95f, 1);
        colorblock.pressedColor = new Color(0.05f, 0.65f, 0.95f, 1);

        colorReset.normalColor = new Color(1, 1, 1, 1);
        colorReset.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1);
        colorReset.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1);

        msg.enabled = false;

        LoadData();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    private void LoadData()
    {
        StartCoroutine(ServiceHelper.GetDriverDetalisByDriverID(DriverID, (string www) => {
            Debug.Log(www);

            var N = SimpleJSON.JSON.Parse(www);
            if (N != null)
            {
                // The service can return the literal text "null", which is shown as empty. A
                // missing first name still leaves the separating space.
                txtDriver.text = (N["FirstName"].Value == "null" ? string.Empty : N["FirstName"].Value) + " " + (N["LastName"].Value == "null" ? string.Empty : N["LastName"].Value);
                txtPhone.text = N["Phone"].Value == "null" ? string.Empty : N["Phone"].Value; 
             
            }
        }));
    }

    public void ButtonRate1()
    {
        // Resetting all five buttons first means only one button appears selected at a time.
        ResetButtons();
        btn1.GetComponent<Button>().colors = colorblock;
        SelectedRate =1;
    }
    public void ButtonRate2()
    {
        ResetButtons();
        btn2.GetComponent<Button>().colors = colorblock;
        SelectedRate = 2;
    }
    public void ButtonRate3()
    {
        ResetButtons();
        btn3.GetComponent<Button>().colors = colorblock;
        SelectedRate = 3;
    }
    
    public void ButtonRate4()
    {
        ResetButtons();
        btn4.GetComponent<Button>().colors = colorblock;
        SelectedRate = 4;
    }
    
    public void ButtonRate5()
    {
        ResetButtons();
        btn5.GetComponent<Button>().colors = colorblock;
        SelectedRate = 5;
    }
 
    public void Rate()
    {
        // A rate of 0 means no button has been pressed since Start.
        if (SelectedRate > 0)
        {
            StartCoroutine(ServiceHelper.GetRateDriverByUser(TripID, UserID, DriverID, SelectedRate,txtRemaks.text, (string www) =>
            {
                Debug.Log(www);

                var N = SimpleJSON.JSON.Parse(www);
                // Any parsable response is treated as success. There is no success flag to check.
                if (N != null)
                {
                    msg.enabled = true;
                    msg.text = "Thank you for your rating.";
                    // Invoke finds MyTrip by its name string, so renaming that method would stop
                    // the delayed scene change.
                    Invoke("MyTrip", 1.5f);
                    
                }
            }));
        }
        else
        {
            msg.enabled = true;
            msg.text = "Please select a rate.";
        }
    }
    
    public void Settings()
    {
        Application.LoadLevel("UserDetailsInfo");
    }
    public void MyTrip()
    {
        Application.LoadLevel("User_MyTrip");
    }
    private void ResetButtons()
    {
        btn1.GetComponent<Button>().colors = colorReset;
        btn2.GetComponent<Button>().colors = colorReset;
        btn3.GetComponent<Button>().colors = colorReset;
        btn4.GetComponent<Button>().colors = colorReset;
        btn5.GetComponent<Button>().colors = colorReset;
    }
}
