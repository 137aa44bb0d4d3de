/*
 * Defines the wire messages exchanged with the game server, as classes that serialize their fields
 * through SNetWriter and rebuild them through SNetReader. Each top-level class reports segment 0
 * and a protocol number from 0 to 34 that appears only once among them, mirrored by its nested
 * eProtocol.e constant. NetManager uses that constant to index its receive table. The field type
 * picks the reader or writer overload, so the statement order in Read and Write, together with
 * each field's type, defines the byte layout, and both sides must agree on it. Lists go on the
 * wire as a ushort count followed by that many nested records.
 */
using SNetwork;

namespace Protocol
{
	/// <summary>
	/// Sent to log in. Both UUID and nickname travel with the guest flag.
	/// </summary>
	public class request_login_from_user : INetSerialize
	{
		public bool m_IsGuest = false;
		public string m_UUID = string.Empty;
		public string m_NickName = string.Empty;

		public void Read(SNetReader reader)
		{
			// Wire order is UUID, nickname, guest flag, which differs from the declaration order.
			// Read and Write must keep this order.
			reader.Read(ref m_UUID);
			reader.Read(ref m_NickName);
			reader.Read(ref m_IsGuest);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_UUID);
			writer.Write(m_NickName);
			writer.Write(m_IsGuest);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			// Keep this value equal to eProtocol.e below. Senders can take the protocol from here,
			// while the receive table is keyed by the enum.
			return 0;
		}

