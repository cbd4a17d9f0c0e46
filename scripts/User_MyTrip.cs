using UnityEngine;

/// <summary>
/// The user's trip list screen (outside this part). Its statics hand the chosen trip to the next
/// screens.
/// </summary>
public class User_MyTrip : MonoBehaviour
{
    public static long SelectedTripId = 0;
    public static int Paid = 0;
    public static long UserID = 0;
}
