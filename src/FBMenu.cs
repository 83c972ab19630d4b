/*
 * Shows Facebook connection state and the friend scores for the current level. OnFBChangeState
 * runs on Start, on every enable and on each RequestsServer state change. It switches the offline,
 * connecting and online objects, shows the player's own level points, and fills four score slots.
 * Connect checks the network before starting a login, Invite opens the friend invite, and
 * OnDestroy removes the state handler.
 */
using UnityEngine;
using UnityEngine.UI;


public class FBMenu : MonoBehaviour
{
    public FBMenuSlot[] slots;
    public Text defaultScore;

    public GameObject[] stateObjects; // 0 - OFFLINE, 1 - CONNECTING, 2- ONLINE

    public void Connect()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // The offline message is shown over the active popup if there is one, otherwise over
            // the active menu.
            MenuController.GetMenu<ShopMenu>().waitMenu.Show(LocalizedTexts.GetValue(TEXT_ID.PROC_FAIL), LocalizedTexts.GetValue(TEXT_ID.FB_NO_INTERNET_MASSAGE), false, true, false, BaseMenu.activePopupMenu != null ? BaseMenu.activePopupMenu : BaseMenu.activeMenu, (result) => { });
            return;
        }
        RequestsServer.Instance.Login(true, true);
    }

    public void Invite()
    {
        RequestsServer.Instance.FacebookInviteFriends();
    }

	public void Start()
    {
        RequestsServer.Instance.onChangeState += OnFBChangeState;
        OnFBChangeState(RequestsServer.Instance.state);
    }

    public void OnEnable()
    {
        OnFBChangeState(RequestsServer.Instance.state);
    }

    public void OnDestroy()
    {        
        // The server instance may already be gone on shutdown; the check avoids a null
        // dereference.
        if (RequestsServer.Instance != null)
            RequestsServer.Instance.onChangeState -= OnFBChangeState;
    }

    private void OnFBChangeState(RequestsServer.STATE state)
    {
        stateObjects[0].SetActive(state == RequestsServer.STATE.OFFLINE);
        stateObjects[1].SetActive(state == RequestsServer.STATE.CONNECTING);
        stateObjects[2].SetActive(state == RequestsServer.STATE.ONLINE);

        // The player's own points come from the current location and level.
        defaultScore.text = APvDZ_Progress.GetLevelPoints(GameLogic.locationNumber, GameLogic.levelNumber).ToString();

        RequestsServer.ScoreItem[] scores = RequestsServer.Instance.GetScores(GameLogic.locationNumber, GameLogic.levelNumber);
        // Four slots are always processed; a missing or null score hides that slot's fields. Slot
        // 0 never touches its invite button, and the other slots show invite only when they are
        // empty.
        for (int i = 0; i < 4; i++)
            if (i < scores.Length && scores[i] != null)
            {
                slots[i].position.gameObject.SetActive(true);
                slots[i].position.text = scores[i].place.ToString();
                slots[i].avatar.gameObject.SetActive(true);
                slots[i].avatar.texture = scores[i].avatar;
                slots[i].playerName.gameObject.SetActive(true);
                slots[i].playerName.text = scores[i].name;
                slots[i].score.gameObject.SetActive(true);
                slots[i].score.text = scores[i].score.ToString();
                if(i > 0)
                    slots[i].inviteButton.SetActive(false);
            }
            else
            {
                slots[i].position.gameObject.SetActive(false);
                slots[i].avatar.gameObject.SetActive(false);
                slots[i].playerName.gameObject.SetActive(false);
                slots[i].score.gameObject.SetActive(false);
                if (i > 0)
                    slots[i].inviteButton.SetActive(true);
            }
    }
}
