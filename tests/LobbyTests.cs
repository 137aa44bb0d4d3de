/*
 * Drives the lobby scene end to end through the Play helper. Each test opens a lobby, presses
 * buttons by naming the handler and the pressed object, then checks what is on screen, the open
 * message box, the log output or saved preferences. Room tests get extra server clients from
 * play.Other, which make or leave rooms, so the list holds rooms the player did not make. The
 * strings passed to InLobby are saved preferences for that run, such as Tutorial=1 to skip the
 * tutorial or the player, rule and card choices. Play.SignIn makes a platform account available
 * before a lobby or option button needs one.
 */
using System.Linq;
using Protocol;
using SNetwork;
using UnityEngine;
using Xunit;

public class LobbyTests
{
    // Name, points, record and grade ring; a signed-in player's weekly score is reported.
    [Fact]
    public void LobbyShowsTheUsersInfo()
    {
        using (var play = Play.InLobby())
        {
            // A new guest starts with 3000 points and no games. The spaces and line breaks belong
            // to the expected text, so Name, Point and Record must appear together in this order.
            Assert.True(play.Shows("Name \"Guest\"\n      Point \"Points: 3000\"\n      Record \"0 W / 0 L\""));
            // At 3000 points there is no grade ring, because SetGradeImage hides it below 50000,
            // as SystemTests checks.
            Assert.False(play.Shows("GradeRing"));
            // Only a signed-in player reports a weekly score, so a guest lobby writes no
            // ReportScore.
            Assert.DoesNotContain("ReportScore", play.Out.ToString());
        }
        Play.SignIn("player-1");
        // LoginType=1 opens the lobby as the signed-in account, and that account's weekly score of
        // 0 is then reported.
        using (var play = Play.InLobby("LoginType=1"))
        {
            Assert.True(play.Shows("Name \"Kim\""));
            Assert.Contains("Social.ReportScore 0 to LEADERBOARD_ID", play.Out.ToString());
        }
    }

    // The weekly figures, then the leaderboard, or box 57 for a player not signed in.
    [Fact]
    public void LeaderboardShowsTheWeekAndNeedsSignIn()
    {
        using var play = Play.InLobby();
        // RankBtn opens only the weekly panel; the platform leaderboard is a second button inside
        // it.
        play.Call("LobbyManager.OpenLeaderboard", "RankBtn");
        Assert.True(play.Shows("WeekPoint \"Weekly points: 0\"\n      WeekRecord \"This week: 0 W / 0 L\""));
        play.Call("LobbyManager.ShowLeaderboard", "LeaderboardBtn");
        // With nobody signed in, the leaderboard button shows a box instead of the platform UI.
        Assert.Equal("Sign in to see the leaderboard.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Call("LobbyManager.CloseLeaderboard", "CloseBtn");
        Assert.False(play.Shows("LeaderboardPanel"));

        Play.SignIn("player-1");
        // The lobby is already open, so the sign-in is completed here with an empty callback
        // before the button is pressed again.
        Social.localUser.Authenticate(signedIn => { });
        play.Call("LobbyManager.ShowLeaderboard", "RankBtn");
        // No box appears this time, since the local user is now signed in.
        Assert.Null(play.Box);
        Assert.Contains("Social.ShowLeaderboardUI", play.Out.ToString());
    }

    // Sound off and on, a language button, and linking the guest to a platform account.
    [Fact]
    public void OptionsSwitchSoundLanguageAndLinkTheAccount()
    {
        using var play = Play.InLobby();
        long guest = UserInfoManager.Instance.Guid;
        play.Call("LobbyManager.ShowOption", "OptionBtn");
        play.Call("OptionPanel.SetSoundOff", "SoundOff");
        Assert.True(play.Shows("SoundOn\n      SoundOff [sound_off]"));
        // CARD is played while sound is off, so it must never reach the log, even after sound is
        // turned on again.
        TableManager.Instance.SoundPlay("CARD");
        play.Call("OptionPanel.SetSoundOn", "SoundOn");
        TableManager.Instance.SoundPlay("Swipe");
        Assert.DoesNotContain("[sound] CARD", play.Out.ToString());
        Assert.Contains("[sound] Swipe", play.Out.ToString());
        play.Call("OptionPanel.KoreaBtn", "KoreaBtn");
        // The Korea button both saves the choice and switches Localization, so key 34 now gives
        // the Korean text.
        Assert.Equal("Korea", PlayerPrefs.GetString("Language"));
        Assert.Equal("확인", Localization.Get("34"));

        Play.SignIn("player-1");
        // Linking with a signed-in platform account reloads the Lobby scene under that account.
        play.Call("OptionPanel.GaemCenterBtn", "GoogleBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Lobby" && play.Shows("Name \"Kim\"")));
        Assert.Equal(1, PlayerPrefs.GetInt("LoginType"));
        // The Guid is unchanged, so the guest account was linked rather than replaced by a new
        // one.
        Assert.Equal(guest, UserInfoManager.Instance.Guid);
        play.Call("LobbyManager.ShowOption", "OptionBtn");
        // The option panel now shows the linked account's ID.
        Assert.True(play.Shows("UserID \"계정: player-1\""));
    }

