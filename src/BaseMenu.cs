using UnityEngine;

public class BaseMenu : MonoBehaviour
{
	public bool popup;

	// One full menu and at most one popup are shown at a time.
	protected static BaseMenu _activeMenu;
	protected static BaseMenu _activePopupMenu;
	private static int _backFrame = -1;

	protected BaseMenu _backMenu;

	public static BaseMenu activeMenu
	{
		get { return _activeMenu; }
	}

	public static BaseMenu activePopupMenu
	{
		get { return _activePopupMenu; }
	}

	// LevelSelectMenu extends it.
	public virtual void Awake()
	{
	}

	public virtual void Update()
	{
		// The back key goes to the front menu only, once per frame.
		if (Input.GetKeyDown(KeyCode.Escape) && _backFrame != Time.frameCount &&
			((popup && _activePopupMenu == this) || (_activePopupMenu == null && !popup && _activeMenu == this)))
		{
			_backFrame = Time.frameCount;
			ClickBackButton();
		}
	}

	public virtual void SetActive(bool value)
	{
		if (value)
		{
			// The popup stays over its full menu when that menu is shown again.
			if (_activePopupMenu != null && _activePopupMenu != this && (popup || _activeMenu != this))
				_activePopupMenu.SetActive(false);
			if (popup)
				_activePopupMenu = this;
			else
			{
				if (_activeMenu != null && _activeMenu != this)
					_activeMenu.SetActive(false);
				_activeMenu = this;
			}
		}
		else
		{
			if (_activePopupMenu == this)
				_activePopupMenu = null;
			if (_activeMenu == this)
				_activeMenu = null;
		}
		gameObject.SetActive(value);
	}

	public virtual void ClickBackButton()
	{
		SetActive(false);
		if (_backMenu != null)
			_backMenu.SetActive(true);
	}

	public void Open()
	{
		OpenWithBack(null);
	}

	public void OpenWithBack(BaseMenu backMenu)
	{
		_backMenu = backMenu;
		SetActive(true);
	}
}
