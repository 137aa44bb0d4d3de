// Stand-in for the game's server (a game server is not rebuilt here): a plain TCP server on
// 127.0.0.1 that keeps users, rooms and seats and answers each request the client sends from that
// state, in the client's own wire frame (see src/SNetwork/SNetClient.cs) and messages
// (src/Protocol/NetProtocol.cs, linked in). What a real server starts by itself comes from
// Command, fed by the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using Protocol;
using SNetwork;

namespace GameServer
{
    public class Server
    {
        // Error codes and their string-table keys.
        const int LoginFailed = 58;
        const int ShortOfPoints = 31;
        const int NotNextCard = 32;
        const int RoomMissing = 62;
        const int RoomFull = 63;

        class User
        {
            public long Guid;
            public string Name;
            public int Point = 3000, Win, Lose, BuyCardIndex = 1, WeekPoint, WeekWin, WeekLose;
        }

        class Seat
        {
            public int Index, Count;
            public long Guid;
            public string Name = string.Empty;
            public bool AI, Dropped;
            public User User;
            public Conn Conn;
            public List<int> FaceUp = new List<int>();
        }

        class Room
        {
            public int Id, Max, CardIndex, Rule;
            public string Name;
            public bool AI, Started;
            public List<Seat> Seats = new List<Seat>();
        }

        class Conn
        {
            public Socket Socket;
            public User User;
            public Room Room;
            public Seat Seat;
        }

        readonly object gate = new object();
        readonly TcpListener listener;
        readonly List<Conn> conns = new List<Conn>();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly List<Room> rooms = new List<Room>();
        readonly Dictionary<int, long> prices = new Dictionary<int, long>();
        readonly Dictionary<int, int[]> cards = new Dictionary<int, int[]>();
        long nextGuid = 1000;
        int nextRoom = 1;
        int version = 201507201;

        public Server(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            string tables = Path.Combine(AppContext.BaseDirectory, "Resources", "Table");
            foreach (JsonElement design in Table(Path.Combine(tables, "CardIconTable.json")))
                prices[design.GetProperty("Index").GetInt32()] = long.Parse(design.GetProperty("OpenPoint").GetString());
            foreach (JsonElement card in Table(Path.Combine(tables, "CardListTable.json")))
                cards[card.GetProperty("Index").GetInt32()] = new[] { card.GetProperty("IconType").GetInt32(), card.GetProperty("IconCount").GetInt32() };
        }

        static IEnumerable<JsonElement> Table(string file)
        {
            return JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateArray();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            Command("kick");
        }

        void Accept()
        {
            while (true)
            {
                Conn conn;
                try
                {
                    conn = new Conn { Socket = listener.AcceptSocket() };
                }
                catch (Exception e) when (e is SocketException || e is InvalidOperationException)
                {
                    return;
                }
                lock (gate)
                    conns.Add(conn);
                new Thread(() => Serve(conn)) { IsBackground = true }.Start();
            }
        }

