using UnityEngine;

/// <summary>
/// The driver's trip list screen (outside this part). Its statics hand a trip, its status and its
/// driver to DriverTripButtons.
/// </summary>
public class DriverViewTripList : MonoBehaviour
{
    public static long DriverID = 0;
    public static long TripID = 0;
    public static long TripStatusID = 0;
}
