/*
 * Fills one row of the room list from a server room entry: name, players out of maximum, and the
 * bonus percent of the room's card design. Pressing the row asks to enter the room it stored.
 */
using UnityEngine;
using Protocol;

public class RoomListItem : UICustomItemBase
{
    public UILabel RoomNameText;
    public UILabel RoomCount;
    public UILabel BonusCount;
    public UISprite Bgimage;

    private int roomIndex;

    public override void InitItem(object info)
    {
        // The as-cast gives null for any other type; that row is logged and left unfilled.
        response_room_list_from_server.room_list temp = info as response_room_list_from_server.room_list;
        if (temp == null)
        {
            Debug.LogError("InitItem err ");
            return;
        }

        this.roomIndex = temp.m_RoomID;
        RoomNameText.text = string.Format("{0}", Util.ReceiveString(temp.m_RoomName));
        RoomCount.text = string.Format("{0}/{1}", temp.m_CurrUserCnt, temp.m_MaxUser);
        BonusCount.text = string.Format("+{0}%", Singleton<TableManager>.Instance.CardIconTable[temp.m_CardIndex].BonusPercent);
    }

    public void JoinRoom()
    {
        Singleton<SendPacket>.Instance.EnterRoomReq(this.roomIndex);
    }
}
