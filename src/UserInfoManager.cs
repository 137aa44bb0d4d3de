/*
 * Holds the player's id, room and card indexes, points, win and loss counts, card purchase
 * threshold and weekly figures in a singleton that survives scene loads, so login, lobby and table
 * code share them.
 */
using UnityEngine;

public class UserInfoManager : Singleton<UserInfoManager>
{
    [HideInInspector]
    public long Guid;
    [HideInInspector]
    public int RoomIndex;
    [HideInInspector]
    public int CardIndex;
    [HideInInspector]
    public long GamePoint;
    [HideInInspector]
    public int Win;
    [HideInInspector]
    public int Lose;
    [HideInInspector]
    public int BuyCardIndex;
    // 주간 랭킹 정보
    [HideInInspector]
    public int WeekPoint;
    [HideInInspector]
    public int WeekWin;
    [HideInInspector]
    public int WeekLose;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
    }
}
