// The store's products, numbered as AM_Purchase's product list; 0..4 are the coin packs of CONST.PRICE_COINS.
public enum APvDZ_ITEM
{
	UPGRADE = 7,
	DISCOUNT_PARTIAL = 11,
	DISCOUNT_COMPLETE = 12,
	DISCOUNT_GROUP = 13,
	DISCOUNT_PACK = 14,
	COINS_50K = 15,
	STACK = 18,
	MEDAL_1 = 18,
	DOUBLE = 21
}
