/*
 * Tests that drive the Login scene through the Play helper, which seeds PlayerPrefs, starts a
 * local game server and steps engine frames. Each test waits with Until for a visible label or
 * manager state, invokes UI handlers by name with Call, then checks PlayerPrefs, TableManager and
 * UserInfoManager. Restart keeps the PlayerPrefs left by the last start, so several tests check
 * what survives a new launch. Environment variables set before a Restart choose the server host or
 * the signed-in platform user.
 */
using SNetwork;
using UnityEngine;
using Xunit;

public class LoginTests
{
    // The version is accepted, the ad unit ids stored, and the banner loads as the logo goes.
    [Fact]
    public void ConnectsAndStoresTheSystemInfo()
    {
        using var play = new Play("Language=English");
        Assert.True(play.Until(() => TableManager.Instance.adUnitId == "interstitial-unit-stand-in"));
        Assert.Equal("banner-unit-stand-in", TableManager.Instance.bannerUnitId);
        Assert.True(play.Until(() => play.Shows("GuestBtn")));
        Assert.Contains("[ad] banner banner-unit-stand-in", play.Out.ToString());
    }

    // Error paths: a server that refuses the version, and no connection possible.
    [Fact]
    public void AnOldVersionOrNoServerEndsInABoxThatQuits()
    {
        using var play = new Play("Language=English");
        // The version check runs at startup, so the new server version only takes effect after the
        // Restart below.
        play.Server.Command("version 201601011");
        play.Restart();
        Assert.True(play.Until(() => play.Box == "A new version is out, please update."));
        play.Call("MessageBox.OneBtnClick");
        Assert.True(EngineHost.QuitRequested);

        // Dispose does not clear this variable; the next Play constructor sets it back to the
        // loopback host.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "no-such-host.invalid");
        play.Restart();
        Assert.True(play.Until(() => play.Box == "Cannot connect to the server."));
        play.Call("MessageBox.OneBtnClick");
        Assert.True(EngineHost.QuitRequested);
    }

    // The language panel on a first launch; the choice is stored, shown and kept.
    [Fact]
    public void FirstLaunchAsksForTheLanguageOnce()
    {
        // With no Language pref seeded, the first start must open the language panel.
        using var play = new Play();
        Assert.True(play.Until(() => play.Shows("LanguagePanel")));
        play.Call("LoginManager.SetLanguage", "Korea");
        Assert.Equal("Korea", PlayerPrefs.GetString("Language"));
        // The guest button's label switches at once to the chosen language, without a restart.
        Assert.True(play.Shows("GuestBtn \"게스트로 시작\""));

        play.Restart();
        Assert.True(play.Until(() => play.Shows("GuestBtn \"게스트로 시작\"")));
        Assert.False(play.Shows("LanguagePanel"));
    }

    // A confirmed guest login keeps the server's id; the lobby opens only after the reply.
    [Fact]
    public void GuestLoginConfirmsThenOpensTheLobby()
    {
        using var play = new Play("Language=English");
        Assert.True(play.Until(() => play.Shows("GuestBtn")));
        play.Call("LoginManager.GusetLogin", "GuestBtn");
        Assert.StartsWith("Play as a guest?", play.Box);
        // EngineHost.Call is used directly here so no frame runs between the confirm and the lobby
        // request; the server reply cannot have been handled yet.
        EngineHost.Call("MessageBox.TwoBtnClick", null);
        EngineHost.Call("LoginManager.MoveLobby", null);
        play.Frames(1);
        // Still in Login after one frame: MoveLobby does nothing until the login reply has
        // arrived.
        Assert.Equal("Login", Application.loadedLevelName);

        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        Assert.Equal(36, PlayerPrefs.GetString("GuestID").Length);
        Assert.Equal(0, PlayerPrefs.GetInt("LoginType"));
        Assert.True(UserInfoManager.Instance.Guid > 0);
        play.Call("LoginManager.MoveLobby", "LoginBtn");
        Assert.True(play.Until(() => play.Shows("Name \"Guest\"")));
    }

    // A later start logs in again with the stored guest id, or through the platform.
    [Fact]
    public void LaterStartsLogInByThemselves()
    {
        // A stored login type and guest id make startup log in without showing the login panel.
        using var play = new Play("Language=English", "LoginType=0", "GuestID=guest-7");
        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        Assert.Equal("guest-7", PlayerPrefs.GetString("GuestID"));
        Assert.False(play.Shows("LoginPanel"));
        long guest = UserInfoManager.Instance.Guid;
        play.Restart();
        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        // The same stored guest id maps back to the same server account on a new launch.
        Assert.Equal(guest, UserInfoManager.Instance.Guid);

        PlayerPrefs.SetInt("LoginType", 1);
        // SignIn sets the environment variables that the platform login reads; Dispose clears them
        // with SignIn(null).
        Play.SignIn("player-1");
        play.Restart();
        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        Assert.True(Social.localUser.authenticated);
        Assert.NotEqual(guest, UserInfoManager.Instance.Guid);
    }

    // The platform login with an account; without one the login panel comes back.
    [Fact]
    public void PlatformSignInLogsInOrShowsThePanelAgain()
    {
        using var play = new Play("Language=English");
        Assert.True(play.Until(() => play.Shows("GoogleLoginBtn")));
        // No user is signed in yet, so the platform login fails and the login panel stays.
        play.Call("LoginManager.GameCenterLogin", "GoogleLoginBtn");
        Assert.True(play.Shows("LoginPanel"));
        Assert.False(PlayerPrefs.HasKey("LoginType"));

        Play.SignIn("player-1");
        play.Call("LoginManager.GameCenterLogin", "GoogleLoginBtn");
        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        Assert.Equal(1, PlayerPrefs.GetInt("LoginType"));
        // A platform login stores only the login type, not a guest id.
        Assert.False(PlayerPrefs.HasKey("GuestID"));
        long account = UserInfoManager.Instance.Guid;
        play.Restart();
        Assert.True(play.Until(() => TableManager.Instance.IsLogin));
        Assert.Equal(account, UserInfoManager.Instance.Guid);
    }
}
