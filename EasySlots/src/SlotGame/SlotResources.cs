/*
 * Supplies the slot game's shared drawing pieces: a loader that turns embedded assembly resources
 * into textures, a button sprite with momentary and toggle behaviour, a panel that slides into and
 * out of view with a close button, a share panel built on that panel, and a win record. Buttons
 * and panels take their settings through properties and create their nodes and child buttons only
 * in Init, so Init must follow configuration and precede Touch. Panels animate through repeated
 * Tick calls that move their logical Position, which the Position setter converts to pixels on the
 * panel's own CCNode.
 */
using System;
using System.Reflection;
using System.Linq;
using CocosSharp;

using Xamarin.Forms;
using EasySlots.Helpers;

namespace EasySlots.SlotGame
{
    public static class ResourceManager
    {
        // Loads an embedded resource from this assembly.
        public static CCTexture2D LoadBitmap(string resource)
        {
            // The argument is the manifest resource name, such as EasySlots.Media.UI.Share.png.
            // The stream is disposed as soon as the texture has been built from it.
            using (var stream = typeof(ResourceManager).GetTypeInfo().Assembly.GetManifestResourceStream(resource))
            {
                return new CCTexture2D(stream);
            }
        }
    }

    public enum SlideDirection { Down, Left, Right, Up };
    public enum ButtonPlacement { None, Top, Bottom };
    /// <summary>
    /// Slides down into view with a text sprite above a share button. Pressing the button passes
    /// ShareMessage and ShareTitle to the platform IFacebookHandler, so both should be set before
    /// the panel is shown.
    /// </summary>
    class SharePanel : SlotAnimatedPanel
    {
        public SlotButton ShareButton { get; set; }
        public SlotSprite TopText { get; set; }
        public SlotSprite BottomText { get; set; }

        public string ShareTitle { get; set; }
        public string ShareMessage { get; set; }

        public SharePanel() : base()
        {
            ButtonLocation = ButtonPlacement.Bottom;
            MoveDirection = SlideDirection.Down;
        }

        //Rotated 90 degrees clockwise Logical Coordinates for Drawing
        public override void Init()
        {
            //default Init() required for Background
            base.Init();

            // These use Layer after base.Init has replaced it with the panel's own node, so they
            // slide along with the panel.
            TopText = new SlotSprite
            {
                Layer = Layer,
                Text = Text,
                Size = new CCSize(60, 60),
                Position = new CCPoint(0, 20)
            };

            TopText.Init();

            ShareButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.UI.Share.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.UI.Share.png"),
                Layer = Layer,
                Size = new CCSize(50, 20),
                Position = new CCPoint(0, -20),
                OnPress = (sender, point) => {
                    DependencyService.Get<IFacebookHandler>().Share(ShareMessage, ShareTitle);
                }
            };

            ShareButton.Init();
        }

