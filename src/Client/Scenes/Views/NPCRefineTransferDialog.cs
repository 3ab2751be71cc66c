/*
 * Opens a window where the player links a refined source weapon and a target weapon into two
 * single-cell grids and asks the server for a quote to move the refine. The Quote button checks
 * that both cells are linked and copies each link's grid type and slot into a descriptor. It then
 * locks the linked cells, clears the window's links and sends a preview request. Showing the
 * window also shows the inventory, and hiding it releases the links. Dispose releases the child
 * controls and nulls their fields.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class NPCRefineTransferDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        #endregion

        #region Controls

        public DXItemGrid SourceGrid;
        public DXItemGrid TargetGrid;
        public DXButton TransferButton;
        #endregion

        public NPCRefineTransferDialog()
        {
            TitleLabel.Text = "Transfer Weapon Refine";
            SetClientSize(new Size(300, 95));

            DXLabel sourceLabel = new DXLabel
            {
                Text = "Refined source (consumed)",
                Parent = this,
                Location = ClientArea.Location,
                Font = new Font(Config.FontName, CEnvir.FontSize(8F), FontStyle.Underline)
            };

            // A linked one-cell grid refers to an item held in another grid rather than holding
            // the item itself. The source uses the RepairFrom grid type and the target uses
            // RepairTo.
            SourceGrid = new DXItemGrid()
            {
                GridSize = new Size(1, 1),
                Parent = this,
                GridType = GridType.RepairFrom,
                Linked = true,
                Location = new Point(sourceLabel.Location.X + 5, sourceLabel.Location.Y + sourceLabel.Size.Height + 5),
            };

            DXLabel targetLabel = new DXLabel
            {
                Text = "New target weapon",
                Parent = this,
                Location = new Point(120, ClientArea.Y),
                Font = new Font(Config.FontName, CEnvir.FontSize(8F), FontStyle.Underline)
            };

            TargetGrid = new DXItemGrid()
            {
                GridSize = new Size(1, 1),
                Parent = this,
                GridType = GridType.RepairTo,
                Linked = true,
                Location = new Point(targetLabel.Location.X + 5, targetLabel.Location.Y + targetLabel.Size.Height + 5),
            };

            // Clicking this button only asks for a preview; the packet it sends is a preview
            // request, not the transfer itself.
            TransferButton = new DXButton()
            {
                Label = { Text = "Quote" },
                Size = new Size(80, DXControl.SmallButtonHeight),
                Parent = this,
                ButtonType = ButtonType.SmallButton,
            };
            // The button is placed in the bottom-right corner of the client area. This happens
            // after construction because the position depends on the button's own size.
            TransferButton.Location = new Point(ClientArea.Right - TransferButton.Size.Width, ClientArea.Bottom - TransferButton.Size.Height);
            TransferButton.MouseClick += (o, e) => RequestQuote();
        }

        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);

            // Without an inventory window nothing else runs, including the link clearing on hide.
            if (GameScene.Game.InventoryBox == null)
            {
                return;
            }

            // The inventory is shown alongside this window so weapons can be dragged into the
            // grids.
            if (IsVisible)
            {
                GameScene.Game.InventoryBox.Visible = true;
            }
            else
            {
                ClearLinks();
            }
        }

        private void RequestQuote()
        {
            // Observers cannot send the request.
            if (GameScene.Game.Observer) return;

            DXItemCell source = SourceGrid.Grid[0];
            DXItemCell target = TargetGrid.Grid[0];

            // Both cells must be linked; otherwise only a hint is shown in chat and nothing is
            // sent.
            if (source.Link == null || target.Link == null)
            {
                GameScene.Game.ReceiveChat("Select both the refined source weapon and the new target weapon.", MessageType.Hint);
                return;
            }

            // Each descriptor copies the grid type and slot from the linked original cell, with a
            // count of 1.
            CellLinkInfo sourceInfo = new CellLinkInfo
            {
                Count = 1,
                GridType = source.Link.GridType,
                Slot = source.Link.Slot
            };

            CellLinkInfo targetInfo = new CellLinkInfo
            {
                Count = 1,
                GridType = target.Link.GridType,
                Slot = target.Link.Slot
            };

            // The original cells are locked and the descriptors already hold copies of their grid
            // and slot. Clearing the window's links afterwards therefore leaves those cells locked
            // and does not change the packet.
            source.Link.Locked = true;
            target.Link.Locked = true;
            ClearLinks();

            CEnvir.Enqueue(new NPCRefineTransferPreview { Source = sourceInfo, Target = targetInfo });
        }

        /// <summary>
        /// Uses null checks because Dispose sets both grids to null.
        /// </summary>
        public void ClearLinks()
        {
            SourceGrid?.ClearLinks();
            TargetGrid?.ClearLinks();
        }

        #region IDisposable

        /// <summary>
        /// Child controls are disposed only when disposing is true, and only if they are not
        /// already disposed. Each field is then set to null so later calls such as ClearLinks skip
        /// them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
                return;

            if (SourceGrid != null)
            {
                if (!SourceGrid.IsDisposed)
                    SourceGrid.Dispose();
                SourceGrid = null;
            }

            if (TargetGrid != null)
            {
                if (!TargetGrid.IsDisposed)
                    TargetGrid.Dispose();
                TargetGrid = null;
            }

            if (TransferButton != null)
            {
                if (!TransferButton.IsDisposed)
                    TransferButton.Dispose();
                TransferButton = null;
            }
        }

        #endregion
    }
}
