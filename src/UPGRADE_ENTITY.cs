// The plants in the shop's order.
public enum UPGRADE_ENTITY
{
	SUNFLOWER,
	TOMATO,
	PUMPKIN,
	PEAS,
	CUCUMBER,
	CORN,
	PEPPER
}