    // The tutorial's pages in turn on the first lobby, and never again.
    [Fact]
    public void TutorialShowsItsPagesOnce()
    {
        using var play = Play.InLobby();
        // No Tutorial preference is given, so this is a first lobby and the tutorial opens on page
        // 1.
        Assert.True(play.Shows("Tutorial\n      Page1 [tutorial_1]\n"));
        play.Call("TutorialPanel.NextPage", "Page1");
        Assert.True(play.Shows("Tutorial\n      Page2 [tutorial_2]\n"));
        play.Call("TutorialPanel.NextPage", "Page2");
        // Pressing Next on the last page closes the tutorial.
        play.Call("TutorialPanel.NextPage", "Page3");
        Assert.False(play.Shows("Tutorial"));
        // Reloading the scene checks that the tutorial is remembered as done; two frames let the
        // new scene start.
        Application.LoadLevel("Lobby");
        play.Frames(2);
        Assert.True(play.Shows("LobbyManager") && !play.Shows("Tutorial"));
    }

    // Rooms with decoded names, players and bonus; an empty list; scrolling past the views.
    [Fact]
    public void RoomListShowsAndScrollsTheRooms()
    {
        using var play = Play.InLobby();
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        // The wait lets the room panel appear before its contents are checked.
        play.Wait(0.3f);
        Assert.True(play.Shows("RoomList\n      RefreshBtn"));

        // Twelve rooms are made, each by a client from play.Other, with a name sent through
        // SendString and shown decoded.
        foreach (int room in Enumerable.Range(1, 12))
            Play.Ask(play.Other("Owner"), new request_make_room_from_user { m_MaxUser = 4, m_CardIndex = 2, m_RuleCount = 5, m_RoomName = Util.SendString("방 " + room) });
        play.Call("LobbyManager.RefreshRoomList", "RefreshBtn");
        // Row 0 shows the first room: its owner alone out of four players, and the +5% bonus.
        Assert.True(play.Until(() => play.Shows("0 [room_item]\n            Name \"방 1\"\n            Count \"1/4\"\n            Bonus \"+5%\"")));
        Assert.False(play.Shows("방 6"));
        EngineHost.Scroll("RoomScroll", 700);
        // After scrolling 700, rooms 6 and 10 are shown and room 1 is not. The closing quote after
        // room 1's name keeps the check from matching rooms 10 to 12.
        Assert.True(play.Shows("방 6") && play.Shows("방 10") && !play.Shows("방 1\""));
        EngineHost.Scroll("RoomScroll", 500);
        // A further scroll of 500 reaches the twelfth room.
        Assert.True(play.Shows("방 12"));
    }

    // Joining a listed room opens the Game scene; a room gone meanwhile gives the server's text.
    [Fact]
    public void JoiningARoomOpensTheGameOrTellsWhyNot()
    {
        using var play = Play.InLobby();
        // owner is kept so it can later leave the room it made; the second room comes from a
        // separate call to play.Other.
        SNetClient owner = play.Other("Owner");
        Play.Ask(owner, new request_make_room_from_user { m_MaxUser = 2, m_CardIndex = 1, m_RuleCount = 5, m_RoomName = Util.SendString("Open") });
        Play.Ask(play.Other("Owner"), new request_make_room_from_user { m_MaxUser = 2, m_CardIndex = 1, m_RuleCount = 5, m_RoomName = Util.SendString("Closing") });
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        Assert.True(play.Until(() => play.Shows("Closing")));
        // The owner leaves, which ends the first room while row 0 still lists it.
        Play.Ask(owner, new request_leave_room_from_user());
        play.Call("RoomListItem.JoinRoom", "0");
        // Joining the stale row 0 gets the server's refusal, shown in a one-button box.
        Assert.True(play.Until(() => play.Box == "That room no longer exists."));
        Assert.True(play.Shows("OneBox\n        Label \"OK\""));
        play.Call("MessageBox.OneBtnClick");
        play.Call("RoomListItem.JoinRoom", "1");
        // Row 1 is still open, so joining it loads the Game scene with the player as Player2.
        Assert.True(play.Until(() => Application.loadedLevelName == "Game" && play.Shows("Player2")));
        Assert.Equal(2, UserInfoManager.Instance.RoomIndex);
    }

