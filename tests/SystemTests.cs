/*
 * Covers shared systems outside the lobby flow: server notices and a lost connection driven by
 * play.Server commands, sound events, effects, Util helpers and message boxes. PacketTests calls
 * ReceivePacket handlers with packets built by Play.Packet to see how each result code is shown.
 * It also routes raw packets through NetManager's private OnRecv by reflection, and checks what
 * TableManager and Localization load.
 */
using System.Linq;
using Protocol;
using SNetwork;
using UnityEngine;
using Xunit;

public class SystemTests
{
    // Type 1 pops up; other notices show in a box, each queued one in its turn.
    [Fact]
    public void NoticesShowInTurn()
    {
        using var play = Play.InLobby("Tutorial=1");
        // A type 1 notice with text 71 opens the game text popup.
        play.Server.Command("notice 1 71");
        Assert.True(play.Until(() => play.Shows("Messagebox_game_text\n      Label \"Double points this weekend!\"")));
        // Two type 0 notices are sent back to back, so the second must wait for the first.
        play.Server.Command("notice 0 70");
        play.Server.Command("notice 0 71");
        Assert.True(play.Until(() => play.Shows("Messagebox_game_notice\n      Label \"The server will be under maintenance soon.\"")));
        play.Wait(3.5f);
        // The first notice is still up after 3.5 seconds, while the type 1 popup has gone.
        Assert.True(play.Shows("Label \"The server will be under maintenance soon.\"") && !play.Shows("Messagebox_game_text"));
        play.Wait(1);
        // A second later, the queued notice has replaced it.
        Assert.True(play.Shows("Messagebox_game_notice\n      Label \"Double points this weekend!\""));
        play.Wait(4);
        // Once the queue is empty, no notice is left.
        Assert.False(play.Shows("Messagebox_game_notice"));
    }

    // A lost connection's box logs in again behind a loading box and returns to the lobby.
    [Fact]
    public void LostConnectionLogsInAgain()
    {
        using var play = Play.InLobby("Tutorial=1");
        long guid = UserInfoManager.Instance.Guid;
        LobbyManager lobby = LobbyManager.Instance;
        play.Server.Command("kick");
        Assert.True(play.Until(() => play.Box == "The connection to the server was lost."));
        // The box is clicked through EngineHost with no sender object.
        EngineHost.Call("MessageBox.OneBtnClick", null);
        Assert.True(play.Shows("LoadingBox [loading]"));
        // A new LobbyManager means the Lobby scene was loaded again, and the loading box must be
        // gone by then.
        Assert.True(play.Until(() => LobbyManager.Instance != lobby && play.Shows("Points:") && !play.Shows("LoadingBox")));
        // The same Guid shows the new login was for the same account.
        Assert.Equal(guid, UserInfoManager.Instance.Guid);
    }

    // A sound event plays its clip on its own event only, and not with sound off.
    [Fact]
    public void SoundEventsPlayOnTheirEvent()
    {
        using var play = Play.InLobby("Tutorial=1");
        SoundEvent sound = EngineHost.Find("SingleBtn").GetComponent<SoundEvent>();
        // Played counts "[sound] CARD" in the log: splitting on it gives one more piece than there
        // are matches.
        int Played() => play.Out.ToString().Split("[sound] CARD").Length - 1;
        play.Call("LobbyManager.ShowGameType", "SingleBtn");
        Assert.Equal(1, Played());
        // Press plays on a click as well.
        sound.SoundType = eSoundType.Press;
        play.Call("LobbyManager.ShowGameType", "SingleBtn");
        Assert.Equal(2, Played());
        // Disable plays when the object is deactivated, without any click.
        sound.SoundType = eSoundType.Disable;
        sound.gameObject.SetActive(false);
        Assert.Equal(3, Played());
        // Active plays when the object is activated.
        sound.SoundType = eSoundType.Active;
        sound.gameObject.SetActive(true);
        Assert.Equal(4, Played());
        // With IsSound false, neither deactivating nor activating plays anything.
        TableManager.IsSound = false;
        sound.gameObject.SetActive(false);
        sound.gameObject.SetActive(true);
        Assert.Equal(4, Played());
    }

