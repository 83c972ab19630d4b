/*
 * References to a shop row's caption, description lines and price text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinsSlot : MonoBehaviour
{
    public Text caption;
    public Text[] description;
    public Text price;
}