        public override void Touch(CCPoint touch)
        {
            // base.Touch forwards to CloseButton only while the panel rests at Y 50, but
            // ShareButton is hit-tested at any Y.
            base.Touch(touch);
            ShareButton.Touch(touch);
        }
    }

    /// <summary>
    /// A sprite that owns its own CCNode and moves it by changing Position. Open and Close only set
    /// flags; the movement itself happens in Tick, and touches reach the close button only once the
    /// panel has stopped at Y 50.
    /// </summary>
    class SlotAnimatedPanel : SlotSprite
    {
        public ButtonPlacement ButtonLocation { get; set; }
        public SlideDirection MoveDirection { get; set; }
        /// <summary>
        /// Open and Close each set one of these and clear the other. Tick clears the active one
        /// when the end position is reached.
        /// </summary>
        protected bool isOpening, isClosing;

        public SlotButton CloseButton { get; set; }

        //Rotated 90 degrees clockwise Logical Coordinates
        public override CCPoint Position
        {
            get { return _position; }
            // Logical units are hundredths of the rotated screen: X scales by ScreenHeight and Y
            // by ScreenWidth. With ScreenHeight 1920, an X of 50 places the node at 960. Before
            // Init there is no Layer, so only the value is stored.
            set
            {
                if (Layer != null)
                {
                    Layer.PositionX = value.X * (App.ScreenHeight / 100);
                    Layer.PositionY = value.Y * (App.ScreenWidth / 100);
                }

                _position = value;
            }
        }

        //Open is considered Y == 50
        public bool isOpen
        {
            // True while the panel is moving in either direction, not only when it is resting at Y
            // 50.
            get { return isOpening || isClosing || Position.Y == 50; }
        }

        public void Open()
        {
            isOpening = true;
            isClosing = false;
        }

        public void Close()
        {
            isOpening = false;
            isClosing = true;
        }

        protected CCNode ParentLayer;
        /// <summary>
        /// Keeps the supplied layer as the parent and replaces Layer with a new child CCNode, so
        /// everything added later moves together. Position = Position then applies the stored
        /// position to that new node.
        /// </summary>
        public override void Init()
        {
            ParentLayer = Layer;
            Layer = new CCNode();
            ParentLayer.AddChild(Layer);

            Position = Position;

            sprite = new CCSprite(Image);
            Layer.AddChild(sprite);
            sprite.PositionX = 0;
            sprite.PositionY = 0;
            // The background is stretched to ScreenHeight by ScreenWidth pixels because the axes
            // are swapped. For example, a 960-pixel-wide image with ScreenHeight 1920 gets ScaleX
            // 2.
            sprite.ScaleX = App.ScreenHeight / Image.ContentSizeInPixels.Width;
            sprite.ScaleY = App.ScreenWidth / Image.ContentSizeInPixels.Height;

            CloseButton = new SlotButton
            {
                Layer = Layer,
                Image = ResourceManager.LoadBitmap("EasySlots.Media.Farm.paytable_back.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.Farm.paytable_back_rollover.png"),
                Size = new CCSize(25f, 10f),
                Position = new CCPoint(0, -40),
                OnPress = (sender, args) => {
                    Close();
                }
            };

            CloseButton.Init();
        }

        /// <summary>
        /// Moves a fixed 0.5 units per call regardless of ElapsedTime. Only Down is handled; with
        /// any other direction the flags stay set and Position does not change.
        /// </summary>
        public virtual void Tick(double ElapsedTime)
        {
            CCPoint position;

            if (isOpening)
            {
                position = Position;

                switch (MoveDirection)
                {
                    case SlideDirection.Down:
                        {
                            // Starting from 150, the call that would leave Y at 50.5 does not stop
                            // the slide; the next call reaches 50.0, which is below 50.5, so it
                            // snaps to 50 after 200 calls in all.
                            position.Y -= 0.5f;

                            if (position.Y < 50.5f)
                            {
                                position.Y = 50;
                                isOpening = false;
                            }
                            Position = position;
                            break;
                        }
                }
            }

            if (isClosing)
            {
                position = Position;

                switch (MoveDirection)
                {
                    case SlideDirection.Down:
                        {
                            // Starting from 50, Y reaches exactly 150 after 200 calls and is not
                            // yet above it; call 201 gives 150.5, which snaps back to 150.
                            position.Y += 0.5f;

                            if(position.Y > 150)
                            {
                                position.Y = 150;
                                isClosing = false;
                            }
                            Position = position;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Uses an exact comparison with 50, which holds only after Tick has snapped the panel into
        /// place.
        /// </summary>
        public virtual void Touch(CCPoint touch)
        {
            if (Position.Y == 50)
            {
                CloseButton.Touch(touch);
            }
        }
    }

    class SlotButton : SlotSprite
    {
        CCTexture2D _pressed;
        bool pressed;
        public EventHandler<CCPoint> OnPress;
        public EventHandler<CCPoint> OnRelease;

        public CCTexture2D Pressed
        {
            get { return _pressed; }
            set
            {
                // If the button is currently pressed, the new pressed texture replaces the one on
                // screen immediately.
                if (sprite != null && IsPressed)
                {
                    sprite.ReplaceTexture(value, sprite.TextureRectInPixels);
                }
                _pressed = value;
            }
        }
        public bool IsPressed
        {
            get
            {
                return pressed;
            }
            set
            {
                pressed = value;

                // The texture swap needs both the sprite made in Init and a Pressed texture;
                // without them only the flag changes.
                if (sprite != null && Pressed != null)
                {
                    sprite.ReplaceTexture(pressed ? Pressed : Image, sprite.TextureRectInPixels);
                }
            }
        }
        public bool IsToggle { get; set; }

        public SlotButton() : base() { }

        public override void Init()
        {
            base.Init();
            // Reassigning the flag after the sprite exists applies the texture chosen before Init.
            IsPressed = IsPressed;
        }

        public bool Touch(CCPoint touch)
        {
            DependencyService.Get<ILogger>().Log(string.Format("Button Rect point: L {0} T {1} R {2} B {3}", 
                                                   sprite.BoundingBoxTransformedToWorld.MinX, 
                                                   sprite.BoundingBoxTransformedToWorld.MaxY, 
                                                   sprite.BoundingBoxTransformedToWorld.MaxX,
                                                       sprite.BoundingBoxTransformedToWorld.MinY));
            // The test is made against the sprite's world bounding box, so the touch point must
            // already be in world coordinates.
            if (sprite.BoundingBoxTransformedToWorld.ContainsPoint(touch))
            {
                if (IsToggle)
                {
                    // A toggle flips on each hit: going to pressed fires OnPress, and going back
                    // fires OnRelease.
                    IsPressed = !IsPressed;

                    if (IsPressed)
                    {
                        OnPress?.Invoke(this, touch);
                        return true;
                    }
                    else
                    {
                        OnRelease?.Invoke(this, touch);
                        return true;
                    }
                }
                else
                {
                    // A momentary button stays pressed until Release sees a touch end inside its
                    // box; a finger lifted outside leaves it showing the pressed texture.
                    IsPressed = true;
                    OnPress?.Invoke(this, touch);
                    return true;
                }
            }
            return false;
        }

        public bool Release(CCPoint touch)
        {
            // Toggle buttons are ignored here, because Touch has already handled both of their
            // states.
            if (sprite.BoundingBoxTransformedToWorld.ContainsPoint(touch))
            {
                if (!IsToggle)
                {
                    IsPressed = false;
                    OnRelease?.Invoke(this, touch);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A plain result holder with public fields and no logic; LineNumber starts at -1 rather than
    /// 0.
    /// </summary>
    public class SlotWin
    {
        public bool didWin;
        public int LineNumber = -1;
        public Slot WinType;
        public int WinCount;
        public int WildCount;
    }
}
