using UnityEngine;
using UnityEngine.UI;

public class FBMenuSlot : MonoBehaviour
{
    public Text position; // best plate
    public RawImage avatar; // users avatar
    public Text playerName; // user name
    public Text score; // users result string
    /// <summary>
    /// FBMenu shows this only on empty rows after the first.
    /// </summary>
    public GameObject inviteButton;
}
