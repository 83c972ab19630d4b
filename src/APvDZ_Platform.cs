// The platform's settings. No key or secret is set: an empty string switches a service off, and "local"
// (a placeholder, not a key) keeps it on against the stand-ins. The made-up host below is reached through
// the http_proxy setting, which points it at this machine.
public static class APvDZ_Platform
{
	public static PLATFORM current = PLATFORM.GOOGLE_PLAY;
	public static bool isGameCenter = false;
	public static bool isShopCoins = true;
	// Empty: billing goes through Amazon IAP, which needs no key.
	public static string publicKey = string.Empty;
	public static string prefix = "com.example.game";
	public static string validateURL = "http://api.game-server.example/validate.php";
	public static string flurry_key = "local";
	public static string google_accountid = "local";
	public static string fbAppId = "local";
	public static string twKey = "local";
	public static string twSecret = string.Empty;
	// Twitter link, Facebook link, image address prefix.
	public static string[] social_link = { "http://api.game-server.example/tw", "http://api.game-server.example/fb", "http://api.game-server.example/img/" };
}
