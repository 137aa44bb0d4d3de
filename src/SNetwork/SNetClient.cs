/*
 * Opens a TCP connection, reads framed packets off it on a background thread, and hands connect,
 * receive, exception and close events to the registered delegates only when the owner calls
 * Update. All shared state sits under one lock. Each event carries the session number that was
 * current when it was produced. It is checked both when queued and when raised, so after Close or
 * a new Connect nothing from an older socket reaches the delegates. Sends frame the body and write
 * it on the caller's thread; Write serializes a message first, and Read decodes a received body
 * into one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SNetwork
{
    /// <summary>
    /// TCP connection to the game server. Wire frame: the body length as a big-endian ushort, then
    /// the segment byte, then the protocol byte, then the body written by SNetWriter. The socket's
    /// thread only queues events; Update raises them on the caller's thread, in the order they came.
    /// </summary>
    public class SNetClient
    {
        public delegate void ConnectDelegate(SNetClient client, bool result);
        public delegate void CloseDelegate(SNetClient client);
        public delegate void RecvDelegate(SNetClient client, byte segment, byte protocol, byte[] packet);
        public delegate void ExceptionDelegate(SNetClient client, Exception e);

        private const int HeaderSize = 4;

        private ConnectDelegate m_OnConnect;
        private CloseDelegate m_OnClose;
        private RecvDelegate m_OnRecv;
        private ExceptionDelegate m_OnException;

        private readonly object m_Lock = new object();
        private readonly Queue<Action> m_Events = new Queue<Action>();
        private Socket m_Socket;
        /// <summary>
        /// m_Connecting holds from Connect until Open queues its result; m_Connected holds from a
        /// successful Open until Closed or Close; both change only under m_Lock.
        /// </summary>
        private bool m_Connecting;
        private bool m_Connected;
        // Raised by Close and by each Connect, so a thread of an older connection queues nothing.
        private int m_Session;

        public void RegisterConnectDelegate(ConnectDelegate func) { m_OnConnect = func; }
        public void RegisterCloseDelegate(CloseDelegate func) { m_OnClose = func; }
        public void RegisterRecvDelegate(RecvDelegate func) { m_OnRecv = func; }
        public void RegisterExceptionDelegate(ExceptionDelegate func) { m_OnException = func; }

        public bool IsConnected()
        {
            lock (m_Lock) return m_Connected;
        }

        public bool IsConnecting()
        {
            lock (m_Lock) return m_Connecting;
        }

        /// <summary>
        /// False when the host can't be resolved or a connection is already up or under way; the
        /// result of the attempt itself arrives later through the connect delegate.
        /// </summary>
        public bool Connect(string host, int port, bool bAsync)
        {
            IPAddress[] addresses;
            lock (m_Lock)
            {
                if (m_Connected || m_Connecting)
                    return false;
            }
            try
            {
                // Name resolution blocks even when bAsync is true; only the connect itself can
                // move off the caller's thread, and a resolution failure returns false before any
                // state changes.
                addresses = Dns.GetHostAddresses(host);
            }
            catch (SocketException)
            {
                return false;
            }
            if (addresses.Length == 0)
                return false;

            int session;
            lock (m_Lock)
            {
                m_Connecting = true;
                // A new session number makes events that older connections' threads still have
                // queued be skipped when Update reaches them.
                session = ++m_Session;
            }
            // With bAsync, connecting and receiving share one background thread; otherwise Connect
            // blocks in Open and only the reads move to a thread. Either way the connect delegate
            // waits in the queue for Update.
            if (bAsync)
            {
                new Thread(() =>
                {
                    Socket socket = Open(addresses, port, session);
                    if (socket != null)
                        Receive(socket, session);
                }) { IsBackground = true }.Start();
            }
            else
            {
                Socket socket = Open(addresses, port, session);
                if (socket != null)
                    new Thread(() => Receive(socket, session)) { IsBackground = true }.Start();
            }
            return true;
        }

        /// <summary>
        /// Connects and queues the result; null when the attempt failed or was closed meanwhile.
        /// </summary>
        private Socket Open(IPAddress[] addresses, int port, int session)
        {
            // The socket takes the first address's family, and the array overload of Connect tries
            // the addresses in turn.
            Socket socket = new Socket(addresses[0].AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(addresses, port);
            }
            catch (SocketException)
            {
                socket.Close();
                // A failed attempt clears only m_Connecting and reports false; if the session has
                // moved on, nothing is queued.
                Queue(session, () => { m_Connecting = false; return true; }, () => m_OnConnect?.Invoke(this, false));
                return null;
            }
            // The change runs under the lock and only while the session is current, so publishing
            // the socket and flipping the flags happen together with queueing; if Close came
            // first, Queue refuses and the socket is closed here instead of being left without an
            // owner.
            if (Queue(session, () => { m_Connecting = false; m_Connected = true; m_Socket = socket; return true; }, () => m_OnConnect?.Invoke(this, true)))
                return socket;
            socket.Close();
            return null;
        }

        private void Receive(Socket socket, int session)
        {
            // Header plus the largest ushort length means any single frame fits, so the space left
            // is never zero while a frame is still incomplete.
            byte[] buffer = new byte[HeaderSize + ushort.MaxValue];
            int filled = 0;
            try
            {
                while (true)
                {
                    int read = socket.Receive(buffer, filled, buffer.Length - filled, SocketFlags.None);
                    if (read == 0)
                        break;
                    filled += read;

                    // Takes every whole frame in the buffer; a partial one waits for the next read.
                    int start = 0;
                    while (filled - start >= HeaderSize)
                    {
                        // For example, bytes 0x01 0x02 give length 258, so that frame takes 262
                        // bytes of the buffer.
                        int length = (buffer[start] << 8) | buffer[start + 1];
                        if (filled - start < HeaderSize + length)
                            break;
                        byte segment = buffer[start + 2];
                        byte protocol = buffer[start + 3];
                        byte[] body = new byte[length];
                        Buffer.BlockCopy(buffer, start + HeaderSize, body, 0, length);
                        Queue(session, null, () => m_OnRecv?.Invoke(this, segment, protocol, body));
                        start += HeaderSize + length;
                    }
                    // Moves the unfinished tail to the front so the next read appends to it.
                    Buffer.BlockCopy(buffer, start, buffer, 0, filled - start);
                    filled -= start;
                }
            }
            catch (Exception e)
            {
                // After Close the session no longer matches, so an error caused by the shut socket
                // is dropped rather than reported.
                Queue(session, null, () => m_OnException?.Invoke(this, e));
            }
            Closed(session);
        }

        /// <summary>
        /// Ends the connection of that session once and queues the close delegate.
        /// </summary>
        private void Closed(int session)
        {
            Socket socket = null;
            Queue(session, () =>
            {
                // The reader thread and a failing Send can both reach Closed; the m_Connected test
                // lets only the first raise the close delegate and close the socket.
                if (!m_Connected)
                    return false;
                m_Connected = false;
                socket = m_Socket;
                m_Socket = null;
                return true;
            }, () => m_OnClose?.Invoke(this));
            if (socket != null)
                socket.Close();
        }

        /// <summary>
        /// The change can refuse the event. The wrapper rechecks the session when Update runs it,
        /// so a later Connect also suppresses events queued before it.
        /// </summary>
        private bool Queue(int session, Func<bool> change, Action raise)
        {
            lock (m_Lock)
            {
                if (session != m_Session || (change != null && !change()))
                    return false;
                m_Events.Enqueue(() => { if (session == m_Session) raise(); });
                return true;
            }
        }

        /// <summary>
        /// Raises every queued event on the calling thread.
        /// </summary>
        public void Update()
        {
            // Each event is dequeued under the lock but raised outside it, so a delegate may call
            // Send, Close or Connect; events queued meanwhile are raised in this same call.
            while (true)
            {
                Action raise;
                lock (m_Lock)
                {
                    if (m_Events.Count == 0)
                        return;
                    raise = m_Events.Dequeue();
                }
                raise();
            }
        }

        public bool Send(byte[] buffer, ushort length, byte segment, byte protocol)
        {
            Socket socket;
            int session;
            lock (m_Lock)
            {
                socket = m_Socket;
                session = m_Session;
            }
            if (socket == null)
                return false;

            byte[] frame = new byte[HeaderSize + length];
            // Big-endian, as Receive reads it: length 300 gives 0x01 then 0x2C.
            frame[0] = (byte)(length >> 8);
            frame[1] = (byte)length;
            frame[2] = segment;
            frame[3] = protocol;
            Buffer.BlockCopy(buffer, 0, frame, HeaderSize, length);
            try
            {
                // Locking on the socket keeps frames from concurrent Send calls from interleaving
                // on the stream.
                lock (socket)
                {
                    socket.Send(frame);
                }
                return true;
            }
            catch (Exception e)
            {
                Queue(session, null, () => m_OnException?.Invoke(this, e));
                // A failed send tears the connection down the same way the reader thread does.
                Closed(session);
                return false;
            }
        }

        public bool Write(INetSerialize msg, byte segment, byte protocol)
        {
            // The body comes back as a ushort length, matching the two-byte length field of the
            // frame.
            byte[] buffer = new byte[ushort.MaxValue];
            SNetWriter writer = new SNetWriter(buffer);
            writer.Write(msg);
            return Send(buffer, writer.GetBufferLength(), segment, protocol);
        }

        public void Read(INetSerialize msg, byte[] packet)
        {
            new SNetReader(packet).Read(msg);
        }

        /// <summary>
        /// Closes the connection without raising the close delegate and drops the queued events.
        /// </summary>
        public void Close()
        {
            Socket socket;
            lock (m_Lock)
            {
                // Raising the session first stops the old reader thread and a pending Open from
                // queueing or raising anything; the socket is then closed outside the lock.
                m_Session++;
                m_Connected = false;
                m_Connecting = false;
                m_Events.Clear();
                socket = m_Socket;
                m_Socket = null;
            }
            if (socket != null)
                socket.Close();
        }
    }
}
