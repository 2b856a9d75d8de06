/*
 * Contract for objects that flush dirty data and exchange state in network packets.
 */
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

public interface ISaveable
{
    void FlushIfDirty();
    void ResetState(int unused);
    bool SendPacket(PacketWriter writer);
    bool ReceivePacket(PacketReader reader);
}
