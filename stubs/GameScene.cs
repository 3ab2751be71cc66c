// Stand-in for the game client's game scene (Client.Scenes.GameScene), not rebuilt: the player's state
// that the views read, the inventory window as its item grid, and the chat box, which keeps each
// message with its type in Chat.
using Client.Controls;
using Client.UserModels;
using Library;
using System.Collections.Generic;
using System.Drawing;

namespace Client.Scenes
{
    public class GameScene : DXControl
    {
        public static GameScene Game;

        public ClientUserItem[] Inventory { get; }
        public DXItemGrid InventoryBox { get; }
        public GroupDialog GroupBox { get; } = new GroupDialog();
        public ClientMythicRunInfo MythicRun { get; set; }
        public bool Observer { get; set; }
        public List<(string Message, MessageType Type)> Chat { get; } = new List<(string, MessageType)>();

        public GameScene(int inventorySize)
        {
            Game = this;
            Inventory = new ClientUserItem[inventorySize];
            InventoryBox = new DXItemGrid { Parent = this, GridSize = new Size(1, inventorySize), GridType = GridType.Inventory, Visible = false };
        }

        public void ReceiveChat(string message, MessageType type)
        {
            Chat.Add((message, type));
        }
    }

    public class GroupDialog : DXControl
    {
        public List<string> Members { get; } = new List<string>();
    }
}

namespace Client.UserModels
{
    public sealed class ClientUserItem
    {
        public Library.SystemModels.ItemInfo Info { get; set; }
        public int Level { get; set; }
    }
}