    // The saved choices come back, owned designs are listed, and a room with a random name is made.
    [Fact]
    public void MakeRoomRestoresTheChoicesAndOpensTheGame()
    {
        using var play = Play.InLobby("playerCount=2", "ruleCount=7", "CardIndex=1");
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Call("LobbyManager.MakeRoomPanel", "MakeBtn");
        var lobby = LobbyManager.Instance;
        // The saved playerCount=2 checks button 0 and ruleCount=7 checks button 2. So the button
        // index is the player count minus 2, and the rule count minus 5.
        Assert.True(lobby.playerCountBtn[0].value && lobby.ruleCountBtn[2].value);
        // The multiplayer panel offers StartBtn only; StartAiBtn belongs to the single-player
        // path.
        Assert.True(play.Shows("StartBtn") && !play.Shows("StartAiBtn"));
        // Only the owned first design is listed, so there is no row 1.
        Assert.True(play.Shows("CardList\n          0\n            Icon1 [card1_strawberry]") && !play.Shows("          1\n"));
        play.Call("LobbyManager.RuleCount", "Rule5");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        // No name was typed, so the room name is one of the localized texts 101 to 110.
        Assert.Contains(lobby.RoomMakeName.value, Enumerable.Range(101, 10).Select(key => Localization.Get(key.ToString())));
        // The rule chosen on the panel replaces the saved 7 once the room is made.
        Assert.Equal(5, PlayerPrefs.GetInt("ruleCount"));
        Assert.True(play.Until(() => Application.loadedLevelName == "Game" && play.Shows("RuleCount \"5\"")));
        // The maker is alone in the new room and holds the start button.
        Assert.True(play.Shows("StartBtn") && !play.Shows("Player2"));
    }

    // A typed room name is the one sent.
    [Fact]
    public void MakeRoomSendsTheTypedName()
    {
        using var play = Play.InLobby("playerCount=2", "ruleCount=5", "CardIndex=1");
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Call("LobbyManager.MakeRoomPanel", "MakeBtn");
        EngineHost.TypeText("RoomName", "과일 방");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Game"));
        var rooms = new response_room_list_from_server();
        // A separate Viewer client asks the server for the room list, so the name is checked as
        // the server stored it.
        Play.Ask(play.Other("Viewer"), new request_room_list_from_user(), rooms);
        Assert.Equal("과일 방", Util.ReceiveString(rooms.m_roomlist[0].m_RoomName));
    }

