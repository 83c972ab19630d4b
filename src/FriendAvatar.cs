using UnityEngine;
using UnityEngine.UI;

// A friend's picture on the map; LevelSelectMenu places it on the friend's furthest level.
public class FriendAvatar : MonoBehaviour
{
	public RectTransform rectTransform;
	public RawImage image;
	public GameObject arrow;
}
