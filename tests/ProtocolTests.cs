/*
 * Round-trips every Protocol message through SNetWriter and SNetReader. Fill gives each field a
 * distinct value, the message is written to a buffer and read into a fresh instance, and Dump
 * compares the two field by field. Two fixed buffers then pin the byte layout of an int and of a
 * list's count.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using SNetwork;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ProtocolTests
{
    // Every message reads back what the other side wrote, big-endian, lists with counts.
    [Fact]
    public void EveryMessageReadsBackWhatWasWritten()
    {
        var types = typeof(Protocol.request_login_from_user).Assembly.GetTypes()
            .Where(t => t.Namespace == "Protocol" && !t.IsNested && typeof(INetSerialize).IsAssignableFrom(t)).ToList();
        // This count fails when a message is added or removed, so every message stays covered
        // here.
        Assert.Equal(35, types.Count);
        int seed = 2;
        foreach (Type type in types)
        {
            var sent = (INetSerialize)Fill(Activator.CreateInstance(type), ref seed);
            byte[] buffer = new byte[4096];
            var writer = new SNetWriter(buffer);
            writer.Write(sent);
            var read = (INetSerialize)Activator.CreateInstance(type);
            var reader = new SNetReader(buffer);
            reader.Read(read);
            // Writer and reader must agree on how many bytes the message took.
            Assert.Equal(writer.GetBufferLength(), reader.GetBufferLength());
            Assert.Equal(Dump(sent), Dump(read));
            // Each message's nested eProtocol.e is also the number its GetProtocol reports.
            Assert.Equal((int)type.GetNestedType("eProtocol").GetField("e").GetValue(null), sent.GetProtocol());
        }

        byte[] version = new byte[4];
        new SNetWriter(version).Write(new Protocol.request_systeminfo_from_user { m_Version = 201507201 });
        // The int goes out most significant byte first.
        Assert.Equal(new byte[] { 0x0C, 0x02, 0xC1, 0x81 }, version);
        var rooms = new Protocol.response_room_list_from_server();
        rooms.m_roomlist.Add(new Protocol.response_room_list_from_server.room_list());
        rooms.m_roomlist.Add(new Protocol.response_room_list_from_server.room_list());
        byte[] list = new byte[100];
        new SNetWriter(list).Write(rooms);
        // A list starts with its count in two big-endian bytes, here 0 and 2.
        Assert.Equal(new byte[] { 0, 2 }, list.Take(2));
    }

    /// <summary>
    /// Each list gets two filled items, so both the count and every item's fields are compared.
    /// Each other field takes the next seed, so no two fields hold the same value. Strings carry
    /// Korean text, which exercises the string encoding.
    /// </summary>
    static object Fill(object msg, ref int seed)
    {
        foreach (FieldInfo field in msg.GetType().GetFields())
        {
            object value = field.GetValue(msg);
            if (value is IList items)
            {
                Type item = field.FieldType.GetGenericArguments()[0];
                items.Add(Fill(Activator.CreateInstance(item), ref seed));
                items.Add(Fill(Activator.CreateInstance(item), ref seed));
                continue;
            }
            seed++;
            field.SetValue(msg, value switch
            {
                bool b => !b,
                int _ => seed * 1000003,
                long _ => seed * 10000000019L,
                _ => "글 " + seed,
            });
        }
        return msg;
    }

    /// <summary>
    /// Plain fields are written as name=value. Lists are written as count[items], with each item
    /// dumped in turn.
    /// </summary>
    static string Dump(object msg)
    {
        return string.Join(";", msg.GetType().GetFields().Select(f => f.GetValue(msg) is IList items
            ? items.Count + "[" + string.Join(",", items.Cast<object>().Select(Dump)) + "]"
            : f.Name + "=" + f.GetValue(msg)));
    }
}
