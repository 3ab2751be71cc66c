/*
 * Messages the client sends to start a Mythic+ run, abandon it, or ask for a refine-transfer quote
 * on two linked cells.
 */
namespace Library.Network.ClientPackets
{
    public sealed class MythicStart : Packet
    {
        public int KeySlot { get; set; }
        public int DungeonIndex { get; set; }
    }

    public sealed class MythicAbandon : Packet
    {
    }

    public sealed class NPCRefineTransferPreview : Packet
    {
        public CellLinkInfo Source { get; set; }
        public CellLinkInfo Target { get; set; }
    }
}
