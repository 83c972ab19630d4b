/*
 * Shop row variants adding icon images, and a sold-out image for plants.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPowerupsSlot : ShopCoinsSlot
{
    public Image[] icons;
}


public class ShopPlantsSlot : ShopPowerupsSlot
{
    public Image soldOut;
}
