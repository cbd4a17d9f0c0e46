using UnityEngine;
using SimpleJSON;

/// <summary>
/// Script of scene User_Trip_selectorCancel, where a chosen trip is handed on: its statics carry
/// the trip to the detail, payment, package and driver screens.
/// </summary>
public class User_Trip_selectCancel : MonoBehaviour
{
    public static long TripId = 0;
    public static long UserId = 0;
    public static int Paid = 0;
    public static string Fare = string.Empty;
    public static long TripStatusID = 0;

    void Start()
    {
        TripId = User_MyTrip.SelectedTripId;
        Paid = User_MyTrip.Paid;
        UserId = ServiceHelper.CurrentUserID;

        StartCoroutine(ServiceHelper.GetTripDetailsByTripID(TripId, (string www) =>
        {
            Debug.Log(www);
            var N = JSON.Parse(www);
            if (N != null)
            {
                Fare = N["EstimatedFare"].Value;
                TripStatusID = N["TripStatusID"].AsInt;
                Paid = N["Paid"].AsInt;
            }
        }));
    }
}
