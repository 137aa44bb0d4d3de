/*
 * Connects the game client to one server and routes each incoming packet to a handler chosen by
 * its segment and protocol bytes. Awake wires the client's connect, close, receive and exception
 * callbacks to this object and fills the handler table, so that must happen before any traffic
 * arrives. Callers connect, then send raw buffers or serializable messages. Close and connect
 * failures show a one-button message box that either quits the app or starts a re-login, depending
 * on network reachability.
 */
using UnityEngine;
using System;
using System.Collections;
using SNetwork;
using Protocol;

public class NetManager : Singleton<NetManager>
{
	/// <summary>
	/// Read again on every access. The ?? operator only replaces null, so an unset variable gives
	/// the built-in default host, while a variable set to an empty string passes through as an
	/// empty host.
	/// </summary>
	private static string m_ipAddr { get { return Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "game-server.example"; } }
	/// <summary>
	/// Parsed on every access, so a non-numeric value throws FormatException and a value beyond the
	/// int range throws OverflowException when Connect runs. If the variable is unset, the built-in
	/// default is used.
	/// </summary>
	private static int m_port { get { return int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "15000"); } }

	private SNetClient m_Client = new SNetClient();

	public delegate void MsgHandlerDelegate(SNetClient client, byte[] packet);

	/// <summary>
	/// Dispatch table indexed [segment, protocol]. It covers byte values 0 through 254 on each
	/// axis. Unfilled slots stay null, and OnRecv logs those instead of calling anything.
	/// </summary>
	private MsgHandlerDelegate[,] m_Handler = new MsgHandlerDelegate[255, 255];

	void Awake()
	{
		// Keeps this manager and its open connection alive across scene loads.
		DontDestroyOnLoad(this);
		m_Client.RegisterConnectDelegate(OnConnect);
		m_Client.RegisterCloseDelegate(OnClose);
		m_Client.RegisterRecvDelegate(OnRecv);
		m_Client.RegisterExceptionDelegate(OnException);
		// Called after the delegates are registered, but still within Awake, so the table is full
		// before Connect can be called from elsewhere.
		SetupMsgHandler();
	}

	public bool IsConnected()
	{
		return m_Client.IsConnected();
	}

	public bool IsConnecting()
	{
		return m_Client.IsConnecting();
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {
		// The client's own Update runs only when this method is called, so it follows this
		// object's frame updates.
		m_Client.Update();
	}

	public void Reset()
	{

	}

	public void Close()
	{
		// Reset has no body, so Close amounts to closing the client. OnDestroy reaches the same
		// path.
		Reset();
		m_Client.Close();
	}

	void OnDestroy()
	{
		Close();
	}

	IEnumerator ReConnect()
	{
		yield return null;
	
	}

	public bool Connect(bool bAsync)
	{
		// The host and port are looked up at call time, so environment changes take effect on the
		// next connect. bAsync is passed through unchanged.
		return m_Client.Connect(m_ipAddr, m_port, bAsync);
	}

	public bool Send(byte[]buffer, ushort length, byte segment, byte protocol)
	{
		return m_Client.Send(buffer, length, segment, protocol);
	}

	public bool Write(INetSerialize writeMsg, byte segment, byte protocol)
	{
		// The segment and protocol come from the caller, not from the message's GetSegment and
		// GetProtocol, so the caller must pass values that match the message type.
		return m_Client.Write(writeMsg, segment, protocol);
	}

	void OnClose(SNetClient client)
	{
		// With no network at all, the box's button quits the app. Otherwise it triggers a re-login
		// through TableManager.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("60"), delegate { Application.Quit(); }, null);
			// The button label is replaced through the MessageBox singleton right after the box is
			// shown.
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
		}
		else
		{
			Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("61"), delegate { Singleton<TableManager>.Instance.ReLogin(); }, null);
			MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
		}
	}

	void OnConnect(SNetClient client, bool result)
	{
		// Only a failed connect is handled here. A successful one produces no action in this
		// method.
		if (!result)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("60"), delegate { Application.Quit(); }, null);
				MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			}
			else
			{
				Util.ShowMessageBox(eMessageBoxType.OneBtnBox, Localization.Get("61"), delegate { Singleton<TableManager>.Instance.ReLogin(); }, null);
				MessageBox.Instance_.OneBtnText.text = Localization.Get("34");
			}
		}
	}

	void OnRecv(SNetClient client, byte segment, byte protocol, byte[] packet)
	{
		// Example: a packet with segment 0 and protocol 1 looks up m_Handler[0,1], which
		// SetupMsgHandler bound to LoginRes.
		MsgHandlerDelegate retHandler = m_Handler[segment, protocol];
		if (retHandler != null)
		{
			retHandler(client, packet);
		}
		else
		{
			Debug.Log("Cannot find msgHandler : segment[" + segment + "] protocol[" + protocol + "]");
		}
	}

	void OnException(SNetClient client, Exception e)
	{
		Debug.Log("Client exception - " + e);		
	}

	void SetupMsgHandler()
	{
		// Every entry uses segment 0 and is keyed by the message class's eProtocol.e. For example,
		// response_systeminfo_from_server has e = 31, so it fills [0,31]. Assigning the same slot
		// twice keeps only the later handler.
		m_Handler[0, (int)Protocol.response_systeminfo_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.SeverInfoRes;

		m_Handler[0, (int)Protocol.response_login_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.LoginRes;
		m_Handler[0, (int)Protocol.response_make_room_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.MakeRoomRes;
		m_Handler[0, (int)Protocol.response_room_list_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.RoomListRes;
		m_Handler[0, (int)Protocol.response_enter_room_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.EnterRoomRes;
		m_Handler[0, (int)Protocol.response_room_info_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.RoomInfoRes;
		m_Handler[0, (int)Protocol.report_other_room_enter_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.RoomEnterRes;
		m_Handler[0, (int)Protocol.response_game_start_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.GameStartRes;
		
		m_Handler[0, (int)Protocol.response_leave_room_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.LeaveRoomRes;

		m_Handler[0, (int)Protocol.report_open_card_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.OpenCardRes;
		// UserCardCountRes is bound to report_card_count_from_server (protocol 23). Protocol 16,
		// report_user_card_count_from_server, gets no entry here.
		m_Handler[0, (int)Protocol.report_card_count_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.UserCardCountRes;
		m_Handler[0, (int)Protocol.response_hit_bell_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.HitBellRes;
		m_Handler[0, (int)Protocol.report_hit_bell_info_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.HitBellInfoRes;
		m_Handler[0, (int)Protocol.report_user_drop_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.UserDropRes;
		m_Handler[0, (int)Protocol.report_game_result_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.GameResultRes;
		// Despite the "from_user" name, protocol 24 is registered as an incoming message and
		// dispatched like the server reports.
		m_Handler[0, (int)Protocol.report_emoticon_from_user.eProtocol.e] = Singleton<ReceivePacket>.Instance.EmoticonRes;
		m_Handler[0, (int)Protocol.response_user_data_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.UserDataRes;
		m_Handler[0, (int)Protocol.report_notice_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.NoticeRes;
		m_Handler[0, (int)Protocol.response_buy_card_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.BuyCardRes;
		m_Handler[0, (int)Protocol.report_card_redistribute_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.CardRedistributeRes;

		m_Handler[0, (int)Protocol.response_register_account_from_server.eProtocol.e] = Singleton<ReceivePacket>.Instance.RegisterAccount;
	}
}
