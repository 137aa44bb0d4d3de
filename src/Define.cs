// 공용 델리게이트와 열거형

/// <summary>
/// Reply callback kept by SendPacket under the request's name; data is the decoded reply.
/// </summary>
public delegate void ReceiveFunction(object data);

/// <summary>
/// A message box button's action.
/// </summary>
public delegate void NoMessage();

public enum eMessageBoxType
{
	OneBtnBox,
	TwoBtnBox,
}

/// <summary>
/// Lobby panels in the order of LobbyManager.PanelList; GameType is the lobby root.
/// </summary>
public enum Panel
{
	GameType,
	Room,
	Multi,
	CardShop,
}

public enum TableType
{
	CARD_ICON,
	CARD_LIST,
	ICON_POS,
	STRING,
}

public enum eSoundType
{
	Active,
	Disable,
	Press,
	Click,
}
