/*
 * Drives the lobby screens, showing one of four panels at a time and filling labels from
 * UserInfoManager and lists from server replies and the card icon table. The isAi flag chosen on
 * the game type panel decides which start button room setup shows and where BackPanel returns.
 * Room setup restores player count, rule count and card index from PlayerPrefs, the toggles update
 * the first two, and MakeRoom checks all three before sending and saving them. Shop purchases pass
 * through CardIndex: SelectBuyCard confirms, then BuyCard checks points and sends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Protocol;

public class LobbyManager : Singleton<LobbyManager>
{
    public UICustomWrapContent RoomListContent;
    public UICustomWrapContent CardListContent;
    public UICustomWrapContent ShopListContent;

    public UIInput RoomMakeName;
	public UISprite UserLineImage;

    public List<response_room_list_from_server.room_list> RoomList = new List<response_room_list_from_server.room_list> ();

	/// <summary>
	/// Indexed by the Panel enum value; PanelChange hides all four and then shows one, so Panel
	/// values must stay within 0 to 3.
	/// </summary>
	public GameObject[] PanelList = new GameObject[4];
	public UILabel[] UserInfoText = new UILabel[4];
	public UILabel[] WeekRankingText = new UILabel[2];
	public UIToggle[] playerCountBtn = new UIToggle[3];
	public UIToggle[] ruleCountBtn = new UIToggle[3];
	public GameObject[] GameStartBtn = new GameObject[2];

	public GameObject LeaderboardPanel;
	public GameObject OptionPanel;

	public GameObject Tutorial;

    void Start()
    {
        if (!PlayerPrefs.HasKey("Tutorial"))
        {
            Tutorial.SetActive(true);
        }
		MainRoomPanel();
    }

	public void PanelChange(Panel panel)
	{
		for (int i = 0; i < 4; i++)
		{
			PanelList[i].SetActive(false);
		}
		PanelList[(int)panel].SetActive(true);
	}

	public void MainRoomPanel()
	{
		ShowGameType();
		SendPacket.Instance.UserInfoReq(UserInfoManager.Instance.Guid, delegate(object data) {
			SetUserInfo(data);
		});
	}

	public void SetUserInfo(object data)
	{
		// LoginType 0 is the guest login saved by LoginManager; any other value shows the platform
		// user name.
		if (PlayerPrefs.GetInt("LoginType") == 0)
		{
			UserInfoText[0].text = "Guest";
		}
		else
		{
			UserInfoText[0].text = Social.localUser.userName;
		}
		// Weekly points are pushed to the platform leaderboard on every user info refresh, but
		// only while signed in.
		if (Social.localUser.authenticated)
		{
			Social.ReportScore(UserInfoManager.Instance.WeekPoint, "LEADERBOARD_ID", null);
		}
		UserInfoText[1].text = string.Format(Localization.Get("20"), UserInfoManager.Instance.GamePoint);
		UserInfoText[2].text = string.Format(Localization.Get("21"), UserInfoManager.Instance.Win, UserInfoManager.Instance.Lose);
		Util.SetGradeImage(UserLineImage, UserInfoManager.Instance.WeekPoint);
	}

    public void RefreshRoomList()
    {
        SendPacket.Instance.RoomListReq();
    }

	public void MakeRoomPanel()
	{
		PanelChange(Panel.Multi);
		if (isAi)
		{
			GameStartBtn[0].SetActive(true);
			GameStartBtn[1].SetActive(false);
		}
		else
		{
			GameStartBtn[1].SetActive(true);
			GameStartBtn[0].SetActive(false);
		}
		// Defaults to 4 players when nothing was saved; a saved value outside 2 to 4 leaves every
		// player toggle as it was.
		if (PlayerPrefs.HasKey("playerCount"))
		{
			playerCount = PlayerPrefs.GetInt("playerCount");
		}
		else 
		{
			playerCount = 4;
		}
		switch (playerCount) 
		{
			case 2:
				playerCountBtn[0].Set(true);
				break; 
			case 3:
				playerCountBtn[1].Set(true);
				break; 
			case 4:
				playerCountBtn[2].Set(true);
				break; 
		}
		if (PlayerPrefs.HasKey("CardIndex"))
		{
			CardIndex = PlayerPrefs.GetInt("CardIndex");
		}
		else
		{
			CardIndex = UserInfoManager.Instance.BuyCardIndex;
		}
		if (PlayerPrefs.HasKey("ruleCount"))
		{
			ruleCount = PlayerPrefs.GetInt("ruleCount");
		}
		else 
		{
			ruleCount = 5;
		}
		switch (ruleCount) 
		{
			case 5:
				ruleCountBtn[0].Set(true);
				break; 
			case 6:
				ruleCountBtn[1].Set(true);
				break; 
			case 7:
				ruleCountBtn[2].Set(true);
				break; 
		}
		RoomMakeName.value = Localization.Get("10");
		// The prompt stays in value until a name is typed, and MakeRoom then picks a random one;
		// with no save key the typed name is not kept.
		RoomMakeName.savedAs = string.Empty;

		// Keeps cards whose key is at or below BuyCardIndex, in ascending order: with keys 1 to 5
		// and BuyCardIndex 3 the list is 1, 2, 3.
		List<int> cardKeyList = TableManager.Instance.CardIconTable.Keys.ToList();
		List<int> cardList = new List<int>();
		for (int i = 0; i < cardKeyList.Count; i++)
		{
			if (UserInfoManager.Instance.BuyCardIndex >= cardKeyList[i])
			{
				cardList.Add(cardKeyList[i]);
			}
		}
		cardList.Sort();
		CardListContent.InitItem(cardList);
	}

	/// <summary>
	/// Rebuilds the shop with cards above BuyCardIndex, so once BuyCardIndex grows the bought card
	/// drops out of the shop list.
	/// </summary>
	public void BuyCardList()
	{
		UserInfoText[1].text = string.Format(Localization.Get("20"), UserInfoManager.Instance.GamePoint);
		UserInfoText[2].text = string.Format(Localization.Get("21"), UserInfoManager.Instance.Win, UserInfoManager.Instance.Lose);
		List<int> cardKeyList = TableManager.Instance.CardIconTable.Keys.ToList();
		List<int> cardList = new List<int>();
		for (int i = 0; i < cardKeyList.Count; i++)
		{
			if (UserInfoManager.Instance.BuyCardIndex < cardKeyList[i])
			{
				cardList.Add(cardKeyList[i]);
			}
		}
		ShopListContent.InitItem(cardList);
	}

    /// <summary>
    /// Zero means nothing chosen: these fields start at 0 and ShowCardShopType resets CardIndex to
    /// 0, so each check stops with a message before any request is sent.
    /// </summary>
    public void MakeRoom()
    {
		if (playerCount == 0)
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("51"));
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			return;
		}
		if (ruleCount == 0)
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("52"));
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			return;
		}
		if (CardIndex == 0)
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("53"));
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			return;
		}
		// An empty field or the untouched prompt gets a random name; with int arguments
		// Random.Range excludes the upper bound, so the key is one of 101 to 110.
		if (RoomMakeName.value == string.Empty || RoomMakeName.value == Localization.Get("10"))
		{
			RoomMakeName.value = Localization.Get(Random.Range(101, 111).ToString());
		}
        // Choices are saved only after the request goes out, and MakeRoomPanel restores them next
        // time.
        SendPacket.Instance.MakeRoomReq(CardIndex, playerCount, ruleCount, RoomMakeName.value, isAi);
		PlayerPrefs.SetInt("playerCount", playerCount);
		PlayerPrefs.SetInt("CardIndex", CardIndex);
		PlayerPrefs.SetInt("ruleCount", ruleCount);
    }

    /// <summary>
    /// An empty reply leaves RoomList cleared, so the view is rebuilt empty; otherwise RoomList
    /// becomes the passed list itself.
    /// </summary>
    public void SetRoomList(List<response_room_list_from_server.room_list> roomList)
    {
		RoomList.Clear();
        if (roomList.Count != 0)
        {
            RoomList = roomList;
        }
        RoomListContent.InitItem(RoomList);
    }

    /// <summary>
    /// Only the toggle being switched on is acted on, so the off event of the previous toggle
    /// leaves playerCount alone; the count comes from the toggle object's name.
    /// </summary>
    public void PlayerCount()
    {
		if (UIToggle.current.value)
		{
			if (string.Equals(UIToggle.current.name, "Player2"))
			{
				playerCount = 2;
			}
			else if (string.Equals(UIToggle.current.name, "Player3"))
			{
				playerCount = 3;
			}
			else if (string.Equals(UIToggle.current.name, "Player4"))
			{
				playerCount = 4;
			}
		}
	}
	public void RuleCount()
	{
		if (UIToggle.current.value)
		{
			if (string.Equals(UIToggle.current.name, "Rule5"))
			{
				ruleCount = 5;
			}
			else if (string.Equals(UIToggle.current.name, "Rule6"))
			{
				ruleCount = 6;
			}
			else if (string.Equals(UIToggle.current.name, "Rule7"))
			{
				ruleCount = 7;
			}
		}
	}

	public void OpenLeaderboard()
	{
		WeekRankingText[0].text = string.Format(Localization.Get("22"), UserInfoManager.Instance.WeekPoint);
		WeekRankingText[1].text = string.Format(Localization.Get("23"), UserInfoManager.Instance.WeekWin, UserInfoManager.Instance.WeekLose);
		LeaderboardPanel.SetActive(true);
	}

	public void CloseLeaderboard()
	{
		LeaderboardPanel.SetActive(false);
	}

	public void ShowLeaderboard()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("57"));
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
		}
	}

	public void ShowOption()
	{
		OptionPanel.SetActive(true);
	}
	
	public void ShowGameType()
	{
		PanelChange(Panel.GameType);
	}

	bool isAi;
	public void ShowSingleType()
	{
		isAi = true;
		MakeRoomPanel();
	}

	public void ShowRoomType()
	{
		isAi = false;
		PanelChange(Panel.Room);
        SendPacket.Instance.RoomListReq();
	}

	/// <summary>
	/// Single-player setup returns to the game type panel; room setup returns to the room list and
	/// requests it again.
	/// </summary>
	public void BackPanel()
	{
		if (isAi)
		{
			ShowGameType();
		}
		else
		{
			ShowRoomType();
		}
	}

	/// <summary>
	/// CardIndex is reset to 0 on entry, and MakeRoom rejects 0, so room setup relies on
	/// MakeRoomPanel restoring it; the shop lists only cards above BuyCardIndex, in table
	/// enumeration order.
	/// </summary>
	public void ShowCardShopType()
	{
		PanelChange(Panel.CardShop);
		LobbyManager.Instance.CardIndex = 0;
		List<int> cardKeyList = TableManager.Instance.CardIconTable.Keys.ToList();
		List<int> cardList = new List<int>();
		for (int i = 0; i < cardKeyList.Count; i++)
		{
			if (UserInfoManager.Instance.BuyCardIndex < cardKeyList[i])
			{
				cardList.Add(cardKeyList[i]);
			}
		}
		ShopListContent.InitItem(cardList);
	}

	/// <summary>
	/// Only the next card in sequence can be bought: with BuyCardIndex 3, CardIndex 4 opens a
	/// confirm box showing its OpenPoint and wired to BuyCard, while CardIndex 5 gets a message
	/// instead; an index missing from the table does nothing.
	/// </summary>
	public void SelectBuyCard()
	{
		CardIconData card = null;
		if (TableManager.Instance.CardIconTable.TryGetValue(LobbyManager.Instance.CardIndex, out card))
		{
			if (UserInfoManager.Instance.BuyCardIndex + 1 == LobbyManager.Instance.CardIndex)
			{
				Util.ShowMessageBox(eMessageBoxType.TwoBtnBox, string.Format(Localization.Get("29"), card.OpenPoint), null, BuyCard);
				MessageBox.Instance_.OneBtnText.text = Localization.Get("27");
				MessageBox.Instance_.TwoBtnText.text = Localization.Get("30");
			}
			else
			{
				Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("32"));
				MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			}
		}
	}
	/// <summary>
	/// Points are checked before sending: OpenPoint 500 with GamePoint 400 shows a message, while
	/// GamePoint 500 sends the request.
	/// </summary>
	public void BuyCard()
	{
		CardIconData card = null;
		if (TableManager.Instance.CardIconTable.TryGetValue(LobbyManager.Instance.CardIndex, out card))
		{
			if (card.OpenPoint > UserInfoManager.Instance.GamePoint)
			{
				Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("31"));
				MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			}
			else
			{
				SendPacket.Instance.BuyCardReq(UserInfoManager.Instance.Guid, card.Index);
			}
		}
	}
	
    [HideInInspector]
    public int CardIndex;
	int playerCount;
	int ruleCount;
}
