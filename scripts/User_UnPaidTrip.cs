using UnityEngine;

/// <summary>
/// The unpaid trip screen (outside this part). The trip list fills its statics with the last
/// unpaid trip.
/// </summary>
public class User_UnPaidTrip : MonoBehaviour
{
    public static string TripDescription = string.Empty;
    public static long tripid = 0;
    public static string fare = string.Empty;
    public static string start = string.Empty;
    public static string end = string.Empty;
}
