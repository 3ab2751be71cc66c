// Stand-in for the game client's DirectX control engine (Client.Controls), not rebuilt: it keeps each
// control's state, parents and events, and draws nothing. Only the members that the views call.
using Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Controls
{
    public class DXControl : IDisposable
    {
        public const int SmallButtonHeight = 20;

        #region Properties
        public List<DXControl> Controls { get; } = new List<DXControl>();

        private DXControl _Parent;
        public DXControl Parent
        {
            get => _Parent;
            set
            {
                _Parent?.Controls.Remove(this);
                _Parent = value;
                _Parent?.Controls.Add(this);
            }
        }

        private bool _Visible = true;
        public bool Visible
        {
            get => _Visible;
            set
            {
                if (_Visible == value) return;
                _Visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
                OnIsVisibleChanged(!value, value);
            }
        }
        public bool IsVisible => Visible;

        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Border { get; set; }
        public Color BorderColour { get; set; }
        public Color BackColour { get; set; }
        public Color ForeColour { get; set; }
        public bool Movable { get; set; }
        public bool IsDisposed { get; private set; }
        #endregion

        public event EventHandler VisibleChanged;
        public event MouseEventHandler MouseClick;

        public virtual void OnIsVisibleChanged(bool oValue, bool nValue)
        {
        }

        public void OnMouseClick(MouseEventArgs e)
        {
            if (Enabled) MouseClick?.Invoke(this, e);
        }

        public virtual void Process()
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDisposed = true;
        }
    }

    public class DXLabel : DXControl
    {
        public string Text { get; set; }
        public bool AutoSize { get; set; } = true;
        public TextFormatFlags DrawFormat { get; set; }
        public Font Font { get; set; }
    }

    public class DXButton : DXControl
    {
        public DXLabel Label { get; } = new DXLabel();
        public ButtonType ButtonType { get; set; }

        public DXButton()
        {
            Label.Parent = this;
        }
    }

    public abstract class DXWindow : DXControl
    {
        public abstract WindowType Type { get; }
        public abstract bool CustomSize { get; }
        public abstract bool AutomaticVisiblity { get; }

        public DXLabel TitleLabel { get; } = new DXLabel();
        public bool HasFooter { get; set; } = true;
        public Rectangle ClientArea { get; private set; }

        protected DXWindow()
        {
            TitleLabel.Parent = this;
        }

        public void SetClientSize(Size clientSize)
        {
            ClientArea = new Rectangle(new Point(10, 30), clientSize);
            Size = new Size(clientSize.Width + 20, clientSize.Height + 40);
        }
    }

    public class DXItemCell : DXControl
    {
        public DXItemCell Link { get; set; }
        public GridType GridType { get; set; }
        public int Slot { get; set; }
        public bool Locked { get; set; }
    }

    public class DXItemGrid : DXControl
    {
        public DXItemCell[] Grid { get; private set; } = new DXItemCell[0];
        public bool Linked { get; set; }

        private GridType _GridType;
        public GridType GridType
        {
            get => _GridType;
            set
            {
                _GridType = value;
                foreach (DXItemCell cell in Grid) cell.GridType = value;
            }
        }

        private Size _GridSize;
        public Size GridSize
        {
            get => _GridSize;
            set
            {
                _GridSize = value;
                Grid = new DXItemCell[value.Width * value.Height];
                for (int i = 0; i < Grid.Length; i++)
                    Grid[i] = new DXItemCell { Parent = this, GridType = GridType, Slot = i };
            }
        }

        public void ClearLinks()
        {
            foreach (DXItemCell cell in Grid) cell.Link = null;
        }
    }
}
