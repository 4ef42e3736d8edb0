/*
 * Packet kinds: zero marks an unclassified packet, one a message.
 */
namespace MelviTec.Infrastructure.Enums;

public enum PacketType
{
    Unknown = 0,
    Message = 1
}