		/// <summary>
		/// Gives a compile-time constant for the protocol number, so it can be used directly as an
		/// array index and in switch labels.
		/// </summary>
		public enum eProtocol
		{
			e = 0,
		};
	};

	public class response_login_from_server : INetSerialize
	{
		/// <summary>
		/// Reply to the login request. Besides the result, it carries a long Guid and echoes a UUID
		/// string.
		/// </summary>
		public int m_Result = 0;
		public long m_Guid = 0;
		public string m_UUID = string.Empty;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
			reader.Read(ref m_Guid);
			reader.Read(ref m_UUID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
			writer.Write(m_Guid);
			writer.Write(m_UUID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 1;
		}

		public enum eProtocol
		{
			e = 1,
		};
	};

	public class request_make_room_from_user : INetSerialize
	{
		public long m_Guid = 0;
		public bool m_AI = false;
		public int m_MaxUser = 0;
		public int m_CardIndex = 0;
		public string m_RoomName = string.Empty;
		public int m_RuleCount = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Guid);
			reader.Read(ref m_AI);
			reader.Read(ref m_MaxUser);
			reader.Read(ref m_CardIndex);
			reader.Read(ref m_RoomName);
			reader.Read(ref m_RuleCount);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Guid);
			writer.Write(m_AI);
			writer.Write(m_MaxUser);
			writer.Write(m_CardIndex);
			writer.Write(m_RoomName);
			writer.Write(m_RuleCount);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 2;
		}

		public enum eProtocol
		{
			e = 2,
		};
	};

	public class response_make_room_from_server : INetSerialize
	{
		public int m_Result = 0;
		public int m_RoomID = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
			reader.Read(ref m_RoomID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
			writer.Write(m_RoomID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 3;
		}

		public enum eProtocol
		{
			e = 3,
		};
	};

	public class request_room_list_from_user : INetSerialize
	{
		/// <summary>
		/// Carries no payload. The segment and protocol bytes alone make up the request.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 4;
		}

		public enum eProtocol
		{
			e = 4,
		};
	};

	public class response_room_list_from_server : INetSerialize
	{
		public System.Collections.Generic.List<room_list> m_roomlist = new System.Collections.Generic.List<room_list>();

		/// <summary>
		/// A nested record used only inside the room-list reply. Its GetProtocol returns 0, the
		/// same as the login request, so it is not meant to be sent on its own.
		/// </summary>
		public class room_list : INetSerialize
		{
			public int m_RoomID = 0;
			public string m_RoomName = string.Empty;
			public int m_State = 0;
			public string m_NickName = string.Empty;
			public int m_MaxUser = 0;
			public int m_CardIndex = 0;
			public int m_CurrUserCnt = 0;

			public void Read(SNetReader reader)
			{
				reader.Read(ref m_RoomID);
				reader.Read(ref m_RoomName);
				reader.Read(ref m_State);
				reader.Read(ref m_NickName);
				reader.Read(ref m_MaxUser);
				reader.Read(ref m_CardIndex);
				reader.Read(ref m_CurrUserCnt);
			}

			public void Write(SNetWriter writer)
			{
				writer.Write(m_RoomID);
				writer.Write(m_RoomName);
				writer.Write(m_State);
				writer.Write(m_NickName);
				writer.Write(m_MaxUser);
				writer.Write(m_CardIndex);
				writer.Write(m_CurrUserCnt);
			}

			public byte GetSegment()
			{
				return 0;
			}

			public byte GetProtocol()
			{
				return 0;
			}
		};

		public void Read(SNetReader reader)
		{
			// The count is read as a ushort before the rows. A count of 0 leaves the list as it
			// was.
			ushort count = 0;
			reader.Read(ref count);
			for (ushort i = 0; i < count; ++i)
			{
				room_list info = new room_list();
				info.Read(reader);

				// Rows are appended to m_roomlist without clearing it first, so each incoming
				// packet should be read into a new instance.
				m_roomlist.Add(info);
			}
		}

		public void Write(SNetWriter writer)
		{
			// The count is sent as a ushort, so the list must hold at most 65535 rooms for the
			// prefix to match the rows that follow.
			ushort count = (ushort)m_roomlist.Count;
			writer.Write(count);
			foreach (room_list info in m_roomlist)
			{
				info.Write(writer);
			}
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 5;
		}

		public enum eProtocol
		{
			e = 5,
		};
	};

	/// <summary>
	/// Identifies the room to join by its integer ID, as returned by the make-room reply or the
	/// room list.
	/// </summary>
	public class request_enter_room_from_user : INetSerialize
	{
		public int m_RoomID = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_RoomID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_RoomID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 6;
		}

		public enum eProtocol
		{
			e = 6,
		};
	};

	public class response_enter_room_from_server : INetSerialize
	{
		public int m_Result = 0;
		/// <summary>
		/// Returns the join result and the index this user was assigned in the room.
		/// </summary>
		public int m_UserIndex = 0;
		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
			reader.Read(ref m_UserIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
			writer.Write(m_UserIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 7;
		}

		public enum eProtocol
		{
			e = 7,
		};
	};

	public class request_room_info_from_user : INetSerialize
	{
		public int m_RoomID = 0;
		public void Read(SNetReader reader)
		{
			reader.Read(ref m_RoomID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_RoomID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 8;
		}

		public enum eProtocol
		{
			e = 8,
		};
	};

	public class response_room_info_from_server : INetSerialize
	{
		public bool m_AI = false;
		public int m_CardIndex = 0;
		public int m_RuleCount = 0;

		/// <summary>
		/// Filled by Read after the three room-level fields. Like the room list, it appends rather
		/// than replaces.
		/// </summary>
		public System.Collections.Generic.List<user_list> m_userlist = new System.Collections.Generic.List<user_list>();

		public class user_list : INetSerialize
		{
			/// <summary>
			/// A nested per-user record. Its GetProtocol value of 0 is not used for dispatch.
			/// </summary>
			public bool m_AI = false;
			public long m_Guid = 0;
			public string m_NickName = string.Empty;
			public int m_WeekPoint = 0;
			public int m_UserIndex = 0;

			public void Read(SNetReader reader)
			{
				reader.Read(ref m_AI);
				reader.Read(ref m_Guid);
				reader.Read(ref m_NickName);
				reader.Read(ref m_WeekPoint);
				reader.Read(ref m_UserIndex);
			}

			public void Write(SNetWriter writer)
			{
				writer.Write(m_AI);
				writer.Write(m_Guid);
				writer.Write(m_NickName);
				writer.Write(m_WeekPoint);
				writer.Write(m_UserIndex);
			}

			public byte GetSegment()
			{
				return 0;
			}

			public byte GetProtocol()
			{
				return 0;
			}
		};

		public void Read(SNetReader reader)
		{
			// Layout: AI flag, card index, rule count, then a ushort user count and that many
			// user_list records, each five fields long.
			reader.Read(ref m_AI);
			reader.Read(ref m_CardIndex);
			reader.Read(ref m_RuleCount);
			ushort count = 0;
			reader.Read(ref count);
			for (ushort i = 0; i < count; ++i)
			{
				user_list info = new user_list();
				info.Read(reader);

				m_userlist.Add(info);
			}
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_AI);
			writer.Write(m_CardIndex);
			writer.Write(m_RuleCount);

			// The ushort cast requires at most 65535 users for the count to stay correct.
			ushort count = (ushort)m_userlist.Count;
			writer.Write(count);
			foreach (user_list info in m_userlist)
			{
				info.Write(writer);
			}
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 9;
		}

		public enum eProtocol
		{
			e = 9,
		};
	};

	//기존 유저에게 다른 유저의 방 입장 알림
	public class report_other_room_enter_from_server : INetSerialize
	{
		public bool m_InOut = true; // true = Enter, false = EixtRoom
		public long m_Guid = 0;
		public string m_NickName = string.Empty;
		public int m_WeekPoint = 0;
		public int m_UserIndex = 0;

		public void Read(SNetReader reader)
		{
			// The flag comes first on the wire, so the same five-field layout serves both entering
			// and leaving.
			reader.Read(ref m_InOut);
			reader.Read(ref m_Guid);
			reader.Read(ref m_NickName);
			reader.Read(ref m_WeekPoint);
			reader.Read(ref m_UserIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_InOut);
			writer.Write(m_Guid);
			writer.Write(m_NickName);
			writer.Write(m_WeekPoint);
			writer.Write(m_UserIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 10;
		}

		public enum eProtocol
		{
			e = 10,
		};
	};

	public class request_game_start_from_user : INetSerialize
	{
		/// <summary>
		/// Start request with no payload.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 11;
		}

		public enum eProtocol
		{
			e = 11,
		};
	};

	public class response_game_start_from_server : INetSerialize
	{
		/// <summary>
		/// The only payload is an int card count.
		/// </summary>
		public int m_CardCount = 0;
		public void Read(SNetReader reader)
		{
			reader.Read(ref m_CardCount);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_CardCount);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 12;
		}

		public enum eProtocol
		{
			e = 12,
		};
	};

	public class request_leave_room_from_user : INetSerialize
	{
		/// <summary>
		/// Leave request with no payload. The reply at protocol 14 returns an int result.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 13;
		}

		public enum eProtocol
		{
			e = 13,
		};
	};

	public class response_leave_room_from_server : INetSerialize
	{
		public int m_Result = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 14;
		}

		public enum eProtocol
		{
			e = 14,
		};
	};

	public class report_open_card_from_server : INetSerialize
	{
		/// <summary>
		/// Identifies whose card was opened and which card, both as ints in that order.
		/// </summary>
		public int m_UserIndex = 0;
		public int m_CardIndex = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_UserIndex);
			reader.Read(ref m_CardIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_UserIndex);
			writer.Write(m_CardIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 15;
		}

		public enum eProtocol
		{
			e = 15,
		};
	};

	public class report_user_card_count_from_server : INetSerialize
	{
		/// <summary>
		/// Has no payload and is not registered in NetManager's receive table.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 16;
		}

		public enum eProtocol
		{
			e = 16,
		};
	};

	public class request_hit_bell_from_user : INetSerialize
	{
		/// <summary>
		/// The user's own bell hit carries no payload. The AI variant at protocol 18 adds the index
		/// of the acting seat.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 17;
		}

		public enum eProtocol
		{
			e = 17,
		};
	};

	public class request_ai_hit_bell_from_user : INetSerialize
	{
		public int m_UserIndex = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_UserIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_UserIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 18;
		}

		public enum eProtocol
		{
			e = 18,
		};
	};

	public class response_hit_bell_from_server : INetSerialize
	{
		/// <summary>
		/// A single bool tells the sender whether the hit succeeded.
		/// </summary>
		public bool m_Success = false;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Success);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Success);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 19;
		}

		public enum eProtocol
		{
			e = 19,
		};
	};

	public class report_hit_bell_info_from_server : INetSerialize
	{
		/// <summary>
		/// Who hit the bell and whether it worked, followed by a card-count row for each player.
		/// </summary>
		public bool m_Success = false;
		public int m_UserIndex = 0;
		
		public System.Collections.Generic.List<card_count> m_listcardcount = new System.Collections.Generic.List<card_count>();
		public class card_count : INetSerialize
		{
			public long m_Guid = 0;
			public int m_UserIndex = 0;
			public int m_CardCount = 0;

			public void Read(SNetReader reader)
			{
				reader.Read(ref m_Guid);
				reader.Read(ref m_UserIndex);
				reader.Read(ref m_CardCount);
			}

			public void Write(SNetWriter writer)
			{
				writer.Write(m_Guid);
				writer.Write(m_UserIndex);
				writer.Write(m_CardCount); 
			}

			public byte GetSegment()
			{
				return 0;
			}

			public byte GetProtocol()
			{
				return 0;
			}
		};

		public void Read(SNetReader reader)
		{
			// Layout: success flag, user index, ushort count, then count records of Guid, index
			// and card count.
			reader.Read(ref m_Success);
			reader.Read(ref m_UserIndex);
			ushort count = 0;
			reader.Read(ref count);
			for (ushort i = 0; i < count; ++i)
			{
				card_count info = new card_count();
				info.Read(reader);
				
				m_listcardcount.Add(info);
			}
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Success);
			writer.Write(m_UserIndex);
			// At most 65535 rows fit the ushort count.
			ushort count = (ushort)m_listcardcount.Count;
			writer.Write(count);
			foreach (card_count info in m_listcardcount)
			{
				info.Write(writer);
			}
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 20;
		}

		public enum eProtocol
		{
			e = 20,
		};
	};

	public class report_user_drop_from_server : INetSerialize
	{
		/// <summary>
		/// A single int names the dropped user's index.
		/// </summary>
		public int m_DropUserIndex = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_DropUserIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_DropUserIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 21;
		}

		public enum eProtocol
		{
			e = 21,
		};
	};

	public class report_game_result_from_server : INetSerialize
	{
		/// <summary>
		/// Two ints in order: winner index, then reward points.
		/// </summary>
		public int m_VictoryUserIndex = 0;
		public int m_RewardPoint = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_VictoryUserIndex);
			reader.Read(ref m_RewardPoint);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_VictoryUserIndex);
			writer.Write(m_RewardPoint);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 22;
		}

		public enum eProtocol
		{
			e = 22,
		};
	};

	public class report_card_count_from_server : INetSerialize
	{
		/// <summary>
		/// Carries one user's index and card count. NetManager routes this protocol (23) to
		/// UserCardCountRes.
		/// </summary>
		public int m_UserIndex = 0;
		public int m_CardCount = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_UserIndex);
			reader.Read(ref m_CardCount);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_UserIndex);
			writer.Write(m_CardCount);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 23;
		}

		public enum eProtocol
		{
			e = 23,
		};
	};

	public class report_emoticon_from_user : INetSerialize
	{
		/// <summary>
		/// Two ints: sender index, then emoticon number. NetManager registers protocol 24 for
		/// receiving.
		/// </summary>
		public int m_UserIndex = 0;
		public int m_Emoticon = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_UserIndex);
			reader.Read(ref m_Emoticon);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_UserIndex);
			writer.Write(m_Emoticon);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 24;
		}

		public enum eProtocol
		{
			e = 24,
		};
	};

	public class request_user_data_from_user : INetSerialize
	{
		/// <summary>
		/// Requests data for the user identified by this Guid.
		/// </summary>
		public long m_Guid = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Guid);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Guid);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 25;
		}

		public enum eProtocol
		{
			e = 25,
		};
	};

	public class response_user_data_from_server : INetSerialize
	{
		public int m_Point = 0;
		public int m_WeekPoint = 0;
		public int m_Win = 0;
		public int m_Lose = 0;
		public int m_WeekWin = 0;
		public int m_WeekLose = 0;
		/// <summary>
		/// Defaults to 1 rather than 0, so an instance that was never read reports card index 1.
		/// </summary>
		public int m_BuyCardIndex = 1;

		public void Read(SNetReader reader)
		{
			// Seven ints in this order. Adding a field means changing both Read and Write at the
			// same position.
			reader.Read(ref m_Point);
			reader.Read(ref m_WeekPoint);
			reader.Read(ref m_Win);
			reader.Read(ref m_Lose);
			reader.Read(ref m_WeekWin);
			reader.Read(ref m_WeekLose);
			reader.Read(ref m_BuyCardIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Point);
			writer.Write(m_WeekPoint);
			writer.Write(m_Win);
			writer.Write(m_Lose);
			writer.Write(m_WeekWin);
			writer.Write(m_WeekLose);
			writer.Write(m_BuyCardIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 26;
		}

		public enum eProtocol
		{
			e = 26,
		};
	};

	public class report_notice_from_server : INetSerialize
	{
		/// <summary>
		/// Two ints: a type, then a string ID.
		/// </summary>
		public int m_Type = 0;
		public int m_StringID = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Type);
			reader.Read(ref m_StringID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Type);
			writer.Write(m_StringID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 27;
		}

		public enum eProtocol
		{
			e = 27,
		};
	};

	public class request_buy_card_from_user : INetSerialize
	{
		public long m_Guid = 0;
		/// <summary>
		/// Guid first, then the card index. The reply at protocol 29 returns a result and the
		/// resulting point total.
		/// </summary>
		public int m_CardIndex = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Guid);
			reader.Read(ref m_CardIndex);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Guid);
			writer.Write(m_CardIndex);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 28;
		}

		public enum eProtocol
		{
			e = 28,
		};
	};

	public class response_buy_card_from_server : INetSerialize
	{
		public int m_Result = 0;
		public int m_CurrPoint = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
			reader.Read(ref m_CurrPoint);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
			writer.Write(m_CurrPoint);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 29;
		}

		public enum eProtocol
		{
			e = 29,
		};
	};

	public class request_systeminfo_from_user : INetSerialize
	{
		/// <summary>
		/// Sends the client's version as an int.
		/// </summary>
		public int m_Version = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Version);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Version);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 30;
		}

		public enum eProtocol
		{
			e = 30,
		};
	};

	public class response_systeminfo_from_server : INetSerialize
	{
		public int m_Result = 0;
		public string m_BannerUnitID = string.Empty;
		public string m_AdUnitID = string.Empty;

		public void Read(SNetReader reader)
		{
			// An int result, followed by two strings in the order banner unit ID, then ad unit ID.
			reader.Read(ref m_Result);
			reader.Read(ref m_BannerUnitID);
			reader.Read(ref m_AdUnitID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
			writer.Write(m_BannerUnitID);
			writer.Write(m_AdUnitID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 31;
		}

		public enum eProtocol
		{
			e = 31,
		};
	};

	public class report_card_redistribute_server : INetSerialize
	{
		/// <summary>
		/// Has no payload. The protocol number 32 alone identifies it.
		/// </summary>
		public void Read(SNetReader reader)
		{
		}

		public void Write(SNetWriter writer)
		{
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 32;
		}

		public enum eProtocol
		{
			e = 32,
		};
	};

	public class request_register_account_from_user : INetSerialize
	{
		public long m_Guid = 0;
		/// <summary>
		/// Links the account Guid to the string ID in m_GameCenterUUID, written in that order.
		/// </summary>
		public string m_GameCenterUUID = string.Empty;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Guid);
			reader.Read(ref m_GameCenterUUID);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Guid);
			writer.Write(m_GameCenterUUID);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 33;
		}

		public enum eProtocol
		{
			e = 33,
		};
	};

	public class response_register_account_from_server : INetSerialize
	{
		/// <summary>
		/// Only an int result comes back. NetManager binds protocol 34 to RegisterAccount.
		/// </summary>
		public int m_Result = 0;

		public void Read(SNetReader reader)
		{
			reader.Read(ref m_Result);
		}

		public void Write(SNetWriter writer)
		{
			writer.Write(m_Result);
		}

		public byte GetSegment()
		{
			return 0;
		}

		public byte GetProtocol()
		{
			return 34;
		}

		public enum eProtocol
		{
			e = 34,
		};
	};
}