    // An effect is loaded once and placed at, or attached to, its target; a missing one is an error.
    [Fact]
    public void EffectsArePlacedAtTheirTarget()
    {
        using var play = new Play();
        GameObject target = new GameObject("Target");
        target.transform.localPosition = new Vector3(1, 2, 0);
        GameObject placed = FxManager.Instance.FxPlay("FX_Win", target.transform);
        GameObject attached = FxManager.Instance.FxPlay("FX_Win", target.transform, true);
        // Without the third argument, the effect is only placed at the target's position and has
        // no parent.
        Assert.True(placed.transform.position.Equals(target.transform.position) && placed.transform.parent == null);
        Assert.Same(target.transform, attached.transform.parent);
        // Each FxPlay makes a new instance.
        Assert.NotSame(placed, attached);
        Assert.Same(Resources.Load("FX/Prefabs/FX_Win"), FxManager.Instance.FxResourceLoad("FX_Win"));
        Assert.Null(FxManager.Instance.FxPlay("FX_None"));
        // A missing name is logged as an error and FxPlay returns null.
        Assert.Contains("Error:  Fx Err FX_None", play.Out.ToString());
        FxManager.Instance.AllFxDestroy();
        play.Frames(1);
        // After AllFxDestroy and one frame, FxPlay returns null even for an effect that exists.
        Assert.Null(FxManager.Instance.FxPlay("FX_Win"));
    }

    // Util's helpers.
    [Fact]
    public void UtilHelpersDoTheirWork()
    {
        using var play = new Play();
        GameObject icons = new GameObject("Row");
        foreach (string name in new[] { "Star", "Icon_a", "Icon_b" })
        {
            GameObject child = new GameObject(name);
            child.transform.parent = icons.transform;
            child.SetActive(false);
        }
        Util.FindNameObj(icons, "Icon");
        // Only Icon_a is active afterwards: Icon_b also carries the name but stays inactive, and
        // so does Star.
        Assert.Equal("Row Icon_a", string.Join(" ", icons.GetComponentsInChildren<Transform>(false).Select(t => t.name)));

        var cards = TableManager.Instance.CardListTable.Values.ToList();
        cards.Sort(Util.CardListSort);
        // CardListSort does not order by Index, yet the result holds every card from 1 to 56 once,
        // and each neighbouring pair is in order by the comparer.
        Assert.NotEqual(Enumerable.Range(1, 56), cards.Select(c => c.Index));
        Assert.Equal(Enumerable.Range(1, 56), cards.Select(c => c.Index).OrderBy(i => i));
        Assert.All(cards.Zip(cards.Skip(1)), pair => Assert.True(Util.CardListSort(pair.First, pair.Second) <= 0));

        Assert.Equal("6rmA", Util.SendString("김"));
        // The round trip keeps mixed Korean and ASCII text unchanged.
        Assert.Equal("김 Kim", Util.ReceiveString(Util.SendString("김 Kim")));

        UISprite ring = new GameObject("Ring").AddComponent<UISprite>();
        // The points bounds are 50000 for copper, 200000 for silver and 500000 for gold, each
        // checked on both sides.
        foreach (var (points, sprite) in new[] { (49999, null), (50000, "f_gradecircle_copper"), (199999, "f_gradecircle_copper"),
                                                 (200000, "f_gradecircle_silver"), (499999, "f_gradecircle_silver"), (500000, "f_gradecircle_gold") })
        {
            Util.SetGradeImage(ring, points);
            Assert.Equal(sprite != null, ring.gameObject.activeInHierarchy);
            // Below 50000 the ring is hidden and its sprite name is compared with itself, so it is
            // not checked.
            Assert.Equal(sprite ?? ring.spriteName, ring.spriteName);
        }
    }

    // Only one message box at a time; its button closes it first, so the button's action may open the next.
    [Fact]
    public void MessageBoxesShowOneAtATime()
    {
        using var play = new Play();
        play.Frames(2);
        Util.ShowMessageBox(eMessageBoxType.OneBtnBox, "first", () => Util.ShowMessageBox(eMessageBoxType.TwoBtnBox, "third"));
        // A box asked for while one is open is dropped, not queued: after first closes, third
        // shows rather than second.
        Util.ShowMessageBox(eMessageBoxType.OneBtnBox, "second");
        Assert.Equal("first", play.Box);
        Assert.True(play.Shows("OneBox") && !play.Shows("TwoBox"));
        play.Call("MessageBox.OneBtnClick");
        // The button closes its box before running the action, so the action's box can open.
        Assert.Equal("third", play.Box);
        play.Call("MessageBox.TwoBtnClick");
        // A two-button box with no action closes and leaves no box behind.
        Assert.Null(play.Box);
        Assert.False(play.Shows("Messagebox"));
    }
}

