/*
 * Turns raw server packets into client state changes and UI actions. Each handler takes the client
 * and the packet bytes, builds the matching Protocol message, fills it through client.Read, and
 * then updates the TableManager, UserInfoManager, LobbyManager or GameManager singletons, switches
 * scenes, or shows a message box. Several handlers finish a pending request: they look up a string
 * key in SendPacket.Instance.ReceiveFunctionList, call the stored callback with the parsed
 * message, and then remove it. Handlers that check m_Result treat 0 as success. For most other
 * codes, the code's text becomes a localization key.
 */
using UnityEngine;
using SNetwork;

public class ReceivePacket : Singleton<ReceivePacket>
{
	// Use this for initialization
	void Awake () {
        DontDestroyOnLoad(this);
	}

    /// <summary>
    /// Result 0 stores the ad unit ids and completes the pending "SysteminfoReq" request. Result 2
    /// shows a box whose button quits the application. Any other code is shown as a localized
    /// message, so result 7 looks up key "7".
    /// </summary>
    public void SeverInfoRes(SNetClient client, byte[] packet)
    {
        Protocol.response_systeminfo_from_server pac = new Protocol.response_systeminfo_from_server();
        client.Read(pac, packet);

        if (pac.m_Result == 0)
        {
            TableManager.Instance.adUnitId = pac.m_AdUnitID;
            TableManager.Instance.bannerUnitId = pac.m_BannerUnitID;
            
            // The key is checked first because a response can arrive when no caller is waiting.
            // Removing the key after the call makes the callback fire only once, so a repeated
            // response does nothing.
            if (SendPacket.Instance.ReceiveFunctionList.ContainsKey("SysteminfoReq"))
            {
                SendPacket.Instance.ReceiveFunctionList["SysteminfoReq"](pac);
                SendPacket.Instance.ReceiveFunctionList.Remove("SysteminfoReq");
            }

        }         
        else if (pac.m_Result == 2)
        {
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("59"), Application.Quit, null);
            // The button label is overwritten on the box that was just shown, so this line has to
            // come after ShowMessageBox.
            MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
        }
        else
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get(pac.m_Result.ToString()), null, null);
    }

    /// <summary>
    /// On success this stores the Guid and sets the login flag. Any nonzero result shows a box that
    /// quits the application when its button is pressed.
    /// </summary>
    public void LoginRes(SNetClient client, byte[] packet)
    {
        Protocol.response_login_from_server pac = new Protocol.response_login_from_server();
        client.Read(pac, packet);


        if (pac.m_Result == 0)
        {

            UserInfoManager.Instance.Guid = pac.m_Guid;
            TableManager.Instance.IsLogin = true;

            // PlayerPrefs.GetInt returns 0 when the key is missing, so the guest id is saved both
            // for login type 0 and when no type was ever stored.
            if (PlayerPrefs.GetInt("LoginType") == 0)
            {
                PlayerPrefs.SetString("GuestID", pac.m_UUID);
            }
        }
        else
        {
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("58"), Application.Quit, null);
            MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
        }
    }

    /// <summary>
    /// The room id is stored before the "Game" scene loads. EnterRoomRes loads the same scene
    /// without setting RoomIndex.
    /// </summary>
    public void MakeRoomRes(SNetClient client, byte[] packet)
    {
        Protocol.response_make_room_from_server pac = new Protocol.response_make_room_from_server();
        client.Read(pac, packet);

        if (pac.m_Result == 0)
        {
            UserInfoManager.Instance.RoomIndex = pac.m_RoomID;
            Application.LoadLevel("Game");
        }
        else
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get(pac.m_Result.ToString()), null, null);
    }

    /// <summary>
    /// The room list is passed on without checking any result field.
    /// </summary>
    public void RoomListRes(SNetClient client, byte[] packet)
    {
        Protocol.response_room_list_from_server pac = new Protocol.response_room_list_from_server();
        client.Read(pac, packet);

        LobbyManager.Instance.SetRoomList(pac.m_roomlist);
    }

    public void EnterRoomRes(SNetClient client, byte[] packet)
    {
        Protocol.response_enter_room_from_server pac = new Protocol.response_enter_room_from_server();
        client.Read(pac, packet);

        if (pac.m_Result == 0)
        {
            Application.LoadLevel("Game");
        }
        else
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get(pac.m_Result.ToString()), null, null);
    }

    public void RoomInfoRes(SNetClient client, byte[] packet)
    {
        Protocol.response_room_info_from_server pac = new Protocol.response_room_info_from_server();
        client.Read(pac, packet);

        GameManager.Instance.SetRoomInfoList(pac.m_CardIndex, pac.m_RuleCount, pac.m_userlist);
    }

    /// <summary>
    /// Copies the announced user into the same user_list shape that RoomInfoRes delivers, so
    /// GameManager gets one entry at a time. m_InOut is passed through unchanged.
    /// </summary>
    public void RoomEnterRes(SNetClient client, byte[] packet)
    {
        Protocol.report_other_room_enter_from_server pac = new Protocol.report_other_room_enter_from_server();
        client.Read(pac, packet);

        Protocol.response_room_info_from_server.user_list user_list = new Protocol.response_room_info_from_server.user_list();

        user_list.m_Guid = pac.m_Guid;
        user_list.m_NickName = pac.m_NickName;
        user_list.m_WeekPoint = pac.m_WeekPoint;
        user_list.m_UserIndex = pac.m_UserIndex;

        GameManager.Instance.RefreshRoomInfo(user_list, pac.m_InOut);
        
    }

    public void GameStartRes(SNetClient client, byte[] packet)
    {
        Protocol.response_game_start_from_server pac = new Protocol.response_game_start_from_server();
        client.Read(pac, packet);

        GameManager.Instance.GameInit(pac.m_CardCount);

    }

    /// <summary>
    /// The response fields are read but never used. The interstitial is requested before the scene
    /// switches to "Lobby".
    /// </summary>
    public void LeaveRoomRes(SNetClient client, byte[] packet)
    {
        Protocol.response_leave_room_from_server pac = new Protocol.response_leave_room_from_server();
        client.Read(pac, packet);
        TableManager.Instance.ShowInterstitial();
        Application.LoadLevel("Lobby");
    }

    /// <summary>
    /// Like the game handlers that follow, this forwards the parsed fields to GameManager without
    /// checking a result.
    /// </summary>
    public void OpenCardRes(SNetClient client, byte[] packet)
    {
        Protocol.report_open_card_from_server pac = new Protocol.report_open_card_from_server();
        client.Read(pac, packet);

        GameManager.Instance.CardOpen(pac.m_UserIndex, pac.m_CardIndex);

    }

    public void UserCardCountRes(SNetClient client, byte[] packet)
    {
        Protocol.report_card_count_from_server pac = new Protocol.report_card_count_from_server();
        client.Read(pac, packet);

        GameManager.Instance.UserCardCount(pac.m_UserIndex, pac.m_CardCount);

    }

    public void HitBellRes(SNetClient client, byte[] packet)
    {
        Protocol.response_hit_bell_from_server pac = new Protocol.response_hit_bell_from_server();
        client.Read(pac, packet);

        GameManager.Instance.HitBell(pac.m_Success);

    }

    public void HitBellInfoRes(SNetClient client, byte[] packet)
    {
        Protocol.report_hit_bell_info_from_server pac = new Protocol.report_hit_bell_info_from_server();
        client.Read(pac, packet);

        GameManager.Instance.HitBellInfo(pac.m_UserIndex, pac.m_Success, pac.m_listcardcount);

    }

    public void UserDropRes(SNetClient client, byte[] packet)
    {
        Protocol.report_user_drop_from_server pac = new Protocol.report_user_drop_from_server();
        client.Read(pac, packet);

        GameManager.Instance.UserDrop(pac.m_DropUserIndex);
    }
    
    public void GameResultRes(SNetClient client, byte[] packet)
    {
        Protocol.report_game_result_from_server pac = new Protocol.report_game_result_from_server();
        client.Read(pac, packet);

        GameManager.Instance.GameResult(pac.m_VictoryUserIndex, pac.m_RewardPoint);
    }

    public void EmoticonRes(SNetClient client, byte[] packet)
    {
        Protocol.report_emoticon_from_user pac = new Protocol.report_emoticon_from_user();
        client.Read(pac, packet);

        GameManager.Instance.Emoticon(pac.m_UserIndex, pac.m_Emoticon);
    }

    /// <summary>
    /// All the stats are copied first, so the "UserInfoReq" callback sees an already updated
    /// UserInfoManager.
    /// </summary>
    public void UserDataRes(SNetClient client, byte[] packet)
    {
        Protocol.response_user_data_from_server pac = new Protocol.response_user_data_from_server();
        client.Read(pac, packet);

        UserInfoManager.Instance.GamePoint = pac.m_Point;
        UserInfoManager.Instance.Win = pac.m_Win;
        UserInfoManager.Instance.Lose = pac.m_Lose;
        UserInfoManager.Instance.BuyCardIndex = pac.m_BuyCardIndex;
        UserInfoManager.Instance.WeekPoint = pac.m_WeekPoint;
        UserInfoManager.Instance.WeekWin = pac.m_WeekWin;
        UserInfoManager.Instance.WeekLose = pac.m_WeekLose;

        if (SendPacket.Instance.ReceiveFunctionList.ContainsKey("UserInfoReq"))
        {
            SendPacket.Instance.ReceiveFunctionList["UserInfoReq"](pac);
            SendPacket.Instance.ReceiveFunctionList.Remove("UserInfoReq");
        }
    }

    /// <summary>
    /// Type 1 shows a popup. Any other type shows a notice box. The string id becomes the
    /// localization key, so id 12 looks up "12".
    /// </summary>
    public void NoticeRes(SNetClient client, byte[] packet)
    {
        Protocol.report_notice_from_server pac = new Protocol.report_notice_from_server();
        client.Read(pac, packet);

        if (pac.m_Type == 1)
        {
            Util.ShowPopUpBox(Localization.Get(pac.m_StringID.ToString()));
        }
        else
            Util.ShowNotceBox(Localization.Get(pac.m_StringID.ToString()));
    }

    public void BuyCardRes(SNetClient client, byte[] packet)
    {
        Protocol.response_buy_card_from_server pac = new Protocol.response_buy_card_from_server();
        client.Read(pac, packet);

        // On success BuyCardIndex is incremented locally rather than read from the packet. Only
        // the point total comes from the server. BuyCardList runs after both updates.
        if (pac.m_Result == 0)
        {
            UserInfoManager.Instance.BuyCardIndex++; 
            UserInfoManager.Instance.GamePoint = pac.m_CurrPoint;
            LobbyManager.Instance.BuyCardList();
        }
        else
            Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get(pac.m_Result.ToString()), null, null);

    }

    public void CardRedistributeRes(SNetClient client, byte[] packet)
    {
        Protocol.report_card_redistribute_server pac = new Protocol.report_card_redistribute_server();
        client.Read(pac, packet);


        // The packet carries nothing that is used here. Reading it only consumes it.
        GameManager.Instance.CardRedistribute();
    }

    /// <summary>
    /// Completes a pending "ChangeGameCenter" request with the parsed response. If none is
    /// registered, the packet is read and ignored.
    /// </summary>
    public void RegisterAccount(SNetClient client, byte[] packet)
    {
        Protocol.response_register_account_from_server pac = new Protocol.response_register_account_from_server();
        client.Read(pac, packet);

        if (SendPacket.Instance.ReceiveFunctionList.ContainsKey("ChangeGameCenter"))
        {
            SendPacket.Instance.ReceiveFunctionList["ChangeGameCenter"](pac);
            SendPacket.Instance.ReceiveFunctionList.Remove("ChangeGameCenter");
        }
    }


}
