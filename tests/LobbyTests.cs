using System.Linq;
using Protocol;
using SNetwork;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    // Job 6: name, points, record and grade ring; a signed-in player's weekly score is reported.
    [Fact]
    public void LobbyShowsTheUsersInfo()
    {
        using (var play = Play.InLobby())
        {
            Assert.True(play.Shows("Name \"Guest\"\n      Point \"Points: 3000\"\n      Record \"0 W / 0 L\""));
            Assert.False(play.Shows("GradeRing"));
            Assert.DoesNotContain("ReportScore", play.Out.ToString());
        }
        Play.SignIn("player-1");
        using (var play = Play.InLobby("LoginType=1"))
        {
            Assert.True(play.Shows("Name \"Kim\""));
            Assert.Contains("Social.ReportScore 0 to LEADERBOARD_ID", play.Out.ToString());
        }
    }

    // Job 7: the weekly figures, then the leaderboard, or box 57 for a player not signed in.
    [Fact]
    public void LeaderboardShowsTheWeekAndNeedsSignIn()
    {
        using var play = Play.InLobby();
        play.Call("LobbyManager.OpenLeaderboard", "RankBtn");
        Assert.True(play.Shows("WeekPoint \"Weekly points: 0\"\n      WeekRecord \"This week: 0 W / 0 L\""));
        play.Call("LobbyManager.ShowLeaderboard", "LeaderboardBtn");
        Assert.Equal("Sign in to see the leaderboard.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Call("LobbyManager.CloseLeaderboard", "CloseBtn");
        Assert.False(play.Shows("LeaderboardPanel"));

        Play.SignIn("player-1");
        Social.localUser.Authenticate(signedIn => { });
        play.Call("LobbyManager.ShowLeaderboard", "RankBtn");
        Assert.Null(play.Box);
        Assert.Contains("Social.ShowLeaderboardUI", play.Out.ToString());
    }

    // Job 8: sound off and on, a language button, and linking the guest to a platform account.
    [Fact]
    public void OptionsSwitchSoundLanguageAndLinkTheAccount()
    {
        using var play = Play.InLobby();
        long guest = UserInfoManager.Instance.Guid;
        play.Call("LobbyManager.ShowOption", "OptionBtn");
        play.Call("OptionPanel.SetSoundOff", "SoundOff");
        Assert.True(play.Shows("SoundOn\n      SoundOff [sound_off]"));
        TableManager.Instance.SoundPlay("CARD");
        play.Call("OptionPanel.SetSoundOn", "SoundOn");
        TableManager.Instance.SoundPlay("Swipe");
        Assert.DoesNotContain("[sound] CARD", play.Out.ToString());
        Assert.Contains("[sound] Swipe", play.Out.ToString());
        play.Call("OptionPanel.KoreaBtn", "KoreaBtn");
        Assert.Equal("Korea", PlayerPrefs.GetString("Language"));
        Assert.Equal("확인", Localization.Get("34"));

        Play.SignIn("player-1");
        play.Call("OptionPanel.GaemCenterBtn", "GoogleBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Lobby" && play.Shows("Name \"Kim\"")));
        Assert.Equal(1, PlayerPrefs.GetInt("LoginType"));
        Assert.Equal(guest, UserInfoManager.Instance.Guid);
        play.Call("LobbyManager.ShowOption", "OptionBtn");
        Assert.True(play.Shows("UserID \"계정: player-1\""));
    }

    // Job 9: the tutorial's pages in turn on the first lobby, and never again.
    [Fact]
    public void TutorialShowsItsPagesOnce()
    {
        using var play = Play.InLobby();
        Assert.True(play.Shows("Tutorial\n      Page1 [tutorial_1]\n"));
        play.Call("TutorialPanel.NextPage", "Page1");
        Assert.True(play.Shows("Tutorial\n      Page2 [tutorial_2]\n"));
        play.Call("TutorialPanel.NextPage", "Page2");
        play.Call("TutorialPanel.NextPage", "Page3");
        Assert.False(play.Shows("Tutorial"));
        Application.LoadLevel("Lobby");
        play.Frames(2);
        Assert.True(play.Shows("LobbyManager") && !play.Shows("Tutorial"));
    }

    // Job 10: rooms with decoded names, players and bonus; an empty list; scrolling past the views.
    [Fact]
    public void RoomListShowsAndScrollsTheRooms()
    {
        using var play = Play.InLobby();
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Wait(0.3f);
        Assert.True(play.Shows("RoomList\n      RefreshBtn"));

        foreach (int room in Enumerable.Range(1, 12))
            Play.Ask(play.Other("Owner"), new request_make_room_from_user { m_MaxUser = 4, m_CardIndex = 2, m_RuleCount = 5, m_RoomName = Util.SendString("방 " + room) });
        play.Call("LobbyManager.RefreshRoomList", "RefreshBtn");
        Assert.True(play.Until(() => play.Shows("0 [room_item]\n            Name \"방 1\"\n            Count \"1/4\"\n            Bonus \"+5%\"")));
        Assert.False(play.Shows("방 6"));
        EngineHost.Scroll("RoomScroll", 700);
        Assert.True(play.Shows("방 6") && play.Shows("방 10") && !play.Shows("방 1\""));
        EngineHost.Scroll("RoomScroll", 500);
        Assert.True(play.Shows("방 12"));
    }
}
