namespace SNetwork
{
    /// <summary>
    /// A message that writes and reads its own fields; GetSegment and GetProtocol give the pair the
    /// packet is sent and routed under.
    /// </summary>
    public interface INetSerialize
    {
        void Read(SNetReader reader);
        void Write(SNetWriter writer);
        byte GetSegment();
        byte GetProtocol();
    }
}
