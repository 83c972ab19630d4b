using UnityEngine;

public class MenuController : MonoBehaviour
{
	public BaseMenu[] menus;

	// The menu opened when the scene starts; used once, then back to the first.
	public static int startMenuIndex = 0;

	private static MenuController _instance;
	private static bool _purchaseInit;

	public void Awake()
	{
		_instance = this;
	}

	public void Start()
	{
		// The game starts here: the server, the adverts and, once per process, the store.
		RequestsServer server = RequestsServer.Instance;
		PAI_ADV adv = PAI_ADV.Instance;
		if (!_purchaseInit)
		{
			_purchaseInit = true;
			AM_Purchase.productPricesReceived += ShopDesc.SetPrices;
			Debug.Log("APvDZ_Purchase.Init: " + APvDZ_Purchase.Init(RequestsServer.ValidatePurchase));
		}

		for (int i = 0; i < menus.Length; i++)
		{
			if (i != startMenuIndex)
				menus[i].gameObject.SetActive(false);
		}
		menus[startMenuIndex].Open();
		startMenuIndex = 0;
	}

	public static T GetMenu<T>() where T : BaseMenu
	{
		return GetMenu<T>(0);
	}

	public static T GetMenu<T>(int index) where T : BaseMenu
	{
		if (_instance == null)
			return null;
		foreach (BaseMenu menu in _instance.menus)
		{
			T found = menu as T;
			if (found != null && index-- == 0)
				return found;
		}
		return null;
	}
}
