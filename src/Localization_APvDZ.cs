// The language of the texts; the game's data is written in one language.
public static class Localization_APvDZ
{
	public enum LANGUAGE
	{
		ENGLISH
	}

	public static LANGUAGE language = LANGUAGE.ENGLISH;
}
