extern alias server;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Protocol;
using SNetwork;
using UnityEngine;

/// <summary>
/// The program as its host joins it: a fresh engine, clean PlayerPrefs (or the given "key=value"
/// ones), the game server stand-in on a free loopback port, and scene Login loaded.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly int Port;
    public readonly server::GameServer.Server Server;
    public readonly StringWriter Out = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Play(params string[] prefs)
    {
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, prefs.Select(p => p.Replace('=', '\t')));
        Environment.SetEnvironmentVariable("PLAYER_PREFS", file);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", Port.ToString());
        Server = new server::GameServer.Server(Port);
        Server.Start();
        Console.SetOut(Out);
        TableManager.IsSound = true;
        EngineHost.SceneFolder = Path.Combine(AppContext.BaseDirectory, "Scenes");
        EngineHost.ScriptAssembly = typeof(NetManager).Assembly;
        Restart();
    }

    /// <summary>A new start of the program, with the PlayerPrefs the last one left.</summary>
    public void Restart()
    {
        EngineHost.Reset();
        Application.LoadLevel("Login");
        Frames(1);
    }

    public static void SignIn(string id)
    {
        Environment.SetEnvironmentVariable("SOCIAL_USER_ID", id);
        Environment.SetEnvironmentVariable("SOCIAL_USER_NAME", id == null ? null : "Kim");
    }

    /// <summary>A guest already known to the program, in the lobby.</summary>
    public static Play InLobby(params string[] prefs)
    {
        Play play = new Play(new[] { "Language=English", "LoginType=0", "GuestID=" }.Concat(prefs).ToArray());
        play.Until(() => TableManager.Instance.IsLogin);
        play.Call("LoginManager.MoveLobby", "LoginBtn");
        play.Until(() => play.Shows("Points:"));
        return play;
    }

    /// <summary>In a room of its own for that many players, waiting for them.</summary>
    public static Play InRoom(int players)
    {
        Play play = InLobby("playerCount=" + players, "ruleCount=5", "CardIndex=1", "Tutorial=1");
        play.Call("LobbyManager.ShowRoomType", "MultiBtn");
        play.Call("LobbyManager.MakeRoomPanel", "MakeBtn");
        play.Call("LobbyManager.MakeRoom", "StartBtn");
        play.Until(() => play.Shows("LeaveBtn"));
        return play;
    }

    /// <summary>In the lobby, then in a game against three computer players.</summary>
    public static Play InComputerGame()
    {
        Play play = InLobby();
        play.Call("LobbyManager.ShowSingleType", "SingleBtn");
        play.Call("LobbyManager.MakeRoom", "StartAiBtn");
        play.Until(() => Application.loadedLevelName == "Game" && GameManager.Instance.IsGameStart);
        play.Wait(2.5f);
        return play;
    }

    /// <summary>Steps frames until done, at most that many seconds of frame time.</summary>
    public bool Until(Func<bool> done, float seconds = 10)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++)
        {
            EngineHost.Step(1 / 30f);
            Thread.Sleep(2);
        }
        return done();
    }

    public void Wait(float seconds)
    {
        Until(() => false, seconds);
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineHost.Step(1 / 30f);
    }

    public void Call(string method, string target = null)
    {
        EngineHost.Call(method, target);
        Frames(1);
    }

    public bool Shows(string text)
    {
        return EngineHost.Show().Contains(text);
    }

    /// <summary>The open message box's text, or null.</summary>
    public string Box
    {
        get { return MessageBox.Instance_ != null ? MessageBox.Instance_.DescriptionText.text : null; }
    }

    /// <summary>A second player on its own connection, logged in under that name.</summary>
    public SNetClient Other(string name)
    {
        SNetClient other = new SNetClient();
        other.Connect("127.0.0.1", Port, false);
        Ask(other, new request_login_from_user { m_IsGuest = true, m_NickName = Util.SendString(name) });
        return other;
    }

    /// <summary>Sends the request on that connection and waits for the first packet back, or for the reply given.</summary>
    public static void Ask(SNetClient client, INetSerialize msg, INetSerialize reply = null)
    {
        bool answered = false;
        client.RegisterRecvDelegate((c, segment, protocol, body) =>
        {
            answered = reply == null || protocol == reply.GetProtocol();
            if (answered && reply != null)
                c.Read(reply, body);
        });
        client.Write(msg, msg.GetSegment(), msg.GetProtocol());
        for (int i = 0; i < 1000 && !answered; i++)
        {
            Thread.Sleep(2);
            client.Update();
        }
    }

    /// <summary>A real packet of that message, as the server sends it.</summary>
    public static byte[] Packet(INetSerialize msg)
    {
        byte[] buffer = new byte[1024];
        SNetWriter writer = new SNetWriter(buffer);
        writer.Write(msg);
        return buffer.Take(writer.GetBufferLength()).ToArray();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Server.Stop();
        SignIn(null);
        Console.SetOut(console);
    }
}
