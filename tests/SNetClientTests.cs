/*
 * Checks SNetClient against a real loopback TcpListener. The test sends raw bytes from the
 * accepted socket and calls Update in a loop so the client can deliver frames and connect or close
 * events. A frame is a two-byte big-endian body length, a segment byte, a protocol byte and the
 * body.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SNetwork;
using Xunit;

public class SNetClientTests
{
    /// <summary>
    /// Polls until done is true or the tries run out, sleeping 2 ms before each Update. A done that
    /// always returns false simply waits out every try.
    /// </summary>
    static void Pump(SNetClient client, System.Func<bool> done, int tries = 1000)
    {
        for (int i = 0; i < tries && !done(); i++)
        {
            Thread.Sleep(2);
            client.Update();
        }
    }

    // A frame split over reads, and several frames in one read, arrive whole; what it sends is framed alike.
    [Fact]
    public void FramesArriveWholeHoweverTheyAreRead()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        SNetClient client = new SNetClient();
        var packets = new List<string>();
        client.RegisterRecvDelegate((c, segment, protocol, body) => packets.Add(segment + "/" + protocol + "/" + System.Convert.ToHexString(body)));
        Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, false));
        Socket server = listener.AcceptSocket();
        // The first frame holds length 3, segment 1 and protocol 2, followed by three body bytes.
        byte[] first = { 0, 3, 1, 2, 0xAA, 0xBB, 0xCC };
        byte[] second = { 0, 1, 0, 9, 0x01 };
        // These five bytes are the header plus one body byte, so no frame may be delivered yet.
        server.Send(first.Take(5).ToArray());
        Pump(client, () => false, 50);
        Assert.Empty(packets);
        // The rest of the first frame and two copies of second arrive in one read and must come
        // out as three frames.
        server.Send(first.Skip(5).Concat(second).Concat(second).ToArray());
        Pump(client, () => packets.Count == 3);
        Assert.Equal(new[] { "1/2/AABBCC", "0/9/01", "0/9/01" }, packets);

        // Segment 0 and protocol 6 with an int body of 7 give a header with length 4, then 7 in
        // big-endian order.
        client.Write(new Protocol.request_enter_room_from_user { m_RoomID = 7 }, 0, 6);
        byte[] sent = new byte[8];
        Assert.Equal(8, server.Receive(sent));
        Assert.Equal(new byte[] { 0, 4, 0, 6, 0, 0, 0, 7 }, sent);
        client.Close();
        listener.Stop();
    }

    // A refused connect reports false; a server that closes is reported once; Close reports nothing.
    [Fact]
    public void ConnectAndCloseAreReported()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        SNetClient client = new SNetClient();
        var events = new List<string>();
        client.RegisterConnectDelegate((c, result) => events.Add("connect " + result));
        client.RegisterCloseDelegate(c => events.Add("close"));
        // An unresolvable host fails at once and raises no connect event.
        Assert.False(client.Connect("no-such-host.invalid", port, true));

        Assert.True(client.Connect("127.0.0.1", port, true));
        // A second Connect while the first is still open is refused.
        Assert.False(client.Connect("127.0.0.1", port, true));
        Socket server = listener.AcceptSocket();
        Pump(client, () => events.Count == 1);
        Assert.True(client.IsConnected());
        server.Close();
        Pump(client, () => events.Count == 2);
        // More Updates after the close report nothing further, so the close is reported only once.
        Pump(client, () => false, 50);
        Assert.Equal(new[] { "connect True", "close" }, events);
        Assert.False(client.IsConnected());

        Assert.True(client.Connect("127.0.0.1", port, true));
        listener.AcceptSocket();
        Pump(client, () => events.Count == 3);
        // A Close made by the client itself raises no close event.
        client.Close();
        listener.Stop();
        Pump(client, () => false, 50);
        // The listener is stopped, so the connect starts but then fails, and this is reported as
        // connect False.
        Assert.True(client.Connect("127.0.0.1", port, true));
        Pump(client, () => events.Count == 4);
        Assert.Equal(new[] { "connect True", "close", "connect True", "connect False" }, events);
    }
}
