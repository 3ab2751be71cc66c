// Stand-in for the game's shared library and item database (Library), not rebuilt: the enums, item
// information, cell links, packet base and database list that the views use, with only those members.
using Library.SystemModels;
using System.ComponentModel;

namespace Library
{
    public enum ItemEffect { None, MythicKey }
    public enum WindowType { None, MythicBox }
    public enum GridType { None, Inventory, RepairFrom, RepairTo }
    public enum MessageType { Hint }
    public enum ButtonType { SmallButton }

    public sealed class CellLinkInfo
    {
        public int Count { get; set; }
        public GridType GridType { get; set; }
        public int Slot { get; set; }
    }

    public static class Globals
    {
        public static DBCollection<MythicDungeonInfo> MythicDungeonInfoList;
    }

    public sealed class DBCollection<T>
    {
        public BindingList<T> Binding { get; } = new BindingList<T>();
    }
}

namespace Library.Network
{
    public abstract class Packet
    {
    }
}

namespace Library.SystemModels
{
    public sealed class ItemInfo
    {
        public string ItemName { get; set; }
        public ItemEffect Effect { get; set; }
    }
}
