/*
 * Drives the end-of-level results screen. Setup stores the score, coins and high-score flag and
 * derives a fractional star count. Update then animates the points, coins and star fills through
 * several phases, and OnDisable snaps everything to its final values. The buttons lead to the map,
 * the next level or a restart, but first PrepearShowOffer may pick a shop item to advertise in a
 * proposal popup, and NextLevel may instead offer a temporary plant upgrade. Purchases made with
 * too few coins go through BuyPlantOrPowerup, which offers a coin pack and retries the purchase
 * once it is bought. Update and OnEnable rely on the values Setup stores, and several handlers
 * call OnDisable then OnEnable to finish the animation before a popup opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Advertisements;
using System.Collections.Generic;

/// <summary>
/// Results screen for a finished level. The public fields are scene references, and winOrLose must
/// hold at least four objects, since Start touches indices 0 to 3.
/// </summary>
public class WinLoseMenu : BaseMenu {
    public Text caption;
    public Text pointsCount;
    public Text coinsCount;
    public Image[] stars;
    public ParticleSystem[] starFXs;
    public Image newHighScore;
    public Animation stampAnim;
    public GameObject[] winOrLose;
    public BaseMenu loadingMenu;

    /// <summary>
    /// COINS_START counts up points, coins and stars. STAMP_START waits for the high-score stamp.
    /// END means nothing is animating, and Update returns early.
    /// </summary>
    private enum WIN_LOSE_PHASE {
        COINS_START,
        STAMP_START,
        END
    }

    /// <summary>
    /// Starts at END so Update does nothing until Setup chooses a phase.
    /// </summary>
    private WIN_LOSE_PHASE _phase = WIN_LOSE_PHASE.END;
    private int _points;
    private int _coins;
    private bool _newHighScore;
    /// <summary>
    /// Shared timer for the current phase, reset to 0 on each phase change. In COINS_START it is
    /// normalized, so 1 means the point count-up has reached its final value.
    /// </summary>
    private float _time;
    /// <summary>
    /// Fractional number of stars earned, computed in Setup. The whole part counts full stars and
    /// the fraction is progress into the next one, with 3.25 reserved for scores at or above the
    /// third threshold.
    /// </summary>
    private float _starCount = 1f;
    /// <summary>
    /// Copied from Upgrade.doubleCoins in Setup. When set, the coin count-up runs in two halves and
    /// the phase lasts until 3 on the timer instead of 1.
    /// </summary>
    private bool _doubleCoins = true;
    public Animation doubleCoinsAnim;
    public ShopMenu shopMenu;
    public TempUpgradeMenu tempUpgradeMenu;
    public WaitMenu healthMenu;
    public WaitMenu waitMenu;
    public SuccessMenu successMenu;
    public WaitMenu proposalMenu;
    public Sprite[] proposalSprites;
    public GameObject hint;

    /// <summary>
    /// Static, so it counts losses across every instance of this menu for the life of the process
    /// and is never saved. PrepearShowOffer uses it to show an ad on every third loss.
    /// </summary>
    private static int loseCountFullScreen = 0;
    
    /// <summary>
    /// Resets the screen for a new result and picks the starting phase. It writes only zero texts
    /// and empty stars, leaving the animation to Update.
    /// </summary>
    public void Setup(int points, int coins, bool newHighScore) {
        _points = points;
        _coins = coins;
        _newHighScore = newHighScore;
        _doubleCoins = Upgrade.doubleCoins;
        _time = 0;
        //initial phase
        _phase = _points > 0 ? WIN_LOSE_PHASE.COINS_START : WIN_LOSE_PHASE.END;
        _starCount = 3;
        // Example with thresholds 100, 200 and 300: 300 points or more give 3.25, exactly 200 give
        // 2 + 0/100 = 2, and below 100 the ratio to the first threshold is used. The extra 0.25
        // above three stars is the stretch of the animation in which points beyond the third
        // threshold are counted up.
        if (_points >= CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 2]) {
            _starCount = 3.25f;
        } else if (_points >= CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 1]) {
            _starCount = 2 + (_points - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 1]) / (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 2] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 1]);
        } else if (_points >= CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 0]) {
            _starCount = 1 + (_points - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 0]) / (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 1] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 0]);
        } else {
            _starCount = _points / CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 0];
        }
        // The length check guards the fixed three-star loop below.
        if (stars != null && stars.Length == 3) {
            for (int i = 0; i < 3; ++i) {
                stars[i].fillAmount = 0;
            }
        }
        pointsCount.text = "0";
        coinsCount.text = "0";
        this.newHighScore.color = Color.clear;
        // winOrLose[0] is shown for a win and winOrLose[1] for a loss. The expression parses as (i
        // == 0) ^ (points <= 0), so with 0 points index 0 gets true ^ true = false and index 1
        // gets false ^ true = true.
        for (int i = 0; i < 2; ++i) {
            winOrLose[i].SetActive(i == 0 ^ points <= 0);
        }
        
        // Only the first line of the localized header is used, followed by the level number
        // counted from 1, since levelLocationNumber starts at 0.
        caption.text = LocalizedTexts.GetValue(TEXT_ID.WIN_LOSE_HEADER).Split('\n')[0] + (GameLogic.levelLocationNumber + 1);
        doubleCoinsAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Persisted in PlayerPrefs, and the setter clamps negative values to 0. PrepearShowOffer needs
    /// at least 3 wins before offering, and resets this to 0 once past its gates.
    /// </summary>
    public static int winCount {
        get {
            return PlayerPrefs.GetInt("_WinCount_", 0);
        }
        set {
            PlayerPrefs.SetInt("_WinCount_", value > 0 ? value : 0);
        }
    }

    /// <summary>
    /// The same persisted, non-negative counter for losses; PrepearShowOffer needs at least 2
    /// before offering after a loss.
    /// </summary>
    public static int loseCount {
        get {
            return PlayerPrefs.GetInt("_LoseCount_", 0);
        }
        set {
            PlayerPrefs.SetInt("_LoseCount_", value > 0?value : 0);
        }
    }

    /// <summary>
    /// Returns the shop item to advertise after a win or loss, or SHOP_ITEM.UNKNOWN when no offer
    /// should be shown. It first gates on the win or loss counter and on progress at location 0
    /// level 10. Then it builds the set of available plants and picks an upgrade candidate
    /// according to the current location.
    /// </summary>
    private SHOP_ITEM PrepearShowOffer(bool isWin) {
        if (!isWin) {
            // Counts 1, then 2; on the third loss it exceeds 2, resets to 0 and shows the fail ad,
            // whether or not an offer follows.
            if ((++loseCountFullScreen) > 2) {
                loseCountFullScreen = 0;
                PAI_ADV.ShowAdv(PAI_ADV.Adv_Type.Faillevel);
            }
        }

        Debug.Log("PrepearShowOffer + win:" + isWin + " ,winCount:" + winCount + " ,loseCount:" + loseCount + " pass7:" + (APvDZ_Progress.GetLevelPoints(0, 6) > 0));

        // && binds tighter than ||, so there is no offer after fewer than 3 wins, after fewer than
        // 2 losses, or while location 0 level 10 has no points. The counters are not reset on this
        // path.
        if (
            (isWin && winCount < 3 || !isWin && loseCount < 2)  ||
            APvDZ_Progress.GetLevelPoints(0, 10) <= 0
            ) {
            return SHOP_ITEM.UNKNOWN;
        }

        // After a win the offer is based on the next level, capped at index 89. The index is split
        // by 30 into a location and a level within it, e.g. 31 gives location 1, level 1.
        int lvlNumber = GameLogic.levelLocationNumber;
        if (isWin && lvlNumber < 89)
            ++lvlNumber;
        GameLevel level = GameLogic.GetLevel(lvlNumber / 30, lvlNumber % 30);
        bool[] buyedPlants = new bool[10];


        // A level whose first three plant slots are all 0 is treated as unrestricted: every plant
        // counts as available after a win and none after a loss. Otherwise only the three plants
        // listed for that level are marked.
        if ((int)level.plants[0] == 0 && (int)level.plants[1] == 0 && (int)level.plants[2] == 0) {
            for (int i = 0; i < 10; ++i)
                buyedPlants[i] = isWin;
        } else {
            for (int i = 0; i < 10; ++i)
                buyedPlants[i] = false;
            buyedPlants[(int)level.plants[0]] = true;
            buyedPlants[(int)level.plants[1]] = true;
            buyedPlants[(int)level.plants[2]] = true;
            
        }

        // The counter is reset once the gates are passed, even if the selection below ends with
        // UNKNOWN.
        if (isWin)
            winCount = 0;
        else
            loseCount = 0;

        SHOP_ITEM result = SHOP_ITEM.UNKNOWN;
        List<SHOP_ITEM> resultVariants = new List<SHOP_ITEM>();

        // Keeps the lowest non-negative GetSpec value among specs 2, 1 and 0, plus the items tied
        // at it; negative values are skipped. Example: values 1, 0, 0 for specs 2, 1, 0 add
        // FIRS_AID, replace it with UNTOUCHABLE at 0, then add TOTAL_ANNIHILATION at the tie, and
        // one of the two is drawn.
        int heaviestSpecUpgrade = int.MaxValue;
        List<SHOP_ITEM> specVariants = new List<SHOP_ITEM>();
        if (Upgrade.GetSpec(2) >= 0) {
            heaviestSpecUpgrade = Upgrade.GetSpec(2);
            specVariants.Add(SHOP_ITEM.FIRS_AID);
        }

        if (Upgrade.GetSpec(1) >= 0) {
            if (Upgrade.GetSpec(1) == heaviestSpecUpgrade) {
                specVariants.Add(SHOP_ITEM.UNTOUCHABLE);
            } else if (Upgrade.GetSpec(1) < heaviestSpecUpgrade) {
                heaviestSpecUpgrade = Upgrade.GetSpec(1);
                specVariants.Clear();
                specVariants.Add(SHOP_ITEM.UNTOUCHABLE);
            }
        }

        if (Upgrade.GetSpec(0) >= 0) {
            if (Upgrade.GetSpec(0) == heaviestSpecUpgrade) {
                specVariants.Add(SHOP_ITEM.TOTAL_ANNIHILATION);
            } else if (Upgrade.GetSpec(0) < heaviestSpecUpgrade) {
                heaviestSpecUpgrade = Upgrade.GetSpec(0);
                specVariants.Clear();
                specVariants.Add(SHOP_ITEM.TOTAL_ANNIHILATION);
            }
        }
        if (specVariants.Count > 0) {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so this always
            // picks a valid index.
            resultVariants.Add(specVariants[UnityEngine.Random.Range(0, specVariants.Count)]);
        }


        // From location 2 on, ADD_DAMAGE is a candidate until it has been bought.
        if (GameLogic.locationNumber > 1) {
            if (!Upgrade.IsAddDamage()) {
                resultVariants.Add(SHOP_ITEM.ADD_DAMAGE);
            }
        }

        // Locations 0 and 1 try first-level upgrades in a fixed priority before falling back to a
        // random draw. Locations 2 and 3 pool every eligible first- and second-level upgrade
        // together with the spec and damage candidates. Any other location leaves the result
        // UNKNOWN.
        switch (GameLogic.locationNumber) {
            case 0:
                if (Upgrade.GetValue(UPGRADE_ENTITY.TOMATO) == 0 && buyedPlants[3]) {
                    result = SHOP_ITEM.TOMATO_1;
                } else if (Upgrade.GetValue(UPGRADE_ENTITY.PUMPKIN) == 0 && buyedPlants[2]) {
                    result = SHOP_ITEM.PUMPKIN_1;
                } else {
                    if (resultVariants.Count > 0) {
                        result = resultVariants[UnityEngine.Random.Range(0, resultVariants.Count)];
                    }
                }
                break;
            case 1:
                if (Upgrade.GetValue(UPGRADE_ENTITY.PEAS) == 0 && buyedPlants[1]) {
                    result = SHOP_ITEM.PEAS_1;
                } else if (Upgrade.GetValue(UPGRADE_ENTITY.CUCUMBER) == 0 && buyedPlants[4]) {
                    result = SHOP_ITEM.CUCUMBER_1;
                } else if (Upgrade.GetValue(UPGRADE_ENTITY.CORN) == 0 && buyedPlants[6]) {
                    result = SHOP_ITEM.CORN_1;
                } else {
                    // Second-level upgrades join the random pool only when none of the first-level
                    // ones above applied.
                    if (Upgrade.GetValue(UPGRADE_ENTITY.PEAS) == 1 && buyedPlants[1]) {
                        resultVariants.Add(SHOP_ITEM.PEAS_2);
                    }
                    if (Upgrade.GetValue(UPGRADE_ENTITY.CUCUMBER) == 1 && buyedPlants[4]) {
                        resultVariants.Add(SHOP_ITEM.CUCUMBER_2);
                    }
                    if (Upgrade.GetValue(UPGRADE_ENTITY.CORN) == 1 && buyedPlants[6]) {
                        resultVariants.Add(SHOP_ITEM.CORN_2);
                    }
                    if (resultVariants.Count > 0) {
                        result = resultVariants[UnityEngine.Random.Range(0, resultVariants.Count)];
                    }
                }
                break;
            case 2:
            case 3:
                if (Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER) == 0 && buyedPlants[8]) {
                    resultVariants.Add(SHOP_ITEM.SUNFLOWER_1);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.TOMATO) == 0 && buyedPlants[3]) {
                    resultVariants.Add(SHOP_ITEM.TOMATO_1);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.PUMPKIN) == 0 && buyedPlants[2]) {
                    resultVariants.Add(SHOP_ITEM.PUMPKIN_1);
                }

                if (Upgrade.GetValue(UPGRADE_ENTITY.PEAS) == 0 && buyedPlants[1]) {
                    resultVariants.Add(SHOP_ITEM.PEAS_1);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.CUCUMBER) == 0 && buyedPlants[4]) {
                    resultVariants.Add(SHOP_ITEM.CUCUMBER_1);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.CORN) == 0 && buyedPlants[6]) {
                    resultVariants.Add(SHOP_ITEM.CORN_1);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.PEPPER) == 0 && buyedPlants[5]) {
                    resultVariants.Add(SHOP_ITEM.PEPPER_1);
                }

                if (Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER) == 1 && buyedPlants[8]) {
                    resultVariants.Add(SHOP_ITEM.SUNFLOWER_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.TOMATO) == 1 && buyedPlants[3]) {
                    resultVariants.Add(SHOP_ITEM.TOMATO_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.PUMPKIN) == 1 && buyedPlants[2]) {
                    resultVariants.Add(SHOP_ITEM.PUMPKIN_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.PEAS) == 1 && buyedPlants[1]) {
                    resultVariants.Add(SHOP_ITEM.PEAS_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.CUCUMBER) == 1 && buyedPlants[4]) {
                    resultVariants.Add(SHOP_ITEM.CUCUMBER_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.CORN) == 1 && buyedPlants[6]) {
                    resultVariants.Add(SHOP_ITEM.CORN_2);
                }
                if (Upgrade.GetValue(UPGRADE_ENTITY.PEPPER) == 1 && buyedPlants[5]) {
                    resultVariants.Add(SHOP_ITEM.PEPPER_2);
                }

                if (resultVariants.Count > 0) {
                    result = resultVariants[UnityEngine.Random.Range(0, resultVariants.Count)];
                }
                break;

        }
        Debug.Log("PrepearShowOffer " + result.ToString());
        return result;
    }

    /// <summary>
    /// Opens the shop with a back link to this menu and scrolls to the offered item. Values from
    /// FIRS_AID up to 20 are powerups on tab 1, indexed by their offset from FIRS_AID; everything
    /// else is a plant on tab 0.
    /// </summary>
    private void OpenShopOffer(SHOP_ITEM offerIndex) {
        shopMenu.OpenWithBack(this);
        if (offerIndex >= SHOP_ITEM.FIRS_AID && (int)offerIndex <= 20) {
            shopMenu.OpenTab(1);
            int id = offerIndex - SHOP_ITEM.FIRS_AID;
            shopMenu.shopPowerupsTab.Foldout(id);
            // Scroll position for each powerup row; the last three entries all scroll to 0.
            shopMenu.scrollRects[1].verticalNormalizedPosition = new float[] { 0.49f, 0.235f, 1, 0.745f, 0, 0, 0 }[id];
        } else {
            shopMenu.OpenTab(0);
            // ADD_DAMAGE has its own row 8. Other items map two consecutive enum values to one
            // row, e.g. values 6 and 7 both give row 3.
            int id = offerIndex == SHOP_ITEM.ADD_DAMAGE ? 8 : ((int)offerIndex) / 2;
            shopMenu.shopPlantsTab.Foldout(id);
            shopMenu.scrollRects[0].verticalNormalizedPosition = new float[] { 1, 0.83f, 0.66f, 0.48f, 0.32f, 0.15f, 0, 0, 0 }[id];
        }
        
    }

    /// <summary>
    /// Advances the current phase once per frame, after the base menu update.
    /// </summary>
    public override void Update() {
        base.Update();
        if (_phase == WIN_LOSE_PHASE.END) {
            return;
        }
        switch (_phase) {
            case WIN_LOSE_PHASE.COINS_START:
                // Until the normalized timer reaches 1 it advances by deltaTime / (0.6 *
                // _starCount), so the point count-up takes 0.6 seconds per star, e.g. 1.95 seconds
                // for 3.25 stars. After that it advances in real time for the double-coins part.
                if (_time > 1f) {
                    _time += Time.deltaTime;
                } else {
                    _time += Time.deltaTime / (0.6f * _starCount);
                }
                // newCountF walks from 0 to _starCount, and each whole unit covers one threshold
                // band, so equal time is spent on each star however wide its band is.
                float newCountF = _starCount * Mathf.Min(_time, 1f);
                float newCount = 0;
                // Below one star the count rises linearly to the first threshold. Between stars it
                // interpolates inside the current band, e.g. 1.5 with thresholds 100 and 200 gives
                // 150. Above three it spreads the points beyond the third threshold over the last
                // 0.25, reaching _points exactly at 3.25 because 0.25 * 4 = 1.
                if (newCountF < 1) {
                    newCount = newCountF * CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 0];
                } else if (newCountF >= 3) {
                    newCount = CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 2] + (_points - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, 2]) * (newCountF - 3) * 4;
                } else {
                    newCount = CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, (int)newCountF - 1] + (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, (int)newCountF] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, (int)newCountF - 1]) * (newCountF % 1);
                }
                // Truncated so the label shows whole points; the exact value is written when the
                // phase ends.
                newCount = (int)newCount;
                pointsCount.text = newCount +"";
                if (!_doubleCoins) {
                    coinsCount.text = ((int)(_time * _coins)).ToString();
                } else {
                    //first part
                    if (_time < 1f) {
                        // The first half shows up to half the coins by the time the timer reaches
                        // 1.
                        coinsCount.text = ((int)(_time * _coins * 0.5f)).ToString();
                    } else {
                        //second part
                        if (!doubleCoinsAnim.gameObject.activeSelf) {
                            // Activated once, when the timer passes 1. The count then holds at
                            // about half until the timer exceeds 2, after which (_time - 1) * 0.5
                            // rises from 0.5 to 1 and reaches the full coin count at 3.
                            doubleCoinsAnim.gameObject.SetActive(true);
                            doubleCoinsAnim.Play();
                        } else {
                            if (_time > 2f) {
                                coinsCount.text = ((int)((_time - 1) * 0.5f * _coins)).ToString();
                            }
                        }
                    }
                }
                for (int i = 0; i < 3; i++) {
                    // Read before the fill is updated, so the sparks below fire only on the frame
                    // a star first becomes full. Image.fillAmount clamps to 0..1, so bands not yet
                    // reached stay empty and passed bands stay full.
                    bool oldFill = stars[i].fillAmount >= 1;
                    stars[i].fillAmount = i > 0 ? (newCount - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) / (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) : newCount / CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i];
                    //Preventing first star from too small value (first star may have too small amount of points)
                    float level = _starCount - i;
                    // level is how much of star i is finally earned. A partly earned star within
                    // STAR_TRESHOLD of full is scaled so its fill ends near 1 - STAR_TRESHOLD and
                    // still looks unfinished. One within STAR_TRESHOLD of empty is scaled up so
                    // its fill ends near STAR_TRESHOLD. Fully earned stars have a level of 1 or
                    // more and are left alone.
                    if (i < _starCount) {
                        if (level > 1f - CONST.STAR_TRESHOLD && level < 1f) {
                            stars[i].fillAmount *= (1f - CONST.STAR_TRESHOLD) / level;
                        } else if (level < CONST.STAR_TRESHOLD && level > 0f) {
                            stars[i].fillAmount *= CONST.STAR_TRESHOLD / level;
                        }
                    }
                    //Playing star sparks for each started star
                    if (!oldFill && stars[i].fillAmount >= 1) {
                        // Each of the three starFXs entries must be a particle system with an
                        // AudioSource on the same object, since both are played.
                        starFXs[i].Play();
                        starFXs[i].audio.Play();
                    }
                }

                // The count-up ends at 1 on the timer, or at 3 with double coins to leave room for
                // the second coin half.
                if (_time >= (_doubleCoins ? 3f : 1f)) {
                    _time = 0;
                    // With a new high score the stamp animation restarts from its beginning, and
                    // the label stays hidden until STAMP_START ends.
                    if (_newHighScore) {
                        _phase = WIN_LOSE_PHASE.STAMP_START;
                        newHighScore.color = Color.clear;
                        stampAnim.gameObject.SetActive(true);
                        stampAnim.Rewind("stamp");
                        stampAnim.Play();
                        stampAnim.audio.Play();
                    } else {
                        _phase = WIN_LOSE_PHASE.END;
                    }

                    //correct control
                    pointsCount.text = _points + "";
                    coinsCount.text = _coins + "";
                    if (stars != null && stars.Length == 3) {
                        for (int i = 0; i < 3; ++i) {
                            stars[i].fillAmount = i > 0 ? (_points - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) / (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) : _points / CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i];
                            //Preventing first star from too small value (first star may have too small amount of points)
                            float level = _starCount - i;
                            if (i < _starCount) {
                                if (level > 1f - CONST.STAR_TRESHOLD && level < 1f) {
                                    stars[i].fillAmount *= (1f - CONST.STAR_TRESHOLD) / level;
                                } else if (level < CONST.STAR_TRESHOLD && level > 0f) {
                                    stars[i].fillAmount *= CONST.STAR_TRESHOLD / level;
                                }
                            }
                        }
                    }
                    // Called when the count-up completes; OnDisable makes the same call when
                    // points are positive.
                    Review_APvDZ.Leave(GameLogic.levelLocationNumber);
                }
                break;
            case WIN_LOSE_PHASE.STAMP_START:
                _time += Time.deltaTime;
                // The high-score label appears 0.33 seconds after the stamp starts, and then the
                // menu stops animating.
                if (_time >= 0.33f) {
                    _time = 0;
                    _phase = WIN_LOSE_PHASE.END;
                    newHighScore.color = Color.white;
                }
                break;
        }
    }

    /// <summary>
    /// On re-enable, a stamp that was in progress is shown as finished. A finished result gets its
    /// star fills restored from _points, without the threshold scaling, plus the double-coins badge
    /// if double coins applied.
    /// </summary>
    public void OnEnable() {
        if (_newHighScore && _phase == WIN_LOSE_PHASE.STAMP_START) {
            newHighScore.color = Color.white;
        }
        if (_phase == WIN_LOSE_PHASE.END) {
            for (int i = 0; i < 3; i++) {
                stars[i].fillAmount = i > 0 ? (_points - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) / (CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i] - CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i - 1]) : _points / CONST.STAR_PRICE[GameLogic.locationNumber, GameLogic.levelNumber, i];
            }
            doubleCoinsAnim.gameObject.SetActive(_doubleCoins);
        }
        // The hint shows only on level index 4 after a win while the sunflower has no upgrade, the
        // same condition under which OpenShop jumps to the first plant row.
        hint.SetActive(GameLogic.levelLocationNumber == 4 && Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER) < 1 && GameLogic.isEnd && !GameLogic.isLose);
        // Zero or negative points never show the double-coins badge.
        if (_points <= 0) {
            doubleCoinsAnim.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Snaps the screen to its end state: exact texts, stamp hidden, sparks stopped and cleared,
    /// phase END. The button handlers call OnDisable then OnEnable to finish any running animation
    /// before opening a popup.
    /// </summary>
    public void OnDisable() {
        pointsCount.text = _points + "";
        coinsCount.text = _coins + "";
        newHighScore.color = Color.white;
        stampAnim.gameObject.SetActive(false);
        _phase = WIN_LOSE_PHASE.END;
        for (int i = 0; i < 3; ++i) {
            starFXs[i].Stop();
            starFXs[i].Clear();
        }
        if (_points > 0)
            Review_APvDZ.Leave(GameLogic.levelLocationNumber);
        doubleCoinsAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Exit to the map, choosing the offer as for a loss. If an offer is shown, either answer
    /// leaves this screen: accepting opens the shop and declining goes to the map.
    /// </summary>
    public void OpenLevelSelect() {
        SHOP_ITEM offerIndex = PrepearShowOffer(false);
        if (offerIndex != SHOP_ITEM.UNKNOWN) {
            OnDisable();
            OnEnable();
            proposalMenu.camoline.sprite = proposalSprites[(int)offerIndex];
            // The '#' placeholder in the localized text is replaced by the offered item's name in
            // the current language.
            proposalMenu.Show(
               LocalizedTexts.GetValue(TEXT_ID.HARD_POPUP_HEADER), 
               LocalizedTexts.GetValue(TEXT_ID.HARD_POPUP_TEXT).Replace("#", ShopDesc.list[(int)offerIndex].offerName.values[(int)Localization_APvDZ.language]), 
               true, 
               true, 
               true, 
               this, 
               (result) => {
                   if (result) {
                       OpenShopOffer(offerIndex);
                   } else {
                       GoToMap();
                   }
               }
           );
        } else {
            GoToMap();
        }


    }

    /// <summary>
    /// Opens the shop; in the sunflower-hint case it opens the plants tab, scrolled to the top,
    /// with the first row unfolded.
    /// </summary>
    public void OpenShop() {
        shopMenu.OpenWithBack(this);
        if (GameLogic.levelLocationNumber == 4 && Upgrade.GetValue(UPGRADE_ENTITY.SUNFLOWER) < 1 && GameLogic.isEnd && !GameLogic.isLose) {
            shopMenu.OpenTab(0);
            shopMenu.shopPlantsTab.Foldout(0);
            shopMenu.scrollRects[0].verticalNormalizedPosition = 1;
        }
    }

    /// <summary>
    /// Shows the free-coins ad only when the device is online and both Vungle and Unity Ads report
    /// an ad ready. Otherwise it shows a failure message whose callback does nothing. The wait menu
    /// is handed to PAI_ADV before the checks.
    /// </summary>
    public void FreeCoins() {

        PAI_ADV._waitmenu = waitMenu;
        if (Application.internetReachability == NetworkReachability.NotReachable || !Vungle.isAdvertAvailable() || !Advertisement.isSupported || !Advertisement.isInitialized || !Advertisement.IsReady()) {
            waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, null, (result) => { });
            return;
        }

        PAI_ADV.ShowAdv(PAI_ADV.Adv_Type.FreeCoins_Game);
    }

    /// <summary>
    /// Continue after a win. Levels listed in CONST.TEMP_UPGRADE_LEVEL offer the upgrade at their
    /// listed index while it is below level 2; other levels fall back to the shop-offer flow with
    /// isWin true.
    /// </summary>
    public void NextLevel() {
        OnDisable();
        OnEnable();
        PAI_ADV.ShowAdv(PAI_ADV.Adv_Type.Restartlevel);


        // The current level's index in TEMP_UPGRADE_LEVEL is reused both as the upgrade entity and
        // as the column in PRICE_PLANT.
        if (Array.IndexOf(CONST.TEMP_UPGRADE_LEVEL, GameLogic.levelLocationNumber) >= 0 && Upgrade.GetValue((UPGRADE_ENTITY)Array.IndexOf(CONST.TEMP_UPGRADE_LEVEL, GameLogic.levelLocationNumber)) < 2) {
            int level = Upgrade.GetValue((UPGRADE_ENTITY)Array.IndexOf(CONST.TEMP_UPGRADE_LEVEL, GameLogic.levelLocationNumber));
            int tempUpgrade = Array.IndexOf(CONST.TEMP_UPGRADE_LEVEL, GameLogic.levelLocationNumber);
            int price = 0;
            // Sums the price of each missing level up to 2, with eight entries per level. From
            // level 0 with index 3 it adds PRICE_PLANT[3] and PRICE_PLANT[11]; from level 1, only
            // PRICE_PLANT[11].
            for (int i = level; i < 2; ++i) {
                price += CONST.PRICE_PLANT[i * 8 + tempUpgrade];
            }
            tempUpgradeMenu.Show(tempUpgrade, level, price + "", this, (result) => {
                Debug.Log(result);
                if (result) {
                    BuyUpgrade(tempUpgrade, price);
                } else {
                    GoToMap();
                }
            });
            // Analytics are sent only when a Flurry key is set. Each parameter carries the upgrade
            // name for the level it is bought from, and "0" otherwise.
            if (!string.IsNullOrEmpty(APvDZ_Platform.flurry_key)) {
                string eventName = "Temporary_ench_Shown";
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("lvl 0", level == 0 ? ((UPGRADE_ENTITY)tempUpgrade).ToString() : "0");
                eventParams.Add("lvl 1", level == 1 ? ((UPGRADE_ENTITY)tempUpgrade).ToString() : "0");
                FlurryBinding.LogEvent(eventName, eventParams);
            }
        } else {
            SHOP_ITEM offerIndex = PrepearShowOffer(true);
            if (offerIndex != SHOP_ITEM.UNKNOWN) {
                proposalMenu.camoline.sprite = proposalSprites[(int)offerIndex];
                proposalMenu.Show(
                    LocalizedTexts.GetValue(TEXT_ID.SHOP_TIME_HEADER), 
                    LocalizedTexts.GetValue(TEXT_ID.SHOP_TIME_TEXT).Replace("#", ShopDesc.list[(int)offerIndex].offerName.values[(int)Localization_APvDZ.language]), 
                    true, 
                    true, 
                    true, 
                    this, 
                    (result) => {
                        if (result) {
                            OpenShopOffer(offerIndex);
                        } else {
                            GoToMap();
                        }
                    }
                );
            } else {
                GoToMap();
            }    
        }
    }

    /// <summary>
    /// Shows the loading menu and loads the next scene. The global index is location * 30 + level,
    /// e.g. location 2 level 29 gives 89. From that index on, a pending LevelSelectMenu.needMove is
    /// cleared and sends the player to the final scene once. Every other case sets the start menu
    /// index to 2, shows an ad and loads the interface scene.
    /// </summary>
    private void GoToMap() {
        loadingMenu.Open();
        if (GameLogic.locationNumber * 30 + GameLogic.levelNumber >= 89 && LevelSelectMenu.needMove) {
            LevelSelectMenu.needMove = false;
            Application.LoadLevelAsync("05_final");
        } else {
            if (GameLogic.locationNumber * 30 + GameLogic.levelNumber >= 89)
                LevelSelectMenu.needMove = false;
            MenuController.startMenuIndex = 2;
            PAI_ADV.ShowAdv(PAI_ADV.Adv_Type.Restartlevel);
            Application.LoadLevelAsync("interface");
        }
    }

    /// <summary>
    /// Restarts the current level when lives remain. Otherwise it offers to refill lives for 2
    /// medals and, failing that, to buy medals. Each branch that makes progress calls back into
    /// this method so the lives check runs again.
    /// </summary>
    private void _RestartLevel(bool win) {
        if (Upgrade.GetLifes() > 0) {

            ApplicationStatistics.RestartLevel(win ? "Win" : "Lose", GameLogic.levelLocationNumber);
            GameLogic.PreStartLevel(false);
            base.ClickBackButton();
        } else {
            healthMenu.Show(string.Empty, string.Empty, false, false, true, this, (result) => {
                if (result) {
                    // When SpendMedals returns false, the purchase alert below is shown instead of
                    // the refill.
                    if (Upgrade.SpendMedals(2)) {
                        Upgrade.SetMaxLifes();
                        _RestartLevel(win);
                    } else {
                        Debug.Log(AMAlerts.Show(
                              LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_CAPTION),
                              LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_MEDAL_TEXT),
                              new string[]
                              {
                                  LocalizedTexts.GetValue(TEXT_ID.CANCEL),
                                  LocalizedTexts.GetValue(TEXT_ID.BUY_BUTTON)
                              },
                              (index) => {
                                  // Button 1 is the buy button, following the order of the labels
                                  // array. Cancel and failed purchases call this method again,
                                  // which reopens the lives popup while lives are still zero.
                                  if (index == 1) {
                                      Action<bool, int> callback = (success, item) => {
                                            if (success) {
                                                // The purchased item's offset from MEDAL_1 indexes
                                                // MEDAL_PRICE. Two of the bought medals go straight
                                                // into the refill, so only the rest are added.
                                                int medalCount = CONST.MEDAL_PRICE[item - (int)APvDZ_ITEM.MEDAL_1];
                                                Upgrade.AddMedals(medalCount - 2);
                                                Upgrade.SetMaxLifes();
                                                _RestartLevel(win);
                                            } else {
                                                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL), false, true, false, this, (answer) => {
                                                    _RestartLevel(win);
                                                });
                                            }
                                      };
                                      waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
                                      waitMenu.BuyItem(APvDZ_ITEM.STACK, callback);
                                  } else {
                                      _RestartLevel(win);
                                  }
                              }
                          ));

                    }
                }
            });
        }
    }

    /// <summary>
    /// Retry button for both results: the offer is chosen with the given win flag, and declining,
    /// or having no offer, leads to the actual restart.
    /// </summary>
    public void RestartLevel(bool win) {
        SHOP_ITEM offerIndex = PrepearShowOffer(win);
        if (offerIndex != SHOP_ITEM.UNKNOWN) {
            OnDisable();
            OnEnable();
            proposalMenu.camoline.sprite = proposalSprites[(int)offerIndex];
            // The texts are read from LocalizedTexts.values by id and language, picking the win or
            // loss variant.
            proposalMenu.Show(
                LocalizedTexts.values[win ? (int)TEXT_ID.WIN_NEXT_TIME_HEADER : (int)TEXT_ID.LOSE_RETRY_HEADER].values[(int)Localization_APvDZ.language], 
                LocalizedTexts.values[win ? (int)TEXT_ID.WIN_NEXT_TIME_TEXT : (int)TEXT_ID.LOSE_RETRY_TEXT].values[(int)Localization_APvDZ.language].Replace("#", ShopDesc.list[(int)offerIndex].offerName.values[(int)Localization_APvDZ.language]), 
                true, 
                true, 
                true, 
                this, 
                (result) => {
                    if (result) {
                        OpenShopOffer(offerIndex);
                    } else {
                        _RestartLevel(win);
                    }
                }
            );
        } else {
            _RestartLevel(win);
        }
    }

    /// <summary>
    /// The back button acts as continue, but only while this menu is the active popup, or the
    /// active regular menu with no popup open.
    /// </summary>
    public override void ClickBackButton() {
        if ((popup && _activePopupMenu == this) || (_activePopupMenu == null && !popup && _activeMenu == this)) {
            NextLevel();
        }
    }

    /// <summary>
    /// Buys both remaining levels of a temporary upgrade with coins, logging the click and, on
    /// success, the purchase. Returns false without changes when SpendCoins fails, so the caller
    /// can offer coins.
    /// </summary>
    private bool _BuyUpgrade(int value, int price) {
        int level = Upgrade.GetValue((UPGRADE_ENTITY)value);
        if (!string.IsNullOrEmpty(APvDZ_Platform.flurry_key)) {
            string eventName = "Temporary_ench_ClickToBuy";
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("lvl 0", level == 0 ? ((UPGRADE_ENTITY)value).ToString() : "0");
            eventParams.Add("lvl 1", level == 1 ? ((UPGRADE_ENTITY)value).ToString() : "0");
            FlurryBinding.LogEvent(eventName, eventParams);
        }

        if (Upgrade.SpendCoins(price)) {
            if (!string.IsNullOrEmpty(APvDZ_Platform.flurry_key)) {
                string eventName = "Temporary_ench_Bought";
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("lvl 0", level == 0 ? ((UPGRADE_ENTITY)value).ToString() : "0");
                eventParams.Add("lvl 1", level == 1 ? ((UPGRADE_ENTITY)value).ToString() : "0");
                FlurryBinding.LogEvent(eventName, eventParams);
            }

            
            // The upgrade is set straight to 2, matching the price NextLevel summed for every
            // missing level.
            Upgrade.SetValue((UPGRADE_ENTITY)value, 2);
            // The shop description is read at index value * 2 + 1, e.g. value 3 reads entry 7. Its
            // text must have at least two lines for the success popup.
            int number = value * 2 + 1;
            string[] desc = ShopDesc.list[number].description[(int)Localization_APvDZ.language].Split('\n');
            successMenu.Show(desc[0], desc[1], this, SuccessMenu.SUCCESS_TYPE.PLANTS, (int)ShopPlantsTab.adapter[value], (result)=> {
                GoToMap();
            });
            GameLogic.AfterUpgrade();
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Tries the coin purchase first. When coins are short it goes through BuyPlantOrPowerup, which
    /// retries with _BuyUpgrade after a coin pack is bought and reopens the upgrade offer if the
    /// purchase fails or is declined.
    /// </summary>
    private void BuyUpgrade(int value, int price) {
        if (!_BuyUpgrade(value, price)) {
            BuyPlantOrPowerup(value, price, _BuyUpgrade, () => {
                tempUpgradeMenu.OpenWithBack(this);
            });
        }
    }

    /// <summary>
    /// Offers the first of the five coin packs whose amount covers the shortfall, price minus
    /// current coins. If none covers it, no popup is shown and nothing happens. Example: a price of
    /// 500 with 120 coins gives a shortfall of 380, and the first PRICE_COINS entry of at least 380
    /// is offered.
    /// </summary>
    private void BuyPlantOrPowerup(int value, int price, Func<int, int, bool> buyFunc, Action failed) {
        int deltaCoins = price - Upgrade.GetCoins();
        for (int i = 0; i <= 4; ++i) {
            if (deltaCoins <= CONST.PRICE_COINS[i]) {

                // NOT_ENOUGH_TEXT must have four lines: the shortfall goes after the first piece
                // and the pack amount after the third.
                string[] desc =  LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_TEXT).Split('\n');

                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.NOT_ENOUGH_CAPTION),
                        desc[0] + deltaCoins + desc[1] + '\n' + desc[2] + CONST.PRICE_COINS[i] + desc[3]
                        , false, true, true, this, (ok) =>
                        {
                            if (ok)
                            {
                                Action<bool, int> callback = (success, item) =>
                                {
                                    if (success)
                                    {
                                        // After a successful purchase, the coins from PRICE_COINS
                                        // at the returned item index are added and buyFunc runs
                                        // again with the same value and price.
                                        waitMenu.SetActive(false);
                                        Upgrade.AddCoins(CONST.PRICE_COINS[item]);
                                        buyFunc(value, price);
                                    }
                                    else
                                    {
                                        waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST_FAIL), false, true, false, this, (answer) => {
                                            failed();
                                        });
                                    }
                                };
                                waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_WAIT), LocalizedTexts.GetValue(TEXT_ID.PROC_REQUEST), true, false, false, this, null);
                                // The pack index is cast directly to the store item, so the first
                                // five APvDZ_ITEM values line up with the PRICE_COINS entries.
                                waitMenu.BuyItem((APvDZ_ITEM)i, callback);

                            }
                            else
                            {
                                failed();
                            }
                        }
                    );
                // break stops at the first matching pack, so only one popup is shown.
                break;
            }
        }
    }

    /// <summary>
    /// Runs the coin handler once so the shop badge is correct from the start, then subscribes to
    /// coin changes. OnDestroy removes the subscription so the static event never calls a destroyed
    /// menu.
    /// </summary>
    public void Start() {
        OnChangeCoins(Upgrade.GetCoins());
        Upgrade.onChangeCoins += OnChangeCoins;
        // Widens the first three winOrLose objects to 1400 units and shows the fourth.
        for (int i = 0; i < 3; i++) {
            RectTransform rt = winOrLose[i].GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(1400, rt.sizeDelta.y);
        }
        winOrLose[3].SetActive(true);
        (hint.transform.GetChild(0) as RectTransform).anchoredPosition = new Vector2(-382, -518);
    }
    public void OnDestroy() {
        Upgrade.onChangeCoins -= OnChangeCoins;
    }

    public Text shopCount;
    /// <summary>
    /// Shows the shop counter badge only when the coin total enables at least one spec or plant
    /// item in the shop, with that count as its text.
    /// </summary>
    protected void OnChangeCoins(int value) {
        int count = Upgrade.GetShopEnabledSpecCount(value) + Upgrade.GetShopEnabledPlantCount(value);
        shopCount.transform.parent.gameObject.SetActive(count > 0);
        shopCount.text = count.ToString();
    }
}