    // MakeRoom's rule: each missing choice has its own box, and nothing is sent.
    [Fact]
    public void MakeRoomNamesTheMissingChoice()
    {
        // A saved value of 0 counts as no choice, so all three choices are missing.
        using var play = Play.InLobby("playerCount=0", "ruleCount=0", "CardIndex=0");
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Call("LobbyManager.MakeRoomPanel", "MakeBtn");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        // The checks run in the order players, rule count, card design, and each press stops at
        // the first missing one.
        Assert.Equal("Choose the number of players.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Call("LobbyManager.PlayerCount", "Player3");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        Assert.Equal("Choose the fruit count to ring at.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Call("LobbyManager.RuleCount", "Rule6");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        Assert.Equal("Choose a card design.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Wait(0.5f);
        // After three refusals nothing has been saved: playerCount stays 0 although Player3 was
        // pressed.
        Assert.Equal(0, PlayerPrefs.GetInt("playerCount"));
        play.Call("CardListItem.SelectCard", "0");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Game"));
        // Only a MakeRoom that goes through saves the choices, here 3 players.
        Assert.Equal(3, PlayerPrefs.GetInt("playerCount"));
    }

    // The shop lists unowned designs with their price; only the next one is sold,
    // for points the player has.
    [Fact]
    public void CardShopSellsTheNextDesignForPoints()
    {
        using var play = Play.InLobby();
        play.Call("LobbyManager.ShowCardShopType", "ShopBtn");
        // The shop starts at the second design, the first one not owned, priced at 2000 points
        // with a 5% bonus.
        Assert.True(play.Shows("0\n            Icon1 [card2_strawberry]\n            Icon2 [card2_banana]\n            Icon3 [card2_lime]\n            Icon4 [card2_plum]\n            Lock \"Unlock: 2000 points (+5%)\""));
        play.Call("CardListItem.SelectCard", "0");
        play.Call("CardListItem.SelectCard", "1");
        // Selecting row 1 moves the Select marker off row 0.
        Assert.True(play.Shows("1\n            Icon1 [card3_strawberry]") && play.Shows("Select") && !play.Shows("0\n            Icon1 [card2_strawberry]\n            Icon2 [card2_banana]\n            Icon3 [card2_lime]\n            Icon4 [card2_plum]\n            Select"));
        play.Call("LobbyManager.SelectBuyCard", "BuyBtn");
        // Row 1 is not the next design, so it is refused before any question is asked.
        Assert.Equal("Only the next card design can be bought.", play.Box);
        play.Call("MessageBox.OneBtnClick");

        play.Call("CardListItem.SelectCard", "0");
        play.Call("LobbyManager.SelectBuyCard", "BuyBtn");
        Assert.Equal("Buy this card design for 2000 points?", play.Box);
        // Confirming sends the purchase. The reply brings the points from 3000 to 1000 and sets
        // BuyCardIndex to 2.
        play.Call("MessageBox.TwoBtnClick");
        Assert.True(play.Until(() => play.Shows("Point \"Points: 1000\"")));
        Assert.Equal(2, UserInfoManager.Instance.BuyCardIndex);
        // After the purchase, the shop starts at the third design.
        Assert.True(play.Shows("0\n            Icon1 [card3_strawberry]") && !play.Shows("card2_"));

        play.Call("CardListItem.SelectCard", "0");
        play.Call("LobbyManager.SelectBuyCard", "BuyBtn");
        play.Call("MessageBox.TwoBtnClick");
        // The third design costs more than the 1000 points left, since CardIconTable[3].OpenPoint
        // is 5000, so the purchase is refused.
        Assert.Equal("Not enough points.", play.Box);
        play.Call("MessageBox.OneBtnClick");
        play.Call("LobbyManager.ShowSingleType", "BackBtn");
        // The single-player card list now shows both owned designs, the second with its bonus and
        // the Select marker.
        Assert.True(play.Shows("Icon1 [card1_strawberry]") && play.Shows("Icon1 [card2_strawberry]\n            Icon2 [card2_banana]\n            Icon3 [card2_lime]\n            Icon4 [card2_plum]\n            Select [card_select]\n            Lock \"Bonus +5%\""));
        play.Call("CardListItem.SelectCard", "0");
        // Selecting row 0 leaves exactly one Select marker on screen.
        Assert.Single(EngineHost.Show().Split('\n'), line => line.Trim() == "Select [card_select]");
        play.Wait(0.5f);
        // Choosing among owned designs buys nothing, so the index and the points stay as they
        // were.
        Assert.Equal(2, UserInfoManager.Instance.BuyCardIndex);
        Assert.Equal(1000, UserInfoManager.Instance.GamePoint);
    }

    // Back buttons and the escape key in the lobby and in a game.
    [Fact]
    public void BackAndEscapeGoWhereTheyShould()
    {
        // Tutorial=1 skips the tutorial so the panels can be reached.
        using var play = Play.InLobby("Tutorial=1");
        play.Call("LobbyManager.ShowSingleType", "SingleBtn");
        play.Call("LobbyManager.BackPanel", "BackBtn");
        Assert.True(play.Shows("GameType"));
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Call("LobbyManager.MakeRoomPanel", "MakeBtn");
        play.Call("LobbyManager.BackPanel", "BackBtn");
        // Back from the make-room panel returns to the Room panel, not to GameType.
        Assert.True(play.Shows("    Room\n"));
        // Escape steps back one panel, like BackBtn.
        EngineHost.PressKey("escape");
        play.Frames(2);
        Assert.True(play.Shows("    GameType\n"));
        EngineHost.PressKey("escape");
        play.Frames(2);
        // At GameType there is no panel to go back to, so escape asks to quit.
        Assert.Equal("Quit the game?", play.Box);
        EngineHost.PressKey("escape");
        play.Frames(2);
        Assert.Null(play.Box);
        // Escape on the quit box closes it without quitting.
        Assert.False(EngineHost.QuitRequested);

        play.Call("LobbyManager.ShowSingleType", "SingleBtn");
        play.Call("LobbyManager.MakeRoom", "StartAiBtn");
        Assert.True(play.Until(() => Application.loadedLevelName == "Game"));
        EngineHost.PressKey("escape");
        play.Frames(2);
        // Inside a game, escape asks to leave the room instead of quitting.
        Assert.Equal("Leave this room?", play.Box);
        play.Call("MessageBox.TwoBtnClick");
        Assert.True(play.Until(() => Application.loadedLevelName == "Lobby"));
    }
}
