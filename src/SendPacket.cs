/*
 * Builds request messages for the server and hands each one to NetManager, together with the
 * segment and protocol that the message reports about itself. Some requests also take a callback,
 * which is stored in ReceiveFunctionList under the request's name for code that handles the reply.
 * A few requests use UserInfoManager, either taking the player's Guid from it or recording the
 * room being entered. The component survives scene loads, so the same instance and its stored
 * callbacks persist from scene to scene.
 */
using UnityEngine;
using System.Collections.Generic;
using SNetwork;

public class SendPacket : Singleton<SendPacket> {
	/// <summary>
	/// Callbacks keyed by request name. Only the first callback for a name is stored, and later
	/// ones are ignored while that key remains.
	/// </summary>
	public Dictionary<string, ReceiveFunction> ReceiveFunctionList = new Dictionary<string, ReceiveFunction>();
	void Awake()
	{
		// Unity keeps this object alive when a new scene loads, so callbacks registered here are
		// not lost with the scene.
		DontDestroyOnLoad(this);
	}
	
	void Send(INetSerialize sendMsg)
	{
		Singleton<NetManager>.Instance.Write(sendMsg, sendMsg.GetSegment(), sendMsg.GetProtocol());
	}
	
	public void SysteminfoReq(ReceiveFunction function = null)
	{
		if(function != null && !ReceiveFunctionList.ContainsKey("SysteminfoReq")){
			ReceiveFunctionList.Add("SysteminfoReq", function);
		}
		Protocol.request_systeminfo_from_user sendMsg = new Protocol.request_systeminfo_from_user ();
		sendMsg.m_Version = 201507201;
		Send (sendMsg);
	}
	public void LoginReq(string id, string nickName, ReceiveFunction function = null)
	{
		if(function != null && !ReceiveFunctionList.ContainsKey("LoginReq")){
			ReceiveFunctionList.Add("LoginReq", function);
		}
		Protocol.request_login_from_user sendMsg = new Protocol.request_login_from_user();
		sendMsg.m_UUID = id;
		// Only an empty id marks the login as a guest. Otherwise the guest flag keeps whatever
		// value the message starts with.
		if(id == string.Empty)
			sendMsg.m_IsGuest = true;
		sendMsg.m_NickName = Util.SendString(nickName);
		Send (sendMsg);
	}
	public void MakeRoomReq(int cardIndex, int maxUser, int ruleCount, string roomName, bool aiRoom = false)
	{
		Protocol.request_make_room_from_user sendMsg = new Protocol.request_make_room_from_user();
		// The creator is the player whose Guid UserInfoManager holds at the time of the call.
		sendMsg.m_Guid = Singleton<UserInfoManager>.Instance.Guid;
		sendMsg.m_AI = aiRoom;
		sendMsg.m_CardIndex = cardIndex;
		sendMsg.m_MaxUser = maxUser;
		sendMsg.m_RoomName = Util.SendString(roomName);
		sendMsg.m_RuleCount = ruleCount;
		Send (sendMsg);
	}
	public void RoomListReq()
	{
		Protocol.request_room_list_from_user sendMsg = new Protocol.request_room_list_from_user();
		Send (sendMsg);
	}
	public void EnterRoomReq(int roomID)
	{
		Protocol.request_enter_room_from_user sendMsg = new Protocol.request_enter_room_from_user();
		sendMsg.m_RoomID = roomID;
		// The room index is recorded locally before the request is sent, without waiting for a
		// reply that confirms entry.
		Singleton<UserInfoManager>.Instance.RoomIndex = roomID;

		Send (sendMsg);
	}
	public void RoomInfoReq(int roomID)
	{
		Protocol.request_room_info_from_user sendMsg = new Protocol.request_room_info_from_user();
		sendMsg.m_RoomID = roomID;
		Send (sendMsg);
	}
	public void GameStartReq()
	{
		Protocol.request_game_start_from_user sendMsg = new Protocol.request_game_start_from_user();

		Send (sendMsg);
	}
	public void LeaveRoomReq()
	{
		Protocol.request_leave_room_from_user sendMsg = new Protocol.request_leave_room_from_user();

		Send (sendMsg);
	}
	public void HitBellReq(){
		Protocol.request_hit_bell_from_user sendMsg = new Protocol.request_hit_bell_from_user();
		Send (sendMsg);
	}
	
	public void EmoticonReq(int userIndex, int emoticon)
	{
		Protocol.report_emoticon_from_user sendMsg = new Protocol.report_emoticon_from_user();
		sendMsg.m_Emoticon = emoticon;
		sendMsg.m_UserIndex = userIndex;
		Send (sendMsg);
	}
	
	public void AiHitBellReq(int userIndex)
	{
		Protocol.request_ai_hit_bell_from_user sendMsg = new Protocol.request_ai_hit_bell_from_user();
		sendMsg.m_UserIndex = userIndex;
		Send (sendMsg);
	}
	
	public void UserInfoReq(long userGuid, ReceiveFunction function = null)
	{
		if(function != null && !ReceiveFunctionList.ContainsKey("UserInfoReq")){
			ReceiveFunctionList.Add("UserInfoReq", function);
		}
		Protocol.request_user_data_from_user sendMsg = new Protocol.request_user_data_from_user();
		sendMsg.m_Guid = userGuid;
		Send (sendMsg);
	}
	
	public void BuyCardReq(long userGuid, int cardIndex)
	{
		Protocol.request_buy_card_from_user sendMsg = new Protocol.request_buy_card_from_user();
		sendMsg.m_Guid = userGuid;
		sendMsg.m_CardIndex = cardIndex;
		Send(sendMsg);
	}
	
	public void ChangeGameCenter(string gameCenterID, ReceiveFunction function = null)
	{
		if(function != null && !ReceiveFunctionList.ContainsKey("ChangeGameCenter")){
			ReceiveFunctionList.Add("ChangeGameCenter", function);
		}
		Protocol.request_register_account_from_user sendMsg = new Protocol.request_register_account_from_user();
		sendMsg.m_Guid = Singleton<UserInfoManager>.Instance.Guid;
		// Sends an account registration that links this id to the current player's Guid.
		sendMsg.m_GameCenterUUID = gameCenterID;
		Send (sendMsg);
	}
}
