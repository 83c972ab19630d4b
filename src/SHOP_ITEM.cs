// Index into ShopDesc.list: plants at slot*2 (+1 for level 2), powerups 14..20, coins 21..25, all plants 26,
// damage 27, free coins 28..30, medals 31..33, restore 34, double coins 35.
public enum SHOP_ITEM
{
	UNKNOWN = -1,
	SUNFLOWER_1 = 0,
	SUNFLOWER_2,
	TOMATO_1,
	TOMATO_2,
	PUMPKIN_1,
	PUMPKIN_2,
	PEAS_1,
	PEAS_2,
	CUCUMBER_1,
	CUCUMBER_2,
	CORN_1,
	CORN_2,
	PEPPER_1,
	PEPPER_2,
	FIRS_AID = 14,
	UNTOUCHABLE = 16,
	TOTAL_ANNIHILATION = 18,
	COINS_10 = 21,
	ADD_DAMAGE = 27,
	COINS_FREE = 28
}
