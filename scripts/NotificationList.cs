/*
 * Shows the notification list and a count badge for the current driver or user. Start decides who
 * is viewing (ForUser 0 for a driver, 1 for a user) from the ServiceHelper IDs, fills the list
 * once through AddData, and polls every 10 seconds through GetNotification to refresh only the
 * badge. Activating a row stores its trip and notification IDs in static fields and reports the
 * notification to the service. It then opens the user trip screen, or, for a driver, fetches the
 * trip data and opens the driver trip buttons. The static fields pass these values to other
 * scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Endgame;

public class NotificationList : MonoBehaviour
{
    /// <summary>
    /// One parsed entry from the reply's "NotificationDetails" array. Only Description, TripID,
    /// DriverID and NotificationID reach a list row.
    /// </summary>
    public class NotificationDetails
    {
        public long NotificationID { get; set; }
        public long TripID { get; set; }
        public long UserID { get; set; }
        public string Description { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public int Read { get; set; }
        public int ForUser { get; set; }
        public long DriverID { get; set; }
        public string DateDiff { get; set; }
    }
    private const int columnWidthCount = 3;

    public ListView ListView;
    public Text txtNoteCount;
    /// <summary>
    /// Static so other scenes and later calls can read the selected IDs.
    /// </summary>
    public static long DriverID, UserID, NotificationID, SelectedTripId, TripId;
    public static int Paid;
    /// <summary>
    /// 0 for a driver, 1 for a user. It is sent to the notification service and decides which scene
    /// an activated row or MyTrip opens.
    /// </summary>
    int ForUser = 0;
    public static long TripStatusID;
    private int[] columnWidths = new int[columnWidthCount];
    private int[] columnWidthStates;
    /// <summary>
    /// Reads the live column count. columnWidthStates is sized from it after the header is added.
    /// </summary>
    private int columnCount { get { return ListView.Columns.Count; } }

    /// <summary>
    /// Start Listview
    /// </summary>
    void Start()
    {
        DriverID = ServiceHelper.CurrentDriverID;
        UserID = ServiceHelper.CurrentUserID;
        // A driver ID wins when both IDs are positive.
        if (DriverID > 0)
            ForUser = 0;
        else if (UserID > 0)
            ForUser = 1;

        AddData();
        // InvokeRepeating calls the method by name, first at 0 seconds and then every 10 seconds,
        // so the string must match GetNotification. The first poll runs alongside AddData's
        // request.
        InvokeRepeating("GetNotification", 0.0f, 10.0f);
        ListView.ItemActivate += OnItemActivated;
    }

    /// <summary>
    /// Update call every frames
    /// </summary>
    void Update()
    {
    }
    /// <summary>
    /// Get Notification status as per TripStatus
    /// </summary>
    private void GetNotification()
    {
        StartCoroutine(ServiceHelper.GetNotification(UserID, DriverID, ForUser, (string www) =>
        {
            Debug.Log(www);
            SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
            // A reply with no fields leaves the badge unchanged.
            if (jsonData.Count > 0)
            {
                int NotificationCount = jsonData["NotificationCount"].AsInt;
                txtNoteCount.text = Convert.ToString(NotificationCount);
            }
        }));
    }
    /// <summary>
    /// Add list data
    /// </summary>
    public void AddData()
    {
        Debug.Log("AddData:::::Function called");
        if (ListView != null)
        {
            ListView.Items.Clear();
            ListView.SuspendLayout();
            {
                ListView.Items.Clear();
                ColumnHeader headerFirst = new ColumnHeader();
                headerFirst.Text = "Trips";
                ListView.Columns.Add(headerFirst);

                // Sized after the header is added, so it holds one entry when AddData runs on a
                // fresh list.
                columnWidthStates = new int[columnCount];
                List<NotificationDetails> notificationDetails = new List<NotificationDetails>();

                // The coroutine returns before the reply arrives, so rows are added in this
                // callback after ResumeLayout has already run.
                StartCoroutine(ServiceHelper.GetNotification(UserID, DriverID, ForUser, (string www) =>
                {
                    Debug.Log(www);
                    SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
                    if (jsonData.Count > 0)
                    {
                        int NotificationCount = jsonData["NotificationCount"].AsInt;
                        txtNoteCount.text = Convert.ToString(NotificationCount);
                        Debug.Log(jsonData["NotificationDetails"]);
                        if (NotificationCount > 0)
                        {
                            // Reads exactly NotificationCount entries by index from the
                            // "NotificationDetails" array.
                            for (int i = 0; i < NotificationCount; i++)
                            {
                                NotificationDetails notificationDetail = new NotificationDetails();
                                notificationDetail.NotificationID = Convert.ToInt64(jsonData["NotificationDetails"][i]["NotificationID"].Value);
                                notificationDetail.TripID = Convert.ToInt64(jsonData["NotificationDetails"][i]["TripID"].Value);
                                notificationDetail.UserID = Convert.ToInt64(jsonData["NotificationDetails"][i]["UserID"].Value);
                                notificationDetail.Description = jsonData["NotificationDetails"][i]["Description"].Value;
                                notificationDetail.CreatedDate = Convert.ToDateTime(jsonData["NotificationDetails"][i]["CreatedDate"].Value);
                                notificationDetail.Read = Convert.ToInt16(jsonData["NotificationDetails"][i]["Read"].Value);
                                notificationDetail.ForUser = Convert.ToInt16(jsonData["NotificationDetails"][i]["ForUser"].Value);
                                notificationDetail.DriverID = Convert.ToInt64(jsonData["NotificationDetails"][i]["DriverID"].Value);
                                notificationDetail.DateDiff = jsonData["NotificationDetails"][i]["DateDiff"].Value;
                                notificationDetails.Add(notificationDetail);
                            }
                        }
                    }
                    foreach (var textdata in notificationDetails)
                    {
                        string ItemData = textdata.Description;
                        string NotificationData = string.Empty;
                        Debug.Log(ItemData.Length);
                        // Long descriptions are split into lines: the first 39 characters, then
                        // 40-character pieces. A 100-character text becomes 0-38, 39-78 and 79-99.
                        // Above 120 characters, only three lines are kept, followed by dots.
                        if (ItemData.Length > 120)
                        {
                            NotificationData = ItemData.Substring(0, 39) + "\n" + ItemData.Substring(39, 40) + "\n" + ItemData.Substring(79, 40) + "\n  .....";
                        }
                        else
                        if (ItemData.Length > 80)
                        {
                            NotificationData = ItemData.Substring(0, 39) + "\n" + ItemData.Substring(39, 40) + "\n" + ItemData.Substring(79);
                        }
                        else
                            if (ItemData.Length > 40)
                        {
                            NotificationData = ItemData.Substring(0, 39) + "\n" + ItemData.Substring(39);
                        }
                        else
                        {
                            NotificationData = ItemData;
                        }
                        Debug.Log(textdata.DateDiff);
                        AddListViewItem(NotificationData, Convert.ToString(textdata.TripID), textdata.DriverID, textdata.NotificationID);
                    }
                }));

            }
            ListView.ResumeLayout();

            {
                // Configure initial column widths.
                columnWidths[0] = 100;
                columnWidths[1] = -1;
                columnWidths[2] = -2;

                // Set the initial column width states.
                for (int i = 0; i < columnCount; ++i)
                    columnWidthStates[i] = 0;
                // The single "Trips" column gets a fixed width of 750.
                ListView.Columns[0].Width = 750;
            }
        }
    }
    /// <summary>
    /// Add up key data to an array of text for list
    /// </summary>
    /// <param name="data"></param>
    /// <param name="TripId"></param>
    /// <param name="driverid"></param>
    /// <param name="NotificationID"></param>
    private void AddListViewItem(string data, string TripId, long driverid, long NotificationID)
    {
        ListViewItem item = new ListViewItem(data);
        // The trip ID is kept as a string in Tag and read back with Convert.ToInt64 when the row
        // is activated.
        item.Tag = TripId;
        item.DriverID = driverid;
        item.NotificationID = NotificationID;
        ListView.Items.Add(item);
    }
    /// <summary>
    /// Based on tag it loads corresponding notification
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnItemActivated(object sender, EventArgs e)
    {
        ListView lv = (ListView)sender;
        ListViewItem item = lv.SelectedItems[0];
        try
        {
            SelectedTripId = Convert.ToInt64(item.Tag);
            TripId = Convert.ToInt64(item.Tag);
            Paid = item.Paid;
            NotificationID = Convert.ToInt64(item.NotificationID);
            DriverID = item.DriverID;
            TripStatusID = Convert.ToInt64(item.TripStatusID);
            // Starts the notification request and goes on without waiting; its reply is only
            // logged and parsed.
            UpdateNotificationData();// call update api 
            // A user goes to the trip cancel screen with the trip ID copied into User_MyTrip and
            // ServiceHelper. A driver goes through LoadPackageData.
            if (ForUser > 0)
            {
                User_MyTrip.SelectedTripId = TripId;
                User_MyTrip.Paid = Paid;
                ServiceHelper.CurrentSelectedTripID = TripId;
                SelectedTripId = TripId;
                Application.LoadLevel("User_Trip_selectorCancel");
            }
            else
            {
                LoadPackageData();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }

    /// <summary>
    /// Load package data
    /// </summary>
    private void LoadPackageData()
    {
        try
        {

            StartCoroutine(ServiceHelper.GetUserTripAndtripToDriverData(TripId, (string www) =>
            {
                Debug.Log(www);
                SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
                Debug.Log("Trip Count : " + jsonData["trip"].Count);
                // Only when the reply's "trip" object has fields are the status and driver copied
                // into DriverViewTripList and the scene loaded; otherwise the screen stays as it
                // is.
                if (jsonData["trip"].Count > 0)
                {
                    TripStatusID = Convert.ToInt64(jsonData["trip"]["TripStatusID"]);
                    Debug.Log("Notification TripStatusID : " + TripStatusID);
                    DriverID = Convert.ToInt64(jsonData["trip"]["DriverID"]);
                    Debug.Log("Notification TripStatusID : " + TripStatusID + " DriverID = " + DriverID + " TripID = " + TripId);
                    DriverViewTripList.DriverID = DriverID;
                    DriverViewTripList.TripID = TripId;
                    DriverViewTripList.TripStatusID = TripStatusID;
                    Application.LoadLevel("DriverTripButtons");
                }

            }));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }

    }
    /// <summary>
    /// Update notification status
    /// </summary>
    private void UpdateNotificationData()
    {
        StartCoroutine(ServiceHelper.GetTripDetailsByNotificationID(NotificationID, DriverID, (string www) =>
        {
            Debug.Log(www);
            SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(www);
        }));
    }
    /// <summary>
    /// go back to mytrip screen
    /// </summary>
    public void MyTrip()
    {
        // The back button picks the trip list that matches the viewer type chosen in Start.
        if (ForUser > 0)
            Application.LoadLevel("User_MyTrip");
        else
            Application.LoadLevel("DriverViewTripList");
    }
}
