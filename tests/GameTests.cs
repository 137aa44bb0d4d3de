using System.Linq;
using System.Reflection;
using Protocol;
using SNetwork;
using UnityEngine;
using Xunit;

public class GameTests
{
    static PlayerPanel Seat(int index)
    {
        return GameManager.Instance.PlayerList[index - 1];
    }

    static int CardsUnder(Transform place)
    {
        return place.gameObject.GetComponentsInChildren<Card>(true).Length;
    }

    // A room against the computer fills its seats and starts by itself.
    [Fact]
    public void ComputerGameFillsTheSeatsAndStarts()
    {
        using var play = Play.InLobby("Tutorial=1");
        play.Call("LobbyManager.ShowSingleType", "SingleBtn");
        Assert.True(play.Shows("StartAiBtn"));
        play.Call("LobbyManager.MakeRoom", "StartAiBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Game" && GameManager.Instance.IsGameStart));
        Assert.True(play.Shows("Name \"Player2\"") && play.Shows("Name \"Player3\"") && play.Shows("Name \"Player4\""));
        Assert.False(play.Shows("StartBtn"));
    }

    // Seats with names, the own one yellow, Start for the first player; joins and leaves.
    [Fact]
    public void SeatsFollowPlayersComingAndGoing()
    {
        using var play = Play.InRoom(3);
        Assert.True(play.Shows("Name \"Guest\" " + Color.yellow));
        Assert.True(play.Shows("StartBtn") && play.Shows("LeaveBtn") && !play.Shows("Player2"));

        SNetClient rival = play.Other("Rival");
        Play.Ask(rival, new request_make_room_from_user { m_MaxUser = 2 });
        play.Server.Command("result 2 1 250000");
        Play.Ask(rival, new request_enter_room_from_user { m_RoomID = UserInfoManager.Instance.RoomIndex });
        Assert.True(play.Until(() => play.Shows("Name \"Rival\"\n")));
        Assert.True(play.Shows("GradeRing [f_gradecircle_silver]"));
        Play.Ask(rival, new request_leave_room_from_user());
        Assert.True(play.Until(() => !play.Shows("Player2")));

        Play.Ask(rival, new request_enter_room_from_user { m_RoomID = UserInfoManager.Instance.RoomIndex });
        Assert.True(play.Until(() => play.Shows("Rival")));
        play.Call("GameManager.GameStart", "StartBtn");
        Assert.True(play.Until(() => GameManager.Instance.IsGameStart));
        Play.Ask(rival, new request_leave_room_from_user());
        Assert.True(play.Until(() => Seat(2).IsAi));
        Assert.True(play.Shows("Name \"Rival\""));
    }

    // A seat left before the start gets no cards, and the first seat still in play
    // drives the computer seat that a leaving player leaves behind.
    [Fact]
    public void EmptySeatIsSkipped()
    {
        using var play = Play.InLobby();
        SNetClient owner = play.Other("Owner"), mid = play.Other("Mid");
        Play.Ask(owner, new request_make_room_from_user { m_MaxUser = 3, m_CardIndex = 1, m_RuleCount = 5 });
        Play.Ask(mid, new request_enter_room_from_user { m_RoomID = 1 });
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        Assert.True(play.Until(() => play.Shows("Count \"2/3\"")));
        play.Call("RoomListItem.JoinRoom", "0");
        Assert.True(play.Until(() => Application.loadedLevelName == "Game" && play.Shows("Name \"Mid\"")));
        Play.Ask(mid, new request_leave_room_from_user());
        Assert.True(play.Until(() => !play.Shows("Mid")));
        Play.Ask(owner, new request_game_start_from_user());
        Assert.True(play.Until(() => Seat(3).CardCount == 28));
        Assert.Equal(0, Seat(2).CardCount);
        Play.Ask(owner, new request_leave_room_from_user());
        Assert.True(play.Until(() => Seat(1).IsAi));
        play.Server.Command("open 1 1 14");
        Assert.True(play.Until(() => play.Shows("FX_O_Ch")));
    }

    // The timer runs from 3:00 down to 0:0; each seat is dealt its cards; the start effect.
    [Fact]
    public void StartDealsTheCardsAndRunsTheTimer()
    {
        using var play = Play.InComputerGame();
        Assert.Equal(5, EngineHost.Show().Split("Count \"14\"").Length);
        Assert.True(play.Shows("FX_Start") && play.Shows("Time \"02:5"));
        play.Frames(180 * 30);
        Assert.True(play.Shows("Clock [timer 0.00]\n        Time \"0:0\""));
    }

    // A flip shows the seat's card with the design's icons in their slots, over the last one.
    [Fact]
    public void FlipShowsTheCardFaceOverTheLastOne()
    {
        using var play = Play.InComputerGame();
        play.Server.Command("open 1 2 10");
        Assert.True(play.Until(() => play.Shows("Bg [card_front]")));
        Card card = Seat(2).OpenCardPos.gameObject.GetComponentsInChildren<Card>(false)[0];
        var icons = card.gameObject.GetComponentsInChildren<UISprite>(false).Where(s => s != card.BgImage).ToList();
        Assert.Equal(new[] { "card1_strawberry" }, icons.Select(i => i.spriteName).Distinct());
        Assert.Equal(new[] { new Vector3(-33, 53, 0), Vector3.zero, new Vector3(33, -53, 0) }, icons.Select(i => i.transform.localPosition));
        Assert.True(play.Until(() => play.Shows("Count \"13\"")));

        play.Wait(1);
        play.Server.Command("open 1 2 15");
        Assert.True(play.Until(() => CardsUnder(Seat(2).OpenCardPos) == 2));
        play.Wait(0.6f);
        Assert.Equal(1, CardsUnder(Seat(2).OpenCardPos));
        Assert.Equal("card1_banana", Seat(2).OpenCardPos.gameObject.GetComponentsInChildren<UISprite>(false).Last().spriteName);
    }

    // One ring per flip; a right ring collects the face-up cards, a wrong one pays each seat.
    // Among players only, so that no computer seat rings too.
    [Fact]
    public void BellCollectsOrPays()
    {
        using var play = Play.InRoom(3);
        foreach (string name in new[] { "Rival", "Other" })
            Play.Ask(play.Other(name), new request_enter_room_from_user { m_RoomID = UserInfoManager.Instance.RoomIndex });
        Assert.True(play.Until(() => play.Shows("Name \"Other\"")));
        play.Call("GameManager.GameStart", "StartBtn");
        Assert.True(play.Until(() => Seat(3).CardCount == 18));
        play.Server.Command("open 1 2 14");
        Assert.True(play.Until(() => Seat(2).OpenCardCount == 1));
        play.Call("GameManager.BellTouch", "BellBtn");
        play.Call("GameManager.BellTouch", "BellBtn");
        Assert.True(play.Until(() => Seat(1).CardCount == 19));
        Assert.Equal(17, Seat(2).CardCount);
        Assert.True(play.Shows("FX_O_All") && play.Shows("FX_O_Ch") && !play.Shows("FX_X"));
        Assert.Single(EngineHost.Show().Split('\n'), line => line == "FX_Bell_Press");

        play.Server.Command("open 1 3 1");
        Assert.True(play.Until(() => Seat(3).OpenCardCount == 1));
        play.Call("GameManager.BellTouch", "BellBtn");
        Assert.True(play.Until(() => Seat(1).CardCount == 17));
        Assert.Equal(new[] { 18, 18 }, new[] { Seat(2).CardCount, Seat(3).CardCount });
        Assert.True(play.Shows("FX_X_All") && play.Shows("FX_X_Ch"));
    }

    // The client totals the newest cards and a computer seat rings when one fruit makes the
    // rule. A computer seat left with no face-up card may ring late, and pays each other seat a card.
    [Fact]
    public void ComputerSeatRingsOnTheRuleCount()
    {
        using var play = Play.InComputerGame();
        int Cards() => new[] { 1, 2, 3, 4 }.Sum(i => Seat(i).CardCount);
        play.Server.Command("open 1 2 6");
        play.Server.Command("open 1 3 9");
        Assert.True(play.Until(() => play.Shows("FX_O_Ch") && Cards() == 56));
        play.Wait(2);
        Assert.Equal(56, Cards());
        Assert.Equal(14 + EngineHost.Show().Split('\n').Count(line => line == "FX_X_Ch"), Seat(1).CardCount);
        Assert.Contains(new[] { 2, 3, 4 }, i => Seat(i).CardCount > 14);
        Assert.False(play.Shows("FX_Bell_Press") || play.Shows("FX_O_All"));
    }

    // CardOpen's totals count each seat's newest card per fruit; RuleCountRange finds a near miss.
    [Fact]
    public void TotalsCountTheNewestCardOfEachSeat()
    {
        using var play = Play.InComputerGame();
        MethodInfo nearMiss = typeof(PlayerPanel).GetMethod("RuleCountRange", BindingFlags.Instance | BindingFlags.NonPublic);
        play.Server.Command("open 1 2 6");
        play.Server.Command("open 1 3 20");
        Assert.True(play.Until(() => GameManager.Instance.CardCheckList.Values.Sum() == 4));
        Assert.Equal(2, GameManager.Instance.CardCheckList[1]);
        Assert.Equal(2, GameManager.Instance.CardCheckList[2]);
        Assert.False((bool)nearMiss.Invoke(Seat(2), null));
        play.Server.Command("open 1 2 9");
        Assert.True(play.Until(() => GameManager.Instance.CardCheckList[1] == 3));
        Assert.Equal(2, GameManager.Instance.CardCheckList[2]);
        play.Server.Command("open 1 4 2");
        Assert.True(play.Until(() => GameManager.Instance.CardCheckList[1] == 4));
        Assert.True((bool)nearMiss.Invoke(Seat(2), null));
        play.Server.Command("redistribute 1");
        play.Server.Command("open 1 4 20");
        Assert.True(play.Until(() => GameManager.Instance.CardCheckList.Values.Sum() == 2));
    }

    // Counts, redistribution, a dropped seat, and the local player's drop against the computer.
    [Fact]
    public void CountsRedistributeAndDrops()
    {
        using var play = Play.InComputerGame();
        play.Server.Command("open 1 2 20");
        Assert.True(play.Until(() => play.Shows("Count \"13\"") && CardsUnder(Seat(2).OpenCardPos) == 1));
        play.Server.Command("redistribute 1");
        Assert.True(play.Until(() => CardsUnder(Seat(2).OpenCardPos) == 0));
        play.Server.Command("drop 1 3");
        Assert.True(play.Until(() => Seat(3).IsDrop));
        Assert.False(play.Shows("GameResultPanel"));
        play.Server.Command("drop 1 1");
        Assert.True(play.Until(() => play.Shows("RewardPoint \"0\"")));
        Assert.True(play.Shows("FX_Lose"));
    }

    // The result with its effect and reward; back to the lobby through the interstitial.
    [Fact]
    public void ResultShowsTheRewardAndReturnsToTheLobby()
    {
        using var play = Play.InComputerGame();
        play.Server.Command("result 1 1 500");
        Assert.True(play.Until(() => play.Shows("GameResultPanel\n      RewardPoint \"500\"")));
        Assert.True(play.Shows("FX_Win") && !play.Shows("FX_Lose"));
        play.Call("GameManager.LobbyMove", "LobbyBtn");
        Assert.True(play.Until(() => play.Shows("Point \"Points: 3500\"\n      Record \"1 W / 0 L\"")));
        Assert.Contains("[ad] interstitial interstitial-unit-stand-in", play.Out.ToString());
    }

    // The emoticon goes to the room and shows on the sender's seat for 2 seconds.
    [Fact]
    public void EmoticonShowsOnTheSendersSeat()
    {
        using var play = Play.InComputerGame();
        play.Call("GameManager.SendEmoticon", "Emoticon3");
        Assert.True(play.Until(() => play.Shows("Emoticon [f_user_face_3]")));
        play.Wait(1.5f);
        Assert.True(play.Shows("Emoticon [f_user_face_3]"));
        play.Wait(0.6f);
        Assert.False(play.Shows("f_user_face_3"));
    }

    // Leaving the room goes back to the lobby through the interstitial.
    [Fact]
    public void LeavingTheRoomGoesBackToTheLobby()
    {
        using var play = Play.InRoom(2);
        play.Call("GameManager.LeaveRoom", "LeaveBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Lobby"));
        Assert.Contains("[ad] interstitial", play.Out.ToString());
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Wait(0.3f);
        Assert.False(play.Shows("room_item"));
    }
}
