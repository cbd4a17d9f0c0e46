using UnityEngine;

/// <summary>
/// The trip's driver screen (outside this part). Its statics name the driver and trip that
/// User_SeeDriverDetail_Select shows.
/// </summary>
public class User_MyDetails : MonoBehaviour
{
    public static long Selected_DriverID = 0;
    public static long TripId = 0;
}
