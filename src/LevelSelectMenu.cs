/*
 * Runs a level-select map screen. Setup reads saved progress to decide which level buttons are
 * open and how many stars they show. It also places the player avatar and the boss avatars on
 * buttons, updates the location lock overlays and can scroll the map. When a move is requested,
 * Setup sets _time to 1 and Update counts it down each frame: the avatar travels along a curve
 * from the previous button to the current one, a boss moves or shrinks, and an unlocked location's
 * balloon slides away. At the end Update opens the level briefing, or a hot deal first. The
 * remaining handlers refresh the discount icons, the shop badge and the friend avatars, and route
 * purchases through wait menus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class LevelSelectMenu : CurrencyMenu
{
    /// <summary>
    /// Overlay widgets for one map location. Setup and OpenLocation never touch index 0, because
    /// the first location has no lock.
    /// </summary>
    [Serializable]
    public class LocationLock
    {
        public Text starLabels;
        public GameObject unlockButton;
        public RectTransform baloon;
        public RawImage dark;
    }
    public ShopMenu shopMenu;
    public LocationMapNew locationMapNew;
    public ScrollRect mapScroll;
    public LevelButtonNew[] buttons;
    public Sprite[] buttonBackSprites;
    public RawImage myAvatar;
    public FriendAvatar[] friendAvatars;
    public RectTransform[] bossAvatars;
    public Flags flags;
    public LocationLock[] locationLocks;
    public RawImage hole;
    /// <summary>
    /// Progress of the move animation, running from 1 down to 0. While it is positive, input is
    /// blocked through lockInput.
    /// </summary>
    private float _time;
    /// <summary>
    /// Button of the level to play next. It is null when the move stops in front of a still-locked
    /// location.
    /// </summary>
    private LevelButtonNew currButton;
    private LevelButtonNew prevButton;
    /// <summary>
    /// Boss avatar that Update moves or shrinks during the animation; null when no boss is
    /// involved.
    /// </summary>
    private Transform _bossMove;
    /// <summary>
    /// Index of the button the boss travels to. A value of -1 makes Update shrink and hide the boss
    /// instead.
    /// </summary>
    private int _bossMoveTo;

    /// <summary>
    /// Set by OpenLocation and cleared at the start of Setup. While it is non-null, Update slides
    /// this balloon upward.
    /// </summary>
    private RectTransform _openBaloon;
    private RawImage _openLocationDark;

    public GameObject lockInput;
    /// <summary>
    /// Set before Setup to ask for the move animation. Setup then resets it to whether an animation
    /// actually started.
    /// </summary>
    public static bool needMove = false;

    /// <summary>
    /// SetActive sets this to 2 and Update decrements it, so the map is re-scrolled on the next two
    /// Update calls after showing.
    /// </summary>
    private int _scroll;

    public BriefingMenu briefingMenu;

    public void OpenLocation(int locationNumber, bool hideBoss = true, bool needScroll = false)
    {
        needMove = true;
        // Setup has to run first because it clears _openBaloon. Assigning the balloon after it
        // keeps the balloon from being wiped.
        Setup(needScroll);

        // Passing hideBoss as false keeps the boss that Setup picked animating alongside the
        // location opening.
        if (_bossMove != null && hideBoss)
        {
            _bossMove.gameObject.SetActive(false);
            _bossMove = null;
        }

        if (locationNumber > 0)
        {
            LocationLock locationLock = locationLocks[locationNumber];
            _openBaloon = locationLock.baloon;
            _openLocationDark = locationLock.dark;
            if (!locationLock.baloon.gameObject.activeSelf) locationLock.baloon.gameObject.SetActive(true);
            locationLock.dark.gameObject.SetActive(true);
            // The dark overlay's uv x starts at 0. Update then drives it toward -1 as the balloon
            // leaves.
            locationLock.dark.material.mainTextureOffset = Vector2.zero;
            Rect darkRect = locationLock.dark.uvRect;
            darkRect.x = 0;
            locationLock.dark.uvRect = darkRect;
        }
    }

    public override void SetActive(bool value)
    {
        // Read before base.SetActive, so it reflects whether the menu was hidden before this call.
        bool needShow = !this.gameObject.activeInHierarchy;
        base.SetActive(value);
        if (value && needShow)
        {
            Setup(true);

            // While a move is pending, the hot deal is deferred until Update finishes the
            // animation.
            if (!needMove)
            {
                Discount.StartNext();
                Discount.RemoveUnavailable();
                if (Discount.isNew)
                {
                    Discount.isNew = false;
                    OpenHotDeal(Discount.list.Length - 1);
                }
            }
            
            _scroll = 2;
        }
    }

    public void Setup(bool needScroll = true)
    {
        _openBaloon = null;
        // Buttons are indexed as location * 30 + level; for example, i = 67 is location 2, level
        // 7.
        for (int i = 0; i < buttons.Length; i++)
        {
            int location = i / 30;
            int level = i % 30;
            LevelButtonNew button = buttons[i];
            // A level is open if it is the first one, already has points, or its predecessor has
            // points. For level 0 the predecessor is level 29 of the previous location, so i = 30
            // opens once location 0, level 29 is scored.
            if (i == 0 || APvDZ_Progress.GetLevelPoints(location, level) > 0 ||
                (i > 0 && 
                ((level > 0  &&  APvDZ_Progress.GetLevelPoints(location, level - 1) > 0) || 
                (level == 0 && APvDZ_Progress.GetLevelPoints(location - 1, 29) > 0))))
            {
                // Called in ascending order for each open level of the first three locations, so
                // the last call is for the highest open level.
                if (location < 3) GameLogic.SetLevelLocationNumber(level, location);
                // An open level without points shows 0 stars; -1 marks a locked button.
                button.SetStarCount(APvDZ_Progress.GetLevelPoints(location, level) > 0 ? APvDZ_Progress.GetLevelStars(location, level) : 0);
            }
            else
            {
                button.SetStarCount(-1);
            }
        }

        currButton = buttons[GameLogic.levelLocationNumber];
        int prevButtonNumber = GameLogic.levelLocationNumber - 1;
        // On the first level prevButtonNumber is -1 and prevButton is null.
        prevButton = prevButtonNumber >= 0 ? buttons[prevButtonNumber] : null;

        if (flags != null) flags.ShowFlag(prevButtonNumber);

        // prevButtonNumber + 1 is the current button, so for button 60 this gives location 2.
        int nextLocation = (prevButtonNumber + 1) / 30;
        // If the current location is still locked, is one of the first three and the player's
        // stars reach its price, it is unlocked at once and its opening is animated. OpenLocation
        // re-runs Setup, so this pass returns.
        if (!Upgrade.WasLocationUnlocked(nextLocation) && 
            nextLocation < 3 && 
            APvDZ_Progress.GetStarCount() >= CONST.LOCATION_START_PRICE[nextLocation])
        {
            needMove = true;
            OpenLocation(Upgrade.UnlockNextLocation(true), false, true);
            return;
        }

        Upgrade.CheckUnlock();

        // The current location is locked, so the avatar parks on the previous button and the
        // current button is hidden. With a move pending, currButton becomes null, which makes
        // Update stop early without playing a level.
        if (!Upgrade.WasLocationUnlocked((prevButtonNumber + 1) / 30))
        {
            currButton.SetStarCount(-1);
            Vector2 prevButtonAnchor = prevButton.GetComponent<RectTransform>().anchorMax;
            myAvatar.GetComponent<RectTransform>().anchorMax = prevButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchorMin = prevButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            if (needMove)
            {
                _time = 1f;
                currButton = null;
                // Decrementing makes the boss search below start at the level just finished rather
                // than at the current one.
                prevButtonNumber--;
            }
        }
        else if (needMove && prevButton != null)
        {
            _time = 1f;
            currButton.SetStarCount(-1);
            prevButton.SetStarCount(0);
            Vector2 prevButtonAnchor = prevButton.GetComponent<RectTransform>().anchorMax;
            myAvatar.GetComponent<RectTransform>().anchorMax = prevButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchorMin = prevButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            prevButtonNumber--;
        }
        else
        {
            Vector2 currButtonAnchor = currButton.GetComponent<RectTransform>().anchorMax;
            myAvatar.GetComponent<RectTransform>().anchorMax = currButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchorMin = currButtonAnchor;
            myAvatar.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }

        _bossMove = null;
        _bossMoveTo = -1;
        BOSS_TYPE[] bosses = { BOSS_TYPE.DEFAULT, BOSS_TYPE.DRACULA, BOSS_TYPE.ZOMBOPOLEON, BOSS_TYPE.DYSON, BOSS_TYPE.KING };
        
        // For each of the five bosses, x starts at the button after prevButtonNumber.
        for (int i = 0; i < 5; i++)
        {
            int x = prevButtonNumber + 1;
            if (CONST.MUST_BOSS_DIE(bosses[i], x / 30, x % 30) || CONST.MUST_BOSS_RETIRE(bosses[i], x / 30, x % 30))
            {
                // The boss's fight at x has already been scored, so the boss appears there and is
                // set to travel to its next fight, searched up to index 120. If no fight is found,
                // _bossMoveTo stays -1 and Update shrinks it. When several bosses match, the last
                // one becomes _bossMove.
                if (APvDZ_Progress.GetLevelPoints(x / 30, x % 30) > 0 && x < 88)
                {
                    bossAvatars[i].gameObject.SetActive(true);
                    Vector2 buttonAnchor = buttons[x].GetComponent<RectTransform>().anchorMax;
                    bossAvatars[i].GetComponent<RectTransform>().anchorMax = buttonAnchor;
                    bossAvatars[i].GetComponent<RectTransform>().anchorMin = buttonAnchor;
                    bossAvatars[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    _bossMove = bossAvatars[i];
                    x++;
                    for ( ; x < 120; x++)
                    {
                        if (CONST.MUST_BOSS_DIE(bosses[i], x / 30, x % 30) || CONST.MUST_BOSS_RETIRE(bosses[i], x / 30, x % 30))
                        {
                            _bossMoveTo = x;
                            break;
                        }
                    }
                    // Skips the generic placement and the hide check below.
                    continue;
                }
            }
            
            // Otherwise the boss is placed on its first fight at or after x.
            for ( ; x < 120; x++)
            {
                if (CONST.MUST_BOSS_DIE(bosses[i], x / 30, x % 30) || CONST.MUST_BOSS_RETIRE(bosses[i], x / 30, x % 30))
                {
                    bossAvatars[i].gameObject.SetActive(true);
                    Vector2 buttonAnchor = buttons[x].GetComponent<RectTransform>().anchorMax;
                    bossAvatars[i].GetComponent<RectTransform>().anchorMax = buttonAnchor;
                    bossAvatars[i].GetComponent<RectTransform>().anchorMin = buttonAnchor;
                    bossAvatars[i].GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    break;
                }
            }

            // The boss is hidden when the found index is 90 or more, or when that level already
            // has points. If no fight is found, x is 120 and the short-circuit avoids reading
            // progress for it.
            if (x >= 90 || APvDZ_Progress.GetLevelPoints(x / 30, x % 30) > 0) bossAvatars[i].gameObject.SetActive(false);
        }

        for (int i = 1; i < locationLocks.Length; i++)
        {
            LocationLock locationLock = locationLocks[i];
            // The unlock button shows once the previous location's last level has points.
            locationLock.unlockButton.SetActive(APvDZ_Progress.GetLevelPoints(i - 1, 29) > 0);
            locationLock.starLabels.text = APvDZ_Progress.GetStarCount() + "/" + CONST.LOCATION_START_PRICE[i];
            if (i < 3)
            {
                if (Upgrade.WasLocationUnlocked(i))
                {
                    locationLock.baloon.gameObject.SetActive(false);
                    locationLock.dark.gameObject.SetActive(false);
                }
                else
                {
                    if (!locationLock.baloon.gameObject.activeSelf) locationLock.baloon.gameObject.SetActive(true);
                    locationLock.dark.gameObject.SetActive(true);
                    Rect darkRect = locationLock.dark.uvRect;
                    // The overlay is shifted fully (x = 1) while the previous location is also
                    // still locked.
                    darkRect.x = Upgrade.WasLocationUnlocked(i - 1) ? 0 : 1;
                    locationLock.dark.uvRect = darkRect;
                }
                locationLock.baloon.anchoredPosition = Vector2.zero;
            }
            else
            {
                locationLock.baloon.gameObject.SetActive(false);
            }
        }

        // needMove stays true only if one of the branches above set _time.
        needMove = _time > 0;

        if (needScroll)
        {
            // The map is centred on the current button, or on the midpoint with the previous one.
            // The anchor is scaled by 1.3333334 and remapped by the aspect ratio: at 16:9 (about
            // 1.778), an anchor of 0.5 gives 0.667 * 24 / 22.22 - 0.037 ≈ 0.683.
            float aspectRatio = (float)Screen.width / Screen.height;

            float position;
            if (currButton != null)
            {
                position = currButton.GetComponent<RectTransform>().anchorMin.x;
                if (prevButton != null) position = 0.5f * (position + prevButton.GetComponent<RectTransform>().anchorMin.x);
            }
            else
            {
                position = prevButton.GetComponent<RectTransform>().anchorMin.x;
            }
            position *= 1.3333334f;
            
            //               <-----aspectRatio----->   <---------->
            // <---------24f------------>                              24f - aspectRatio
            //               <--0.5f * aspectRatio-> 
            //              <-->0.5f * (24f - aspectRatio)
            position = Mathf.Clamp01(position * 24f / (24f - aspectRatio) - 0.5f * aspectRatio / 24f);

            Vector2 nPos = position * Vector2.right;
            mapScroll.normalizedPosition = nPos;
            // Keeps locationMapNew aligned with the scroll rect.
            ScrollMap(nPos);
        }

        // On the first level, when CameraHorFOV.needAnim is set, the hole reveal plays and the
        // first level is then opened.
        if (currButton == buttons[0] && CameraHorFOV.needAnim)
        {
            hole.gameObject.SetActive(true);
            hole.material.SetFloat("_Cutoff", 0);

            StartCoroutine(Hole(1));
        }
    }

    /// <summary>
    /// Waits two frames, then sets the material's _Cutoff to 1 minus Easing.EaseOutCubic of the
    /// remaining time. When time runs out, it hides the hole, clears needAnim and opens the
    /// briefing for level 0.
    /// </summary>
    private IEnumerator Hole(float time)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Material holeMaterial = hole.material;
        holeMaterial.SetFloat("_Cutoff", 0);
        while (time > 0)
        {
            time -= Time.deltaTime;
            holeMaterial.SetFloat("_Cutoff", 1 - Easing.EaseOutCubic(time));
            yield return new WaitForEndOfFrame();
        }
        hole.gameObject.SetActive(false);
        CameraHorFOV.needAnim = false;
        PlayLevel(0);
    }

    public override void Update()
    {
        base.Update();

        lockInput.SetActive(_time > 0);

        _scroll--;
        if (_scroll >= 0)
        {
            // Same centring math as in Setup, repeated for the frames right after the menu is
            // shown.
            float aspectRatio = (float)Screen.width / Screen.height;

            float position;
            if (currButton != null)
            {
                position = currButton.GetComponent<RectTransform>().anchorMin.x;
                if (prevButton != null) position = 0.5f * (position + prevButton.GetComponent<RectTransform>().anchorMin.x);
            }
            else
            {
                position = prevButton.GetComponent<RectTransform>().anchorMin.x;
            }
            position *= 1.3333334f;

            //               <-----aspectRatio----->   <---------->
            // <---------24f------------>                              24f - aspectRatio
            //               <--0.5f * aspectRatio-> 
            //              <-->0.5f * (24f - aspectRatio)
            position = Mathf.Clamp01(position * 24f / (24f - aspectRatio) - 0.5f * aspectRatio / 24f);

            Vector2 nPos = position * Vector2.right;
            mapScroll.normalizedPosition = nPos;
            ScrollMap(nPos);
        }

        if (_time > 0)
        {
            // Dividing by 2.75 stretches the 1-to-0 run over 2.75 seconds.
            _time -= Time.deltaTime / 2.75f;

            int prevButtonNumber = GameLogic.locationNumber * 30 + GameLogic.levelNumber - 1;

            // The current button appears for the last quarter, about 2.06 seconds in.
            if (_time <= 0.25f && currButton != null) currButton.SetStarCount(0);

            if (_bossMove != null)
            {
                if (_bossMoveTo >= 0)
                {
                    // The boss crosses four buttons during the animation. The fractional part is
                    // reversed and eased twice before being used as the curve parameter, so each
                    // segment starts at the lower button. For example, prevButtonNumber 9 and
                    // _time 0.5 give i = 11, the boss on button 11.
                    float i = prevButtonNumber + (1 - _time) * 4;
                    LevelButtonNew button1 = buttons[Mathf.FloorToInt(i + 1)];
                    LevelButtonNew button0 = buttons[Mathf.FloorToInt(i)];
                    i = 1 - i % 1;
                    i = (3 - 2 * i) * i * i;
                    i = (3 - 2 * i) * i * i;
                    _bossMove.position = CalculateBezier(button1.transform.position,
                        button0.transform.position,
                        button1.inTangent.transform.position,
                        button0.outTangent.transform.position, i);
                }
                else
                {
                    float i = 1 - _time;
                    // Scale is 10t - 50t² + 1 with t = 1 - _time. It peaks at 1.5 when t = 0.1, is
                    // back to 1 at t = 0.2 and is clamped to 0 from about t = 0.27.
                    i = 10 * i - 50 * i * i + 1;
                    _bossMove.localScale = (Vector3.up + Vector3.right) * Mathf.Max(i, 0f) + Vector3.forward;
                }
            }

            if (_openBaloon != null)
            {
                // Three smoothsteps ease the balloon up to 1300 units. The dark overlay's uv x
                // moves from 0 to -1 and the overlay is hidden when i reaches 0.
                float i = Mathf.Max(_time, 0);
                i = (3 - 2 * i) * i * i;
                i = (3 - 2 * i) * i * i;
                i = (3 - 2 * i) * i * i;
                _openBaloon.anchoredPosition = Vector3.up * 1300 * (1 - i);
                _openLocationDark.gameObject.SetActive(i > 0);
                Rect darkRect = _openLocationDark.uvRect;
                darkRect.x = i - 1;
                _openLocationDark.uvRect = darkRect;
            }

            // Without a current button the animation stops early, once _time drops below 0.725,
            // about 0.76 seconds in.
            if (_time <= 0 || (_time < 0.725f && currButton == null))
            {
                _time = 0;
                needMove = false;
                if (currButton != null)
                {
                    Discount.StartNext();
                    Discount.RemoveUnavailable();
                    if (Discount.isNew)
                    {
                        Discount.isNew = false;
                        // The hot deal opens first, and the level is played from its callback.
                        OpenHotDeal(Discount.list.Length - 1, () => { PlayLevel(GameLogic.levelLocationNumber); });
                    }
                    else PlayLevel(GameLogic.levelLocationNumber);
                }
                if (_bossMove != null)
                {
                    if (_bossMoveTo >= 0)
                    {
                        // Snaps the boss exactly onto its destination button at the end.
                        _bossMove.position = buttons[_bossMoveTo].transform.position;
                    }
                    else
                    {
                        _bossMove.gameObject.SetActive(false);
                    }
                }
            }

            if (currButton != null)
            {
                // On the first level of a location with no boss moving, the previous level's stars
                // show at once. Otherwise they count up as (1 - _time) * 5, capped by the stars
                // earned; _time 0.55 gives 2.
                if ((prevButtonNumber + 1) % 30 == 0 && _bossMove == null)
                {
                    prevButton.SetStarCount(APvDZ_Progress.GetLevelStars(prevButtonNumber / 30, prevButtonNumber % 30));
                }
                else
                {
                    prevButton.SetStarCount(Mathf.Min(APvDZ_Progress.GetLevelStars(prevButtonNumber / 30, prevButtonNumber % 30), (int)((1 - _time) * 5)));
                }

                LevelButtonNew button1 = currButton;
                LevelButtonNew button0 = prevButton;
                // As _time falls from 1, the avatar moves along the curve from the previous button
                // to the current one. It is shifted left by a screen-scaled 0.75.
                float i = _time;
                i = (3 - 2 * i) * i * i;
                myAvatar.transform.position = CalculateBezier(button1.transform.position,
                    button0.transform.position,
                    button1.inTangent.transform.position,
                    button0.outTangent.transform.position, i) - Vector3.right * 0.75f / (Screen.height / 1280f / CanvasScalerAM.scaleFactor);

                // The eighth-power weights blend in the exact button positions near both ends, so
                // the avatar starts and lands precisely on a button without the offset.
                float i0 = (1 - i);
                i *= i; i *= i; i *= i;
                i0 *= i0; i0 *= i0; i0 *= i0;
                myAvatar.transform.position = myAvatar.transform.position * (1 - i - i0) +
                    i0 * button1.transform.position + i * button0.transform.position;
            }
        }
    }

    public void OnEnable()
    {
        locationMapNew.gameObject.SetActive(true);
    }

    public void OnDisable()
    {
        // The reference is checked because Unity reports a destroyed object as null.
        if (locationMapNew != null) locationMapNew.gameObject.SetActive(false);
    }

    public void OpenShop(int tab)
    {
        shopMenu.OpenWithBack(this);
        shopMenu.OpenTab(tab);
    }

    public void ScrollMap(Vector2 value)
    {
        float aspectRatio = (float)Screen.width / Screen.height;
        // Converts the normalized x into a map offset. At an aspect ratio of 1.778, x = 0 gives
        // about -3.98 and x = 1 gives about -231.5.
        locationMapNew.Scroll((value.x * (aspectRatio - 24f) - aspectRatio * 0.5f + 0.5f) * 10.24f);
    }

    public void PlayLevel(int number)
    {
        Debug.Log("PlayLevel " + number);
        briefingMenu.Setup(number);
        briefingMenu.OpenWithBack(this);
    }

    /// <summary>
    /// Cubic Bezier curve: value 0 returns outPoint, value 1 returns inPoint, and the two tangents
    /// act as the control points.
    /// </summary>
    static Vector3 CalculateBezier(Vector3 outPoint, Vector3 inPoint, Vector3 outTangent, Vector3 inTangent, float value)
    {
        float i = 1 - value;
        return (i * i * i * outPoint + 3 * (i * i * value * outTangent + i * value * value * inTangent) + value * value * value * inPoint);
    }

    public WaitMenu healthMenu;
    public WaitMenu waitMenu;
    public MainMenu mainMenu;
    public void ShowLifes()
    {
        healthMenu.Show(string.Empty, string.Empty, false, false, true, this, (result) =>
        {
            if (result)
            {
                // Refilling lives costs 2 medals. If there are too few, an alert offers to buy
                // more.
                if (Upgrade.SpendMedals(2))
                {
                    Upgrade.SetMaxLifes();
                }
                else
                {
                    Debug.Log(AMAlerts.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_CAPTION),
                        LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_TEXT),
                        new string[] { LocalizedTexts.GetValue(TEXT_ID.CANCEL), LocalizedTexts.GetValue(TEXT_ID.BUY_BUTTON) },
                        (index) =>
                        {
                            if (index == 1)
                            {
                                Action<bool, int> callback = (success, item) =>
                                {
                                    if (success)
                                    {
                                        int medalCount = CONST.MEDAL_PRICE[item - (int)APvDZ_ITEM.MEDAL_1];
                                        // The purchased medal count is reduced by 2, covering the
                                        // cost of this refill.
                                        Upgrade.AddMedals(medalCount - 2);
                                        Upgrade.SetMaxLifes();
                                        waitMenu.SetActive(false);
                                    }
                                    else
                                    {
                                        waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                                           LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                                           false, true, false, this, (answer) => { });
                                    }
                                };
                                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
                                waitMenu.BuyItem(APvDZ_ITEM.STACK, callback);
                            }
                        }));
                }
            }
        });
    }

    public override void ClickBackButton()
    {
        // && binds tighter than ||. Back opens the main menu only when this menu is the active
        // popup, or when it is the active non-popup menu with no popup above it.
        if (popup && BaseMenu._activePopupMenu == this || (BaseMenu._activePopupMenu == null && !popup && BaseMenu._activeMenu == this))
        {
            mainMenu.Open();
        }
    }

    public UnityEngine.UI.Image[] buttonIcons;
    public Sprite[] buttonIconSprites;
    
    public override void Awake()
    {
        base.Awake();

        // Subscribes and refreshes at once. OnDestroy removes the subscription.
        Discount.onChange += OnChange;
        OnChange(Discount.list);
    }

    void OnChange(Discount[] discounts)
    {
        Debug.Log(discounts.Length);
        // Only the first two discounts get icons, chosen by discount type; missing slots hide
        // their button.
        for (int i = 0; i < 2; i++)
        {
            if (discounts.Length >= i + 1)
            {
                buttonIcons[i].transform.parent.gameObject.SetActive(true);
                buttonIcons[i].sprite = buttonIconSprites[(int)discounts[i].type];
            }
            else
            {
                buttonIcons[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        Discount.onChange -= OnChange;

        Upgrade.onChangeCoins -= OnChangeCoins;
        // Removes the three handlers added in Awake and Start.
        if (Singleton<RequestsServer>.Instance != null) Singleton<RequestsServer>.Instance.onChangeState -= OnFBChangeState;
    }

    public HotDealMenu hotDealMenu;
    public WaitMenu openLocationWindow;
    public Text shopCount;

    public void OpenHotDeal(int index)
    {
        OpenHotDeal(index, null);
    }

    public void OpenHotDeal(int index, Action callback)
    {
        hotDealMenu.Show(index, this, callback);
    }

    /// <summary>
    /// A one-argument call binds here, not to the overload with optional parameters. The dialog
    /// shows localized entry 93 + index and, when confirmed, tries to buy the unlock.
    /// </summary>
    public void OpenLocation(int index)
    {
        openLocationWindow.Show(LocalizedTexts.values[93 + index].values[(int)Localization_APvDZ.language],
                APvDZ_Progress.GetStarCount() + "/" + CONST.LOCATION_START_PRICE[index],
                false, true, true, this, (result) =>
                {
                    if (result)
                    {
                        BuyUnlock();
                    }
                });
    }

    /// <summary>
    /// Spends CONST.PRICE_SPEC[8] coins and unlocks and animates the next location. It returns
    /// false when the coins are short.
    /// </summary>
    private bool _BuyUnlock()
    {
        int price = CONST.PRICE_SPEC[8];
        if (Upgrade.SpendCoins(price))
        {
            OpenLocation(Upgrade.UnlockNextLocation(true), true, false);
            return true;
        }
        else return false;
    }

    private void BuyUnlock()
    {
        if (!_BuyUnlock())
        {
            // When the coins are short, a coin pack is offered, and the unlock is retried after
            // the purchase.
            BuyPlantOrPowerup(CONST.PRICE_SPEC[8], _BuyUnlock);
        }
    }

    private void BuyPlantOrPowerup(int price, Func<bool> buyFunc)
    {
        // The shortfall picks the first of the five packs that covers it, and that index is used
        // as the item id. For example, price 500 with 320 coins gives lacks 180. If no pack covers
        // the shortfall, no dialog appears.
        int lacks = price - Upgrade.GetCoins();
        for (int i = 0; i <= 4; i++)
        {
            if (lacks <= CONST.PRICE_COINS[i])
            {
                // The localized text is split into four lines, and the shortfall and pack size are
                // inserted between them.
                string[] parts = LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_TEXT).Split('\n');
                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_CAPTION),
                   parts[0] + lacks + parts[1] + "\n" + parts[2] + CONST.PRICE_COINS[i] + parts[3],
                   false, true, true, this, (ok) =>
                   {
                       if (ok)
                       {
                           Action<bool, int> callback = (success, item) =>
                           {
                               if (success)
                               {
                                   waitMenu.SetActive(false);
                                   // The coins are credited before the original purchase is
                                   // retried.
                                   Upgrade.AddCoins(CONST.PRICE_COINS[item]);
                                   buyFunc();
                               }
                               else
                               {
                                   waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL),
                                       LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL),
                                       false, true, false, this, (result) => { waitMenu.SetActive(false); });
                               }
                           };
                           waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
                           waitMenu.BuyItem((APvDZ_ITEM)i, callback);
                       }
                   });
                break;
            }
        }
    }

    public override void Start()
    {
        base.Start();

        // Shows the badge once, then follows later coin changes.
        OnChangeCoins(Upgrade.GetCoins());
        Upgrade.onChangeCoins += OnChangeCoins;

        Singleton<RequestsServer>.Instance.onChangeState += OnFBChangeState;
        OnFBChangeState(Singleton<RequestsServer>.Instance.state);
    }

    protected void OnChangeCoins(int value)
    {
        // The badge counts specs and plants for the current coin value and is hidden when the
        // count is 0.
        int sales = Upgrade.GetShopEnabledSpecCount(value) + 
            Upgrade.GetShopEnabledPlantCount(value);

        shopCount.transform.parent.gameObject.SetActive(sales > 0);
        shopCount.text = sales.ToString();
    }

    private void OnFBChangeState(RequestsServer.STATE state)
    {
        RequestsServer.ScoreItem[] records = Singleton<RequestsServer>.Instance.GetPlaces();
        // Clones the first avatar until there is one avatar per record.
        if (friendAvatars.Length < records.Length)
        {
            List<FriendAvatar> newAvatars = new List<FriendAvatar>(friendAvatars);
            int diff = records.Length - friendAvatars.Length;
            for (int i = 0; i < diff; i++)
            {
                FriendAvatar newAvatar = (FriendAvatar)Instantiate(friendAvatars[0]);
                newAvatar.rectTransform.parent = friendAvatars[0].rectTransform.parent;
                newAvatar.rectTransform.localScale = friendAvatars[0].rectTransform.localScale;
                newAvatar.rectTransform.position = friendAvatars[0].rectTransform.position;
                newAvatars.Add(newAvatar);
            }
            friendAvatars = newAvatars.ToArray();
        }

        // Repeatedly moving the first child to index count-1-i reverses the sibling order; [A,B,C]
        // becomes [C,B,A].
        for (int i = 0; i < friendAvatars[0].rectTransform.parent.childCount; i++)
        {
            friendAvatars[0].rectTransform.parent.GetChild(0).SetSiblingIndex(friendAvatars[0].rectTransform.parent.childCount - 1 - i);
        }
        
        Dictionary<int, int> indexes = new Dictionary<int, int>();
        
        for (int i = 0; i < friendAvatars.Length; i++)
        {
            if (i < records.Length)
            {
                // Avatars sharing a place are numbered. Numbering starts at 1 when the place is
                // the player's own level, so from the third avatar on they are hidden.
                if (indexes.ContainsKey(records[i].place)) indexes[records[i].place]++;
                else indexes.Add(records[i].place, 
                    GameLogic.locationNumber * 30 + GameLogic.levelNumber == records[i].place ? 1 : 0);

                if (indexes[records[i].place] >= 3)
                {
                    friendAvatars[i].gameObject.SetActive(false);
                }
                else
                {
                    friendAvatars[i].gameObject.SetActive(true);

                    friendAvatars[i].image.texture = records[i].avatar;
                    Vector2 placeAnchor = buttons[records[i].place].GetComponent<RectTransform>().anchorMax;
                    friendAvatars[i].rectTransform.anchorMax = placeAnchor;
                    friendAvatars[i].rectTransform.anchorMin = placeAnchor;
                    friendAvatars[i].rectTransform.anchoredPosition = Vector2.zero;

                    // Each further avatar at the same place is offset diagonally by 0.1, and only
                    // the first one shows its arrow.
                    friendAvatars[i].rectTransform.position += new Vector3(1, 1, 0) * indexes[records[i].place] * 0.1f;

                    friendAvatars[i].arrow.SetActive(indexes[records[i].place] == 0);
                }
            }
            else
            {
                friendAvatars[i].gameObject.SetActive(false);
            }
        }

        myAvatar.texture = Singleton<RequestsServer>.Instance.GetPlayerAvatar();
    }
}
