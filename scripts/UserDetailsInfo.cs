using UnityEngine;

/// <summary>
/// The user's settings screen (outside this part). IsEditable above 0 opens User_SignUp_1 in edit
/// mode with the details held in objGetUserDetails.
/// </summary>
public class UserDetailsInfo : MonoBehaviour
{
    public static int IsEditable = 0;
    public static long UserID = 0;
    public static ServiceHelper.GetDriverDetails objGetUserDetails = null;
}
