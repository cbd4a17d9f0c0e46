/*
 * Runs the login screen. On start it copies the pending trip from FirstScene, sends a user who is
 * already signed in straight to the right scene, and makes the three menu buttons fully
 * transparent; each frame after that fades the buttons in one after another. PostRequest checks
 * the email and password, calls the login service, and stores the returned user in ServiceHelper
 * and PlayerPrefs. It then asks for a driver ID to choose between the driver trip list, attaching
 * the pending trip to the user, or the user's trip list. Each scene change first sets "LastScene"
 * to "Login", and Escape loads whatever scene "LastScene" names.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System;
/// <summary>
/// Login class
/// </summary>
public class Login : MonoBehaviour
{
    public InputField txtEmail, txtPassword;
    public Text msg;
    /// <summary>
    /// TripID is copied from FirstScene.TripID in Start. When it is above zero, a non-driver login
    /// attaches that trip to the user instead of going straight to the trip list. UserID and
    /// DriverID hold the IDs returned by the latest login replies.
    /// </summary>
    public static long TripID, UserID, DriverID;
    /// <summary>
    /// Counts frames up to 3000 and picks which buttons Update fades in.
    /// </summary>
    private int ClockTicks;
    public GameObject ButtonLogin,
        ButtonFirstTime, ButtonRestart, ButtonLoginImage, ButtonFirstTimeImage, ButtonRestartImage,
        ButtonLoginText,
        ButtonFirstTimeText,
        ButtonRestartText,
        LoadingScreen;
    // Cache Instance
    private static Login instance;
    /// <summary>
    /// Shown while a request is pending and hidden again whenever a request ends in a message or an
    /// in-screen result.
    /// </summary>
    public Image imgLoader, imgLoaderBackground;
    /// <summary>
    /// Frames per fade stage. With 10, only the login button fades during ticks 0-9, the first-time
    /// button joins at 10, and the restart button joins at 20.
    /// </summary>
    private int ShowPictureInterval = 10;
    /// <summary>
    /// Alpha added per frame. At .05 a graphic goes from 0 to opaque in 20 frames, and an icon
    /// capped at half opacity gets there in about 10 frames.
    /// </summary>
    private float FadeSpeed = .05f;

    /// <summary>
    /// Start events of login activity
    /// </summary>
    void Start()
    {
        imgLoader.enabled = false;
        imgLoaderBackground.enabled = false;
        // Must be copied before CheckIsLogged, which reads TripID to decide whether to attach the
        // trip.
        TripID = FirstScene.TripID;
        // May request a scene load. HideAllLogo still runs on this frame, so the buttons start
        // invisible if the screen stays.
        CheckIsLogged();
        HideAllLogo();
    }
    /// <summary>
    /// Update events of login activity
    /// </summary>
    void Update()
    {
        // The cap keeps the counter small; once it passes 20 it stays in the last branch, where
        // all three buttons keep fading.
        if (ClockTicks < 3000)
        {
            ClockTicks++;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            // Returning here skips the fade calls on the frame the load is requested.
            Application.LoadLevel(PlayerPrefs.GetString("LastScene"));
            return;
        }
        // For example, ClockTicks 5 fades only the login button, 15 adds the first-time button,
        // and 25 fades all three.
        if (ClockTicks < ShowPictureInterval)
        {
            FadingIn(ButtonLogin);
            FadingInText(ButtonLoginText);
            FadingInImage(ButtonLoginImage);
        }
        else if (ClockTicks < (ShowPictureInterval + ShowPictureInterval))
        {
            FadingIn(ButtonLogin);
            FadingIn(ButtonFirstTime);
            FadingInText(ButtonLoginText);
            FadingInText(ButtonFirstTimeText);
            FadingInImage(ButtonLoginImage);
            FadingInImage(ButtonFirstTimeImage);
        }
        else
        {
            FadingIn(ButtonLogin);
            FadingIn(ButtonRestart);
            FadingIn(ButtonFirstTime);
            FadingInText(ButtonLoginText);
            FadingInText(ButtonRestartText);
            FadingInText(ButtonFirstTimeText);
            FadingInImage(ButtonLoginImage);
            FadingInImage(ButtonRestartImage);
            FadingInImage(ButtonFirstTimeImage);
        }
    }
    private static bool InstanceExists()
    {
        if (!instance)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Adds FadeSpeed to the Image alpha on every call with no cap of its own, unlike
    /// FadingInImage.
    /// </summary>
    private void FadingIn(GameObject Logo)
    {
        Color LogoColor = Logo.GetComponent<Image>().color;
        LogoColor.a += FadeSpeed;
        Logo.GetComponent<Image>().color = LogoColor;
    }

    private void FadingInImage(GameObject Logo)
    {
        Color LogoColor = Logo.GetComponent<Image>().color;
        // Stops once alpha reaches 0.5, so the button icons settle at about half opacity.
        if (LogoColor.a < 0.5f)
        {
            LogoColor.a += FadeSpeed;
            Logo.GetComponent<Image>().color = LogoColor;
        }
    }

    private void FadingInText(GameObject Logo)
    {
        Color LogoColor = Logo.GetComponent<Text>().color;
        LogoColor.a += FadeSpeed;
        Logo.GetComponent<Text>().color = LogoColor;
    }

    /// <summary>
    /// Sets alpha to 0 on all nine button graphics so the fades in Update start from invisible.
    /// </summary>
    private void HideAllLogo()
    {
        HideLogo(ButtonLogin);
        HideLogo(ButtonRestart);
        HideLogo(ButtonFirstTime);
        HideLogo(ButtonLoginImage);
        HideLogo(ButtonRestartImage);
        HideLogo(ButtonFirstTimeImage);
        HideText(ButtonLoginText);
        HideText(ButtonRestartText);
        HideText(ButtonFirstTimeText);
    }
    private void HideLogo(GameObject Logo)
    {
        Color LogoColor = Logo.GetComponent<Image>().color;
        LogoColor.a = 0;
        Logo.GetComponent<Image>().color = LogoColor;
    }

    private void HideText(GameObject Logo)
    {
        Color LogoColor = Logo.GetComponent<Text>().color;
        LogoColor.a = 0;
        Logo.GetComponent<Text>().color = LogoColor;
    }

    /// <summary>
    /// Posts login request
    /// </summary>
    public void PostRequest()
    {
        // The loader is shown up front; each branch that ends with a message below hides it again.
        imgLoader.enabled = true;
        imgLoaderBackground.enabled = true;
        msg.color = Color.red;
        msg.text = string.Empty;
        if (txtEmail.text.Length > 0 && txtPassword.text.Length > 0)
        {
            Regex objRegex = new Regex(@"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@" + @"(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
            if (!objRegex.IsMatch(txtEmail.text.Trim()))
            {
                msg.text = "Invalid email";
                imgLoader.enabled = false;
                imgLoaderBackground.enabled = false;
            }
            else
            {
                // Sends the trimmed email and password. The callback runs when the coroutine
                // finishes, possibly many frames later.
                StartCoroutine(ServiceHelper.Login(txtEmail.text.Trim(), txtPassword.text.Trim(), (string www) =>
                {
                    Debug.Log(www);
                    SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
                    if (jsonData != null)
                    {
                        // These fields are written before the ID check, so ServiceHelper holds
                        // them even when the reply reports a failed login. The user name is taken
                        // from "Message" and upper-cased.
                        UserID = jsonData["ID"].AsInt;
                        ServiceHelper.CurrentUserID = UserID;
                        ServiceHelper.CurrentUserEmail = txtEmail.text.Trim();
                        ServiceHelper.CurrentUserName = jsonData["Message"].Value.ToUpper();
                        if (UserID > 0)
                        {
                            // Convert.ToInt32 throws an OverflowException for a long ID outside
                            // the int range.
                            PlayerPrefs.SetInt("AppCurrentUserID", Convert.ToInt32(ServiceHelper.CurrentUserID));
                            PlayerPrefs.SetString("AppCurrentUserEmail", ServiceHelper.CurrentUserEmail);
                            PlayerPrefs.SetString("AppCurrentUserName", ServiceHelper.CurrentUserName);
                            // A positive driver ID from this second request opens the driver trip
                            // list. Otherwise the pending trip, if any, decides the next step.
                            StartCoroutine(ServiceHelper.GetDriverIDByUserID(UserID, (string driverReply) =>
                            {
                                SimpleJSON.JSONNode jsonDriverData = SimpleJSON.JSON.Parse(driverReply);
                                DriverID = jsonDriverData["ID"].AsInt;
                                if (DriverID > 0)
                                {
                                    ServiceHelper.CurrentDriverID = DriverID;
                                    PlayerPrefs.SetInt("AppCurrentDriverID", Convert.ToInt32(ServiceHelper.CurrentDriverID));
                                    PlayerPrefs.SetString("LastScene", "Login");
                                    Application.LoadLevel("DriverViewTripList");
                                }
                                else
                                {
                                    Debug.Log("UserID " + UserID + "TripID " + TripID);
                                    if (TripID > 0)
                                    {
                                        // UpdateTripByUserID changes scene only after a successful
                                        // reply. The loader is hidden right away, before that
                                        // reply arrives.
                                        UpdateTripByUserID(UserID, TripID);
                                        imgLoader.enabled = false;
                                        imgLoaderBackground.enabled = false;
                                    }
                                    else
                                    {
                                        PlayerPrefs.SetString("LastScene", "Login");
                                        Application.LoadLevel("User_MyTrip");
                                    }
                                }
                            }));
                        }
                        else
                        {
                            msg.text = "Invalid login";
                            imgLoader.enabled = false;
                            imgLoaderBackground.enabled = false;
                        }
                    }
                    else
                    {
                        msg.text = "Try again.";
                        imgLoader.enabled = false;
                        imgLoaderBackground.enabled = false;
                    }
                }));
            }
        }
        else
        {
            msg.text = "Email or Password Missing.";
            imgLoader.enabled = false;
            imgLoaderBackground.enabled = false;
        }
    }
    /// <summary>
    /// UserSignUp screen
    /// </summary>
    public void UserSignUp()
    {
        PlayerPrefs.SetString("LastScene", "Login");
        Application.LoadLevel("User_SignUp_1");
    }
    /// <summary>
    /// First Scene Screen
    /// </summary>
    public void LoadFirstScene()
    {
        PlayerPrefs.SetString("LastScene", "Login");
        Application.LoadLevel("FirstScene");
    }
    /// <summary>
    /// Update trip by userid
    /// </summary>
    public bool UpdateTripByUserID(long UserID, long TripID)
    {
        // The method returns this initial value at once, because the reply is handled later in the
        // callback.
        bool result = false;
        try
        {
            // The try covers only starting the coroutine; the callback runs later, outside it. The
            // value 2 is passed through to the service as given.
            StartCoroutine(ServiceHelper.UpdateTripByUserID(UserID, TripID, 2, (string www) =>
            {
                Debug.Log(www);
                SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
                int success = jsonData["ID"].AsInt;
                // An "ID" of 1 means success. FirstScene.TripID is cleared so the trip is not
                // attached again on a later visit.
                if (success == 1)
                {
                    FirstScene.TripID = 0;
                    PlayerPrefs.SetString("LastScene", "Login");
                    Application.LoadLevel("User_MyTrip");
                }
                else
                {
                    msg.text = "Please try again.";
                }

            }));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }
        return result;
    }
    /// <summary>
    /// Forget Password screen
    /// </summary>
    public void ForgetPassword()
    {
        PlayerPrefs.SetString("LastScene", "Login");
        Application.LoadLevel("Forget_Password");
    }
    /// <summary>
    /// Check is already logged or not
    /// </summary>
    private void CheckIsLogged()
    {
        // Uses IDs left in ServiceHelper by an earlier login and makes the same three-way choice
        // as PostRequest's driver reply.
        if (ServiceHelper.CurrentUserID > 0)
        {
            if (ServiceHelper.CurrentDriverID > 0)
            {
                PlayerPrefs.SetString("LastScene", "Login");
                Application.LoadLevel("DriverViewTripList");
            }
            else if (TripID > 0)
            {
                UpdateTripByUserID(ServiceHelper.CurrentUserID, TripID);
                imgLoader.enabled = false;
                imgLoaderBackground.enabled = false;
            }
            else
            {
                PlayerPrefs.SetString("LastScene", "Login");
                Application.LoadLevel("User_MyTrip");
            }
        }
    }
}