public class PacketTests
{
    // ReceivePacket's result codes: 2 quits, any other error shows its string, 0 goes on.
    [Fact]
    public void RepliesWithAnErrorShowItsText()
    {
        using var play = Play.InLobby("Tutorial=1");
        ReceivePacket receive = ReceivePacket.Instance;
        SNetClient client = new SNetClient();
        // Checks the box text, then clicks the box away so the next check starts with no box.
        void Shown(string text)
        {
            Assert.Equal(text, play.Box);
            play.Call("MessageBox.OneBtnClick");
        }
        receive.SeverInfoRes(client, Play.Packet(new response_systeminfo_from_server { m_Result = 63 }));
        // The text follows the result code rather than the handler, so 63 from SeverInfoRes gives
        // the same text as from EnterRoomRes.
        Shown("That room is full or already playing.");
        receive.MakeRoomRes(client, Play.Packet(new response_make_room_from_server { m_Result = 62 }));
        Shown("That room no longer exists.");
        receive.EnterRoomRes(client, Play.Packet(new response_enter_room_from_server { m_Result = 63 }));
        Shown("That room is full or already playing.");
        receive.BuyCardRes(client, Play.Packet(new response_buy_card_from_server { m_Result = 32, m_CurrPoint = 5 }));
        Shown("Only the next card design can be bought.");
        // With error 32 the purchase is not applied, so BuyCardIndex stays 1.
        Assert.Equal(1, UserInfoManager.Instance.BuyCardIndex);
        receive.BuyCardRes(client, Play.Packet(new response_buy_card_from_server { m_CurrPoint = 5 }));
        // Result 0 applies the purchase: BuyCardIndex goes from 1 to 2, and the points shown
        // become the server's m_CurrPoint of 5.
        Assert.True(UserInfoManager.Instance.BuyCardIndex == 2 && play.Shows("Point \"Points: 5\""));
        Assert.False(EngineHost.QuitRequested);

        receive.LoginRes(client, Play.Packet(new response_login_from_server { m_Result = 1 }));
        Shown("Login failed.");
        // A failed login shows its text and asks the engine to quit.
        Assert.True(EngineHost.QuitRequested);
        // The flag is reset so the next quit request can be seen.
        EngineHost.QuitRequested = false;
        receive.SeverInfoRes(client, Play.Packet(new response_systeminfo_from_server { m_Result = 2 }));
        Shown("A new version is out, please update.");
        Assert.True(EngineHost.QuitRequested);

        receive.EnterRoomRes(client, Play.Packet(new response_enter_room_from_server()));
        // Result 0 on entering a room loads the Game scene.
        Assert.True(play.Until(() => Application.loadedLevelName == "Game"));
    }

    // NetManager routes by segment and protocol; a pair with no handler is logged and dropped.
    [Fact]
    public void UnknownPacketsAreLoggedAndDropped()
    {
        using var play = new Play();
        // OnRecv is private, so it is called by reflection with the arguments a received frame
        // has: client, segment, protocol and body.
        var onRecv = typeof(NetManager).GetMethod("OnRecv", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        SNetClient client = new SNetClient();
        onRecv.Invoke(NetManager.Instance, new object[] { client, (byte)0, (byte)16, new byte[0] });
        // Protocol 31 is handled only under segment 0, so the pair, not the protocol alone,
        // selects the handler.
        onRecv.Invoke(NetManager.Instance, new object[] { client, (byte)3, (byte)31, new byte[0] });
        Assert.Contains("Cannot find msgHandler : segment[0] protocol[16]", play.Out.ToString());
        Assert.Contains("Cannot find msgHandler : segment[3] protocol[31]", play.Out.ToString());
        onRecv.Invoke(NetManager.Instance, new object[] { client, (byte)0, (byte)31, Play.Packet(new response_systeminfo_from_server { m_AdUnitID = "unit" }) });
        // Under segment 0, protocol 31 reaches the systeminfo handler, which stores m_AdUnitID on
        // TableManager.
        Assert.Equal("unit", TableManager.Instance.adUnitId);
    }

    // TableManager loads the three tables and the string table from Resources.
    [Fact]
    public void TablesAndStringsLoadFromResources()
    {
        using var play = new Play();
        TableManager tables = TableManager.Instance;
        Assert.Equal("card3_lime", tables.CardIconTable[3].IconTypeList[3]);
        Assert.Equal(5000, tables.CardIconTable[3].OpenPoint);
        Assert.Equal(56, tables.CardListTable.Count);
        // Card 28 shows five icons of type 2.
        Assert.True(tables.CardListTable[28].IconType == 2 && tables.CardListTable[28].IconCount == 5);
        Assert.Equal(new[] { 1, 3, 5 }, tables.IconPosTable[3].IconPos);
        Localization.language = "Japan";
        // Changing Localization.language switches the text returned for the same key.
        Assert.Equal("キャンセル", Localization.Get("27"));
        Localization.language = "English";
        Assert.Equal("Cancel", Localization.Get("27"));
        var keys = new[] { 10, 19, 20, 21, 22, 23, 36, 39, 51, 52, 53, 62, 63, 70, 71 }.Concat(Enumerable.Range(25, 10)).Concat(Enumerable.Range(56, 6)).Concat(Enumerable.Range(101, 11));
        // Every key listed must have text, since a key with no text comes back as itself.
        Assert.All(keys, key => Assert.NotEqual(key.ToString(), Localization.Get(key.ToString())));
        Assert.Equal("no-such-key", Localization.Get("no-such-key"));
    }
}
