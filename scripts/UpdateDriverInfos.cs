using UnityEngine;

/// <summary>
/// The driver's settings screen (outside this part). IsEditable above 0 opens the driver sign-up
/// screens in edit mode for DrverID and UserID.
/// </summary>
public class UpdateDriverInfos : MonoBehaviour
{
    public static int IsEditable = 0;
    public static long DrverID = 0;
    public static long UserID = 0;
}
