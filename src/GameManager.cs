/*
 * Runs one game room's table. It sends requests through SendPacket and updates four seat panels
 * from protocol room, card and bell data. Seats are addressed by server user index minus one.
 * lastCardIndex keeps each seat's last opened card, and CardCheckList sums icon counts over those
 * cards. When isAi is set, this client checks those totals against RuleCount and tells computer
 * seats whether to press the bell. Awake requests room info, SetRoomInfoList fills the seats,
 * GameInit starts the timer and dealing, and each CardOpen reopens the bell for one press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Protocol;

public class GameManager : Singleton<GameManager>
{
    /// <summary>
    /// Seat panels indexed by m_UserIndex - 1, so server user indices must lie in 1..4.
    /// </summary>
    public PlayerPanel[] PlayerList = new PlayerPanel[4];

    public GameObject GamePanel;
    public GameObject StartBtn;
    public GameObject LeaveBtn;
    public GameObject BellBtn;
    public Transform StartCardPos;

    public int PlayerCount;
    public UILabel RuleCountText;
    [HideInInspector]
    public bool IsGameStart;

    public GameObject GameResultPanel;
    public UILabel RewardPoint;

    public GameObject TimerObj;
    public UISprite TimerImage;
    public UILabel TimeText;

    private int playerIndex;
    /// <summary>
    /// Set when the room holds a computer player, or when the local user becomes the first
    /// remaining human seat. It enables the bell checks in CardOpen and the direct lose screen in
    /// UserDrop.
    /// </summary>
    private bool isAi = false;
    [HideInInspector]
    public int RuleCount;

    /// <summary>
    /// Set by each CardOpen and cleared by BellTouch, so the local player can press once per opened
    /// card.
    /// </summary>
    private bool isBellState = false;

    [HideInInspector]
    public Dictionary<int, int> CardCheckList = new Dictionary<int, int>();
    /// <summary>
    /// Per seat, the card index last opened. It is reset to 0 after a successful bell or a
    /// redistribution; a seat adds to the totals only when its value is found in CardListTable.
    /// </summary>
    private int[] lastCardIndex = new int[4];

    void Awake()
    {
        Singleton<SendPacket>.Instance.RoomInfoReq(Singleton<UserInfoManager>.Instance.RoomIndex);

        // Seats start hidden; only seats listed in the room info are shown again.
        for (int i = 0; i < 4; i++)
        {
            PlayerList[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    public void BellTouch()
    {
        if (!isBellState)
            return;

        isBellState = false;
        Singleton<FxManager>.Instance.FxPlay("FX_Bell_Press", BellBtn.transform, false);
        Singleton<SendPacket>.Instance.HitBellReq();
    }

    public void SetRoomInfoList(int cardindex, int ruleCount, List<response_room_info_from_server.user_list> userList)
    {
        // Also records the room's card design and rule count. For example, with userList [seat 1 =
        // another user, seat 3 = local user], playerIndex becomes 3 and StartBtn stays hidden,
        // because only userList[0] sees it.
        RuleCount = ruleCount;
        RuleCountText.text = ruleCount.ToString();
        Singleton<UserInfoManager>.Instance.CardIndex = cardindex;

        PlayerCount = userList.Count;
        for (int i = 0; i < PlayerCount; i++)
        {
            PlayerList[userList[i].m_UserIndex - 1].gameObject.SetActive(true);
            PlayerList[userList[i].m_UserIndex - 1].SetInfo(userList[i]);

            if (userList[i].m_Guid == Singleton<UserInfoManager>.Instance.Guid)
            {
                playerIndex = userList[i].m_UserIndex;
            }

            // One computer player anywhere in the list is enough to skip the start button and
            // start the game at once.
            if (userList[i].m_AI == true)
            {
                isAi = true;
            }
        }

        if (!isAi)
        {
            if (userList[0].m_Guid == Singleton<UserInfoManager>.Instance.Guid)
            {
                StartBtn.SetActive(true);
            }
            else
            {
                StartBtn.SetActive(false);
            }
            LeaveBtn.SetActive(true);
        }
        else
        {
            GameStart();
        }
    }

    public void GameStart()
    {
        Singleton<SendPacket>.Instance.GameStartReq();
    }

    public void RefreshRoomInfo(response_room_info_from_server.user_list info, bool inOut)
    {
        // Before the game starts, joins and leaves show or hide a seat and adjust PlayerCount.
        // After it starts, a seat whose player leaves becomes computer-controlled, and turns human
        // again when they come back.
        if (!IsGameStart)
        {
            if (inOut)
            {
                PlayerCount++;
                PlayerList[info.m_UserIndex - 1].gameObject.SetActive(true);
                PlayerList[info.m_UserIndex - 1].SetInfo(info);
            }
            else
            {
                PlayerCount--;
                PlayerList[info.m_UserIndex - 1].gameObject.SetActive(false);
                // The leaving seat keeps its PlayerInfo; only the visible name is cleared.
                PlayerList[info.m_UserIndex - 1].NameText.text = string.Empty;
            }
        }
        else
        {
            if (inOut == true)
            {
                PlayerList[info.m_UserIndex - 1].IsAi = false;
            }
            else
            {
                PlayerList[info.m_UserIndex - 1].IsAi = true;
            }

            // Only the first occupied human seat is checked; if that is the local user, this client
            // starts driving computer presses.
            for (int i = 0; i < PlayerList.Length; i++)
            {
                if (PlayerList[i].gameObject.activeInHierarchy && PlayerList[i].IsAi == false)
                {
                    if (PlayerList[i].PlayerInfo.m_Guid == Singleton<UserInfoManager>.Instance.Guid)
                    {
                        isAi = true;
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Locks the room buttons, shows the bell and timer, and runs the countdown and the deal side
    /// by side.
    /// </summary>
    public void GameInit(int cardCount)
    {
        IsGameStart = true;
        StartBtn.SetActive(false);
        LeaveBtn.SetActive(false);

        BellBtn.SetActive(true);
        TimerObj.SetActive(true);
        
        Singleton<FxManager>.Instance.FxPlay("FX_Start", transform);
        StartCoroutine(StartTimer());
        StartCoroutine(SetPlayerCard(cardCount));
    }

    /// <summary>
    /// Counts down 180 seconds, with the fill shown as the fraction left. For example, with 75.5 s
    /// left the fill is 75.5 / 180 ≈ 0.42 and the text reads "01:15". The first text uses no zero
    /// padding, so it reads "3:0" until the first frame passes.
    /// </summary>
    IEnumerator StartTimer()
    {
        float startTime = 180.0f;
        TimeText.text = string.Format("{0}:{1}", (int)(startTime / 60), (int)(startTime % 60));
        while (TimerImage.fillAmount != 0)
        {
            yield return null;
            startTime -= Time.deltaTime;
            TimerImage.fillAmount = startTime / 180.0f;
            TimeText.text = string.Format("{0:00}:{1:00}", (int)(startTime / 60), (int)(startTime % 60));
        }

        TimeText.text = string.Format("0:0");
    }

    /// <summary>
    /// Builds cardCount × PlayerCount card objects at StartCardPos and deals them to the active
    /// seats one round at a time. The number of active seats must match PlayerCount, or Dequeue
    /// empties the queue early and throws, or cards are left over.
    /// </summary>
    IEnumerator SetPlayerCard(int cardCount)
    {
        Queue<GameObject> cardList = new Queue<GameObject>();

        for (int i = 0; i < cardCount; i++)
        {
            for (int j = 0; j < PlayerCount; j++)
            {
                GameObject cardObj = Singleton<ResourceManager>.Instance.Load("Prefab/Card");
                if (cardObj)
                {
                    cardObj.transform.parent = Singleton<GameManager>.Instance.StartCardPos;
                    cardObj.transform.localScale = Vector3.one;
                    cardObj.transform.localPosition = Vector3.one;
                    if (cardObj.GetComponent<Card>() != null)
                    {
                        // Earlier rounds get higher depth so they draw on top: with cardCount 3,
                        // the rounds get depths 3, 2, 1.
                        cardObj.GetComponent<Card>().BgImage.depth = cardCount - i;
                    }
                    cardList.Enqueue(cardObj);
                }
            }
        }

        yield return new WaitForSeconds(1.0f);
        // After a 1 s pause, each active seat gets one card per round, with 0.1 s between rounds.
        for (int i = 0; i < cardCount; i++)
        {
            for (int j = 0; j < PlayerList.Length; j++)
            {
                if (PlayerList[j].gameObject.activeInHierarchy)
                    PlayerList[j].SetCardList(cardList.Dequeue());
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void LeaveRoom()
    {
        Singleton<SendPacket>.Instance.LeaveRoomReq();
    }

    public void CardOpen(int userIndex, int cardIndex)
    {
        // Re-arms the bell and clears every seat's background highlight, then shows the new card
        // on the opening seat.
        isBellState = true;
        for (int i = 0; i < 4; i++)
        {
            PlayerList[i].BgImage.SetActive(false);
        }

        PlayerList[userIndex - 1].CardOpen(cardIndex);
        lastCardIndex[userIndex - 1] = cardIndex;

        // Sums icon counts per icon type over the four last opened cards, and sets isState if any
        // total equals RuleCount. For example, with RuleCount 5, seat 1 showing type A ×2 and seat
        // 3 showing type A ×3 give {A:5}, so isState is true.
        if (isAi)
        {
            CardCheckList.Clear();
            CardListData temp;
            for (int i = 0; i < 4; i++)
            {
                if (Singleton<TableManager>.Instance.CardListTable.TryGetValue(lastCardIndex[i], out temp))
                {
                    if (CardCheckList.ContainsKey(temp.IconType))
                    {
                        CardCheckList[temp.IconType] += temp.IconCount;
                    }
                    else
                    {
                        CardCheckList.Add(temp.IconType, temp.IconCount);
                    }
                }
            }

            bool isState = false;
            foreach (int cardCount in CardCheckList.Values)
            {
                if (RuleCount == cardCount)
                {
                    isState = true;
                    break;
                }
            }

            // Each computer seat decides for itself whether and when to press the bell.
            for (int i = 0; i < 4; i++)
            {
                if (PlayerList[i].IsAi)
                {
                    PlayerList[i].BellHitCheck(isState);
                }
            }
        }
    }

    public void UserCardCount(int userIndex, int cardCount)
    {
        PlayerList[userIndex - 1].SetCardCount(cardCount);
    }

    public void CardRedistribute()
    {
        for (int i = 0; i < 4; i++)
        {
            // The taken-back cards no longer add to the totals, as after a win.
            lastCardIndex[i] = 0;
            // Only active seats have open piles to clear.
            if (PlayerList[i].gameObject.activeInHierarchy)
            {
                PlayerList[i].OpenCardReset();
            }
        }
    }

    public void HitBell(bool isSuccess)
    {
        if (isSuccess)
        {
            Singleton<FxManager>.Instance.FxPlay("FX_O_All", transform);
        }
        else
        {
            Singleton<FxManager>.Instance.FxPlay("FX_X_All", transform);
        }
    }

    public void HitBellInfo(int userIndex, bool isSuccess, List<report_hit_bell_info_from_server.card_count> cardCountList)
    {
        // After a successful ring, each listed seat that has open cards sends one animated card to
        // the ringer and clears its pile. All last-card totals then restart from zero.
        if (isSuccess)
        {
            for (int i = 0; i < cardCountList.Count; i++)
            {
                if (PlayerList[cardCountList[i].m_UserIndex - 1].OpenCardCount > 0)
                {
                    PlayerList[userIndex - 1].BellSuccess(PlayerList[cardCountList[i].m_UserIndex - 1].OpenCardPos);
                    PlayerList[cardCountList[i].m_UserIndex - 1].BellSuccess();
                }
            }

            for (int i = 0; i < 4; i++)
            {
                lastCardIndex[i] = 0;
            }

            Singleton<FxManager>.Instance.FxPlay("FX_O_Ch", PlayerList[userIndex - 1].PhotoBg.transform, false);
        }
        else
        {
            // After a failed ring, the ringer hands one card to every other listed seat that has
            // not dropped out.
            PlayerList[userIndex - 1].BellFail(cardCountList);
            Singleton<FxManager>.Instance.FxPlay("FX_X_Ch", PlayerList[userIndex - 1].PhotoBg.transform, false);
        }

        for (int i = 0; i < cardCountList.Count; i++)
        {
            // Counts are applied only where the seat is still held by the same Guid, so an entry
            // for a player who has since left is ignored.
            if (PlayerList[cardCountList[i].m_UserIndex - 1].PlayerInfo.m_Guid == cardCountList[i].m_Guid)
            {
                PlayerList[cardCountList[i].m_UserIndex - 1].SetCardCount(cardCountList[i].m_CardCount);
            }
        }
    }

    public void UserDrop(int userIndex)
    {
        // When this client runs the computer seats and the dropped seat is the local user, the
        // lose screen shows at once with reward 0. Every other drop only marks the seat.
        if (isAi == true && PlayerList[userIndex - 1].PlayerInfo.m_Guid == Singleton<UserInfoManager>.Instance.Guid)
        {
            GameObject fx = Singleton<FxManager>.Instance.FxPlay("FX_Lose", transform);
            fx.transform.localScale = Vector3.one * 0.5f;
            fx.transform.position = Vector3.up * 0.3f;
            GameResultPanel.SetActive(true);
            RewardPoint.text = "0";
        }
        else
        {
            PlayerList[userIndex - 1].Drop();
        }
    }

    public void GameResult(int victoryUserIndex, int rewardPoint)
    {
        GameObject fx = null;
        if (PlayerList[victoryUserIndex - 1].PlayerInfo.m_Guid == Singleton<UserInfoManager>.Instance.Guid)
        {
            fx = Singleton<FxManager>.Instance.FxPlay("FX_Win", transform);
        }
        else
        {
            fx = Singleton<FxManager>.Instance.FxPlay("FX_Lose", transform);
        }

        // The pose is set in world space after FxPlay has already placed the effect at this
        // object.
        fx.transform.localScale = Vector3.one * 0.5f;
        fx.transform.position = Vector3.up * 0.3f;
        GameResultPanel.SetActive(true);
        RewardPoint.text = rewardPoint.ToString();
    }

    public void LobbyMove()
    {
        Singleton<TableManager>.Instance.ShowInterstitial();
        Application.LoadLevel("Lobby");
    }

    public void Emoticon(int userIndex, int emoticon)
    {
        PlayerList[userIndex - 1].SetEmoticon(emoticon);
    }

    public void SendEmoticon()
    {
        // Uses the name of the emoticon button whose animation fired: names Emoticon1 to Emoticon6
        // send 1 to 6 for this user's seat. Any other name sends nothing.
        switch (UIPlayAnimation.current.name)
        {
            case "Emoticon1":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 1);
                break;
            case "Emoticon2":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 2);
                break;
            case "Emoticon3":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 3);
                break;
            case "Emoticon4":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 4);
                break;
            case "Emoticon5":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 5);
                break;
            case "Emoticon6":
                Singleton<SendPacket>.Instance.EmoticonReq(playerIndex, 6);
                break;
        }
    }
}
