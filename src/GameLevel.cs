// A level's setup: the three plant kinds it offers.
public class GameLevel
{
	public enum PLANT
	{
		NONE = 0,
		PEAS = 1,
		PUMPKIN = 2,
		TOMATO = 3,
		CUCUMBER = 4,
		PEPPER = 5,
		CORN = 6,
		SUNFLOWER = 8
	}

	public PLANT[] plants;

	public GameLevel(PLANT first, PLANT second, PLANT third)
	{
		plants = new PLANT[] { first, second, third };
	}
}