        void Serve(Conn conn)
        {
            byte[] header = new byte[4];
            try
            {
                NetworkStream stream = new NetworkStream(conn.Socket);
                while (true)
                {
                    stream.ReadExactly(header);
                    byte[] body = new byte[(header[0] << 8) | header[1]];
                    stream.ReadExactly(body);
                    lock (gate)
                        Handle(conn, header[3], body);
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
                    Console.WriteLine("!! " + e.Message);
            }
            lock (gate)
            {
                conns.Remove(conn);
                Leave(conn);
                Console.WriteLine("-- " + Who(conn) + " gone");
            }
        }

        static string Who(Conn conn)
        {
            return conn.User == null ? "new connection" : "user " + conn.User.Guid;
        }

        T Read<T>(Conn conn, byte[] body) where T : INetSerialize, new()
        {
            T msg = new T();
            msg.Read(new SNetReader(body));
            Console.WriteLine("<- " + typeof(T).Name + " from " + Who(conn));
            return msg;
        }

        void Send(Conn conn, INetSerialize msg)
        {
            byte[] buffer = new byte[ushort.MaxValue];
            SNetWriter writer = new SNetWriter(buffer);
            msg.Write(writer);
            ushort length = writer.GetBufferLength();
            byte[] frame = new byte[4 + length];
            frame[0] = (byte)(length >> 8);
            frame[1] = (byte)length;
            frame[2] = msg.GetSegment();
            frame[3] = msg.GetProtocol();
            Array.Copy(buffer, 0, frame, 4, length);
            Console.WriteLine("-> " + msg.GetType().Name + " to " + Who(conn));
            try
            {
                conn.Socket.Send(frame);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
        }

        void ToRoom(Room room, INetSerialize msg)
        {
            foreach (Seat seat in room.Seats.Where(s => s.Conn != null).ToList())
                Send(seat.Conn, msg);
        }

        User ByGuid(long guid)
        {
            return users.Values.FirstOrDefault(u => u.Guid == guid);
        }

        void Handle(Conn conn, byte protocol, byte[] body)
        {
            switch (protocol)
            {
                case (byte)request_systeminfo_from_user.eProtocol.e:
                {
                    request_systeminfo_from_user req = Read<request_systeminfo_from_user>(conn, body);
                    Send(conn, new response_systeminfo_from_server
                    {
                        m_Result = req.m_Version == version ? 0 : 2,
                        m_BannerUnitID = "banner-unit-stand-in",
                        m_AdUnitID = "interstitial-unit-stand-in",
                    });
                    break;
                }
                case (byte)request_login_from_user.eProtocol.e:
                {
                    request_login_from_user req = Read<request_login_from_user>(conn, body);
                    // An empty id asks for a new guest; without the guest flag it is refused.
                    string uuid = req.m_UUID.Length == 0 && req.m_IsGuest ? System.Guid.NewGuid().ToString() : req.m_UUID;
                    if (uuid.Length == 0)
                    {
                        Send(conn, new response_login_from_server { m_Result = LoginFailed });
                        break;
                    }
                    User user;
                    if (!users.TryGetValue(uuid, out user))
                        users[uuid] = user = new User { Guid = nextGuid++, Name = req.m_NickName };
                    conn.User = user;
                    Send(conn, new response_login_from_server { m_Guid = user.Guid, m_UUID = uuid });
                    break;
                }
                case (byte)request_user_data_from_user.eProtocol.e:
                {
                    User user = ByGuid(Read<request_user_data_from_user>(conn, body).m_Guid) ?? new User();
                    Send(conn, new response_user_data_from_server
                    {
                        m_Point = user.Point, m_Win = user.Win, m_Lose = user.Lose, m_BuyCardIndex = user.BuyCardIndex,
                        m_WeekPoint = user.WeekPoint, m_WeekWin = user.WeekWin, m_WeekLose = user.WeekLose,
                    });
                    break;
                }
                case (byte)request_room_list_from_user.eProtocol.e:
                {
                    Read<request_room_list_from_user>(conn, body);
                    response_room_list_from_server list = new response_room_list_from_server();
                    foreach (Room room in rooms.Where(r => !r.AI))
                    {
                        list.m_roomlist.Add(new response_room_list_from_server.room_list
                        {
                            m_RoomID = room.Id, m_RoomName = room.Name, m_State = room.Started ? 1 : 0, m_NickName = room.Seats[0].Name,
                            m_MaxUser = room.Max, m_CardIndex = room.CardIndex, m_CurrUserCnt = room.Seats.Count,
                        });
                    }
                    Send(conn, list);
                    break;
                }
                case (byte)request_make_room_from_user.eProtocol.e:
                {
                    request_make_room_from_user req = Read<request_make_room_from_user>(conn, body);
                    Leave(conn);
                    Room room = new Room { Id = nextRoom++, Name = req.m_RoomName, Max = req.m_MaxUser, CardIndex = req.m_CardIndex, Rule = req.m_RuleCount, AI = req.m_AI };
                    rooms.Add(room);
                    Join(conn, room);
                    // A room against the computer fills its other seats with computer players.
                    for (int index = 2; room.AI && index <= room.Max; index++)
                        room.Seats.Add(new Seat { Index = index, AI = true });
                    Send(conn, new response_make_room_from_server { m_RoomID = room.Id });
                    break;
                }
                case (byte)request_enter_room_from_user.eProtocol.e:
                {
                    request_enter_room_from_user req = Read<request_enter_room_from_user>(conn, body);
                    Room room = rooms.FirstOrDefault(r => r.Id == req.m_RoomID);
                    if (room == null || room.Started || room.Seats.Count >= room.Max)
                    {
                        Send(conn, new response_enter_room_from_server { m_Result = room == null ? RoomMissing : RoomFull });
                        break;
                    }
                    Leave(conn);
                    Seat seat = Join(conn, room);
                    Send(conn, new response_enter_room_from_server { m_UserIndex = seat.Index });
                    foreach (Seat other in room.Seats.Where(s => s != seat && s.Conn != null))
                        Send(other.Conn, Report(seat, true));
                    break;
                }
                case (byte)request_room_info_from_user.eProtocol.e:
                {
                    request_room_info_from_user req = Read<request_room_info_from_user>(conn, body);
                    Room room = rooms.FirstOrDefault(r => r.Id == req.m_RoomID) ?? new Room();
                    response_room_info_from_server info = new response_room_info_from_server { m_AI = room.AI, m_CardIndex = room.CardIndex, m_RuleCount = room.Rule };
                    foreach (Seat seat in room.Seats)
                    {
                        info.m_userlist.Add(new response_room_info_from_server.user_list
                        {
                            m_AI = seat.AI, m_Guid = seat.Guid, m_NickName = seat.Name, m_UserIndex = seat.Index,
                            m_WeekPoint = seat.User == null ? 0 : seat.User.WeekPoint,
                        });
                    }
                    Send(conn, info);
                    break;
                }
                case (byte)request_game_start_from_user.eProtocol.e:
                {
                    Read<request_game_start_from_user>(conn, body);
                    Room room = conn.Room;
                    if (room == null || room.Started)
                        break;
                    room.Started = true;
                    foreach (Seat seat in room.Seats)
                    {
                        seat.Count = cards.Count / room.Seats.Count;
                        seat.FaceUp.Clear();
                    }
                    ToRoom(room, new response_game_start_from_server { m_CardCount = cards.Count / room.Seats.Count });
                    break;
                }
                case (byte)request_leave_room_from_user.eProtocol.e:
                    Read<request_leave_room_from_user>(conn, body);
                    Leave(conn);
                    Send(conn, new response_leave_room_from_server());
                    break;
                case (byte)request_hit_bell_from_user.eProtocol.e:
                    Read<request_hit_bell_from_user>(conn, body);
                    Bell(conn.Room, conn.Seat, conn);
                    break;
                case (byte)request_ai_hit_bell_from_user.eProtocol.e:
                {
                    int index = Read<request_ai_hit_bell_from_user>(conn, body).m_UserIndex;
                    if (conn.Room != null)
                        Bell(conn.Room, conn.Room.Seats.FirstOrDefault(s => s.Index == index && s.AI), null);
                    break;
                }
                case (byte)report_emoticon_from_user.eProtocol.e:
                {
                    report_emoticon_from_user emoticon = Read<report_emoticon_from_user>(conn, body);
                    if (conn.Room != null)
                        ToRoom(conn.Room, emoticon);
                    break;
                }
                case (byte)request_buy_card_from_user.eProtocol.e:
                {
                    request_buy_card_from_user req = Read<request_buy_card_from_user>(conn, body);
                    User user = ByGuid(req.m_Guid);
                    int result = user == null ? LoginFailed
                        : req.m_CardIndex != user.BuyCardIndex + 1 || !prices.ContainsKey(req.m_CardIndex) ? NotNextCard
                        : user.Point < prices[req.m_CardIndex] ? ShortOfPoints : 0;
                    if (result == 0)
                    {
                        user.Point -= (int)prices[req.m_CardIndex];
                        user.BuyCardIndex = req.m_CardIndex;
                    }
                    Send(conn, new response_buy_card_from_server { m_Result = result, m_CurrPoint = user == null ? 0 : user.Point });
                    break;
                }
                case (byte)request_register_account_from_user.eProtocol.e:
                {
                    request_register_account_from_user req = Read<request_register_account_from_user>(conn, body);
                    User user = ByGuid(req.m_Guid);
                    // The platform account's id logs in to the same user from now on.
                    if (user != null)
                        users[req.m_GameCenterUUID] = user;
                    Send(conn, new response_register_account_from_server { m_Result = user == null ? LoginFailed : 0 });
                    break;
                }
                default:
                    Console.WriteLine("<- unknown protocol " + protocol + " from " + Who(conn));
                    break;
            }
        }

        Seat Join(Conn conn, Room room)
        {
            int index = 1;
            while (room.Seats.Any(s => s.Index == index))
                index++;
            Seat seat = new Seat { Index = index, Guid = conn.User.Guid, Name = conn.User.Name, User = conn.User, Conn = conn };
            room.Seats.Add(seat);
            room.Seats.Sort((a, b) => a.Index.CompareTo(b.Index));
            conn.Room = room;
            conn.Seat = seat;
            return seat;
        }

        static report_other_room_enter_from_server Report(Seat seat, bool enter)
        {
            return new report_other_room_enter_from_server
            {
                m_InOut = enter, m_Guid = seat.Guid, m_NickName = seat.Name, m_UserIndex = seat.Index,
                m_WeekPoint = seat.User == null ? 0 : seat.User.WeekPoint,
            };
        }

        /// <summary>
        /// Before the game the seat is freed; during it the computer takes it over. The others are
        /// told, and a room with no player left is closed.
        /// </summary>
        void Leave(Conn conn)
        {
            Room room = conn.Room;
            Seat seat = conn.Seat;
            conn.Room = null;
            conn.Seat = null;
            if (room == null)
                return;
            if (room.Started)
            {
                seat.AI = true;
                seat.Conn = null;
            }
            else
                room.Seats.Remove(seat);
            ToRoom(room, Report(seat, false));
            if (!room.Seats.Any(s => s.Conn != null))
                rooms.Remove(room);
        }

        /// <summary>
        /// Success when some fruit's icons on the seats' newest face-up cards total the room's rule
        /// count: the ringer takes every face-up card. Otherwise the ringer pays one card to each
        /// other seat still in the game.
        /// </summary>
        void Bell(Room room, Seat ringer, Conn conn)
        {
            if (room == null || ringer == null || !room.Started)
                return;
            bool success = room.Seats.Where(s => s.FaceUp.Count > 0).Select(s => cards[s.FaceUp.Last()])
                .GroupBy(card => card[0]).Any(fruit => fruit.Sum(card => card[1]) == room.Rule);
            foreach (Seat seat in room.Seats)
            {
                if (success)
                {
                    ringer.Count += seat.FaceUp.Count;
                    seat.FaceUp.Clear();
                }
                else if (seat != ringer && !seat.Dropped && ringer.Count > 0)
                {
                    ringer.Count--;
                    seat.Count++;
                }
            }
            if (conn != null)
                Send(conn, new response_hit_bell_from_server { m_Success = success });
            report_hit_bell_info_from_server info = new report_hit_bell_info_from_server { m_Success = success, m_UserIndex = ringer.Index };
            foreach (Seat seat in room.Seats)
                info.m_listcardcount.Add(new report_hit_bell_info_from_server.card_count { m_Guid = seat.Guid, m_UserIndex = seat.Index, m_CardCount = seat.Count });
            ToRoom(room, info);
        }

        /// <summary>
        /// A console line: open ROOM SEAT CARD, notice TYPE STRINGID, drop ROOM SEAT,
        /// result ROOM SEAT REWARD, redistribute ROOM, kick, version NUMBER.
        /// </summary>
        public void Command(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            int[] args = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : -1).ToArray();
            lock (gate)
            {
                Room room = args.Length > 0 ? rooms.FirstOrDefault(r => r.Id == args[0]) : null;
                Seat seat = room != null && args.Length > 1 ? room.Seats.FirstOrDefault(s => s.Index == args[1]) : null;
                switch (words[0])
                {
                    case "open" when seat != null && args.Length > 2 && cards.ContainsKey(args[2]):
                        seat.Count = Math.Max(0, seat.Count - 1);
                        seat.FaceUp.Add(args[2]);
                        ToRoom(room, new report_open_card_from_server { m_UserIndex = seat.Index, m_CardIndex = args[2] });
                        ToRoom(room, new report_card_count_from_server { m_UserIndex = seat.Index, m_CardCount = seat.Count });
                        break;
                    case "notice" when args.Length > 1:
                        foreach (Conn conn in conns.ToList())
                            Send(conn, new report_notice_from_server { m_Type = args[0], m_StringID = args[1] });
                        break;
                    case "drop" when seat != null:
                        seat.Dropped = true;
                        ToRoom(room, new report_user_drop_from_server { m_DropUserIndex = seat.Index });
                        break;
                    case "result" when seat != null && args.Length > 2:
                        foreach (User user in room.Seats.Where(s => s.Conn != null).Select(s => s.User))
                        {
                            bool won = user == seat.User;
                            user.Win += won ? 1 : 0;
                            user.WeekWin += won ? 1 : 0;
                            user.Lose += won ? 0 : 1;
                            user.WeekLose += won ? 0 : 1;
                            user.Point += won ? args[2] : 0;
                            user.WeekPoint += won ? args[2] : 0;
                        }
                        ToRoom(room, new report_game_result_from_server { m_VictoryUserIndex = seat.Index, m_RewardPoint = args[2] });
                        // The game is over: the room closes.
                        rooms.Remove(room);
                        foreach (Conn conn in room.Seats.Where(s => s.Conn != null).Select(s => s.Conn))
                        {
                            conn.Room = null;
                            conn.Seat = null;
                        }
                        break;
                    case "redistribute" when room != null:
                        room.Seats.ForEach(s => s.FaceUp.Clear());
                        ToRoom(room, new report_card_redistribute_server());
                        break;
                    case "kick":
                        foreach (Conn conn in conns)
                        {
                            try
                            {
                                conn.Socket.Shutdown(SocketShutdown.Both);
                            }
                            catch (SocketException)
                            {
                            }
                            conn.Socket.Close();
                        }
                        break;
                    case "version" when args.Length > 0:
                        version = args[0];
                        break;
                    default:
                        Console.WriteLine("?? " + line + ": open ROOM SEAT CARD | notice TYPE STRINGID | drop ROOM SEAT | result ROOM SEAT REWARD | redistribute ROOM | kick | version NUMBER");
                        return;
                }
                Console.WriteLine("ok " + line);
            }
        }
    }
}
