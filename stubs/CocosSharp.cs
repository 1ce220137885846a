// Stand-in for CocosSharp and CocosSharp.Forms (engine and renderer, not served here): a node tree
// with transforms and world boxes, sprites, labels, touch listeners and a game view that runs a
// scene frame by frame. Nothing is drawn; the device reads the screen as the labels' text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CocosSharp
{
    public struct CCPoint
    {
        public float X, Y;
        public CCPoint(float x, float y) { X = x; Y = y; }
        public static readonly CCPoint AnchorMiddleTop = new CCPoint(0.5f, 1f);
        public static readonly CCPoint AnchorMiddleLeft = new CCPoint(0f, 0.5f);
        public static readonly CCPoint AnchorMiddle = new CCPoint(0.5f, 0.5f);
    }

    public struct CCSize
    {
        public float Width, Height;
        public CCSize(float width, float height) { Width = width; Height = height; }
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;
        public CCRect(float x, float y, float width, float height) { Origin = new CCPoint(x, y); Size = new CCSize(width, height); }
        public float MinX => Origin.X;
        public float MaxX => Origin.X + Size.Width;
        public float MinY => Origin.Y;
        public float MaxY => Origin.Y + Size.Height;
        public bool ContainsPoint(CCPoint point) => point.X >= MinX && point.X <= MaxX && point.Y >= MinY && point.Y <= MaxY;
    }

    public struct CCColor4B
    {
        public byte R, G, B, A;
        public CCColor4B(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public static readonly CCColor4B White = new CCColor4B(255, 255, 255, 255);
        public static readonly CCColor4B Orange = new CCColor4B(255, 127, 0, 255);
    }

    public enum CCTextAlignment { Left, Center, Right }
    public enum CCVerticalTextAlignment { Top, Center, Bottom }

    /// <summary>
    /// x' = A*x + C*y + Tx, y' = B*x + D*y + Ty.
    /// </summary>
    public struct CCAffineTransform
    {
        public float A, B, C, D, Tx, Ty;
        public static readonly CCAffineTransform Identity = new CCAffineTransform { A = 1, D = 1 };

        public CCPoint Transform(CCPoint p) => new CCPoint(A * p.X + C * p.Y + Tx, B * p.X + D * p.Y + Ty);

        // Applies inner first, then outer.
        public static CCAffineTransform Concat(CCAffineTransform inner, CCAffineTransform outer) => new CCAffineTransform
        {
            A = outer.A * inner.A + outer.C * inner.B,
            B = outer.B * inner.A + outer.D * inner.B,
            C = outer.A * inner.C + outer.C * inner.D,
            D = outer.B * inner.C + outer.D * inner.D,
            Tx = outer.A * inner.Tx + outer.C * inner.Ty + outer.Tx,
            Ty = outer.B * inner.Tx + outer.D * inner.Ty + outer.Ty
        };

        public CCRect Transform(CCRect r)
        {
            var corners = new[] { Transform(new CCPoint(r.MinX, r.MinY)), Transform(new CCPoint(r.MaxX, r.MinY)),
                Transform(new CCPoint(r.MinX, r.MaxY)), Transform(new CCPoint(r.MaxX, r.MaxY)) };
            float minX = corners.Min(c => c.X), minY = corners.Min(c => c.Y);
            return new CCRect(minX, minY, corners.Max(c => c.X) - minX, corners.Max(c => c.Y) - minY);
        }
    }

    public class CCNode
    {
        readonly List<CCNode> children = new List<CCNode>();
        internal readonly List<CCEventListenerTouchOneByOne> listeners = new List<CCEventListenerTouchOneByOne>();
        internal readonly List<Action<float>> scheduled = new List<Action<float>>();

        public CCNode Parent { get; private set; }
        public CCPoint Position { get; set; }
        public float PositionX { get => Position.X; set => Position = new CCPoint(value, Position.Y); }
        public float PositionY { get => Position.Y; set => Position = new CCPoint(Position.X, value); }
        /// <summary>Degrees, clockwise.</summary>
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public CCPoint AnchorPoint { get; set; }
        public CCSize ContentSize { get; set; }

        public void AddChild(CCNode child)
        {
            child.Parent = this;
            children.Add(child);
        }

        public void AddEventListener(CCEventListenerTouchOneByOne listener, CCNode node) => listeners.Add(listener);

        /// <summary>Runs the selector every frame, with the frame's seconds, while the node is in the running scene.</summary>
        public void Schedule(Action<float> selector) => scheduled.Add(selector);

        public virtual CCAffineTransform AffineLocalTransform
        {
            get
            {
                double radians = -Rotation * Math.PI / 180;
                float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
                var t = new CCAffineTransform { A = cos * ScaleX, B = sin * ScaleX, C = -sin * ScaleY, D = cos * ScaleY };
                var anchor = t.Transform(new CCPoint(AnchorPoint.X * ContentSize.Width, AnchorPoint.Y * ContentSize.Height));
                t.Tx = Position.X - anchor.X;
                t.Ty = Position.Y - anchor.Y;
                return t;
            }
        }

        public CCAffineTransform AffineWorldTransform =>
            Parent == null ? AffineLocalTransform : CCAffineTransform.Concat(AffineLocalTransform, Parent.AffineWorldTransform);

        public CCRect BoundingBoxTransformedToWorld => AffineWorldTransform.Transform(new CCRect(0, 0, ContentSize.Width, ContentSize.Height));

        internal IEnumerable<CCNode> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }

    /// <summary>
    /// Layers and scenes keep an identity transform: their Rotation and Position turn only the
    /// drawing, not the world boxes of their children.
    /// </summary>
    public class CCLayer : CCNode
    {
        public override CCAffineTransform AffineLocalTransform => CCAffineTransform.Identity;
    }

    public class CCScene : CCNode
    {
        public CCScene(CCGameView gameView) { }
        public override CCAffineTransform AffineLocalTransform => CCAffineTransform.Identity;
    }

    public class CCTexture2D
    {
        public CCSize ContentSizeInPixels { get; }

        /// <summary>Reads the size from a PNG or JPEG header.</summary>
        public CCTexture2D(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            var b = data.ToArray();
            if (b.Length > 24 && b[0] == 0x89 && b[1] == 'P')
            {
                ContentSizeInPixels = new CCSize(BigEndian(b, 16, 4), BigEndian(b, 20, 4));
                return;
            }
            for (int i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + BigEndian(b, i + 2, 2))
            {
                if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xC3)
                {
                    ContentSizeInPixels = new CCSize(BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                    return;
                }
            }
            throw new InvalidDataException("Not a PNG or JPEG image");
        }

        static int BigEndian(byte[] b, int at, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = value << 8 | b[at + i];
            return value;
        }
    }

    public class CCSprite : CCNode
    {
        public CCTexture2D Texture { get; private set; }
        public CCRect TextureRectInPixels { get; private set; }

        public CCSprite(CCTexture2D texture)
        {
            AnchorPoint = CCPoint.AnchorMiddle;
            ReplaceTexture(texture, new CCRect(0, 0, texture.ContentSizeInPixels.Width, texture.ContentSizeInPixels.Height));
        }

        public void ReplaceTexture(CCTexture2D texture, CCRect textureRectInPixels)
        {
            Texture = texture;
            TextureRectInPixels = textureRectInPixels;
            ContentSize = textureRectInPixels.Size;
        }
    }

    public class CCLabel : CCNode
    {
        public string Text { get; set; }
        public CCColor4B Color { get; set; }
        public CCTextAlignment HorizontalAlignment { get; set; }
        public CCVerticalTextAlignment VerticalAlignment { get; set; }

        public CCLabel(string text) { Text = text; AnchorPoint = CCPoint.AnchorMiddle; }
    }

    public class CCEvent { }

    public class CCTouch
    {
        /// <summary>Screen pixels, origin top left.</summary>
        public CCPoint LocationOnScreen { get; }
        public CCTouch(CCPoint locationOnScreen) { LocationOnScreen = locationOnScreen; }
    }

    public class CCEventListenerTouchOneByOne
    {
        public Func<CCTouch, CCEvent, bool> OnTouchBegan;
        public Action<CCTouch, CCEvent> OnTouchEnded;
        public bool IsSwallowTouches { get; set; }
    }

    public class CCGameView
    {
        public const double FrameSeconds = 1.0 / 60;

        /// <summary>The game view on the device's screen.</summary>
        public static CCGameView Current { get; private set; }
        public CCScene RunningScene { get; private set; }

        public CCGameView() { Current = this; }

        public void RunWithScene(CCScene scene) => RunningScene = scene;

        /// <summary>A touch, down then up, at screen pixels. A listener that claims the down gets the up.</summary>
        public void Touch(float x, float y)
        {
            var touch = new CCTouch(new CCPoint(x, y));
            var claimed = RunningScene?.Tree().SelectMany(n => n.listeners).ToList()
                .Where(l => l.OnTouchBegan?.Invoke(touch, new CCEvent()) == true).ToList();
            claimed?.ForEach(l => l.OnTouchEnded?.Invoke(touch, new CCEvent()));
        }

        /// <summary>That many seconds of frames, each running the scheduled selectors of the running scene.</summary>
        public void Run(double seconds)
        {
            for (int frame = 0; frame < Math.Round(seconds / FrameSeconds); frame++)
            {
                RunningScene?.Tree().SelectMany(n => n.scheduled).ToList().ForEach(s => s((float)FrameSeconds));
            }
        }

        /// <summary>
        /// The running scene's labels whose world position lies on the screen, a line each, in
        /// drawing order. The world is landscape: x runs over the screen's height, y over its width.
        /// </summary>
        public string ScreenText() => string.Join("\n", RunningScene?.Tree().OfType<CCLabel>().Where(l => OnScreen(l.Parent.AffineWorldTransform.Transform(l.Position)))
            .Select(l => l.Text) ?? new string[0]);

        static bool OnScreen(CCPoint p) => p.X >= 0 && p.X <= Android.Phone.HeightPixels && p.Y >= 0 && p.Y <= Android.Phone.WidthPixels;
    }

    /// <summary>
    /// The Forms view of the game. Once its page appears on the platform it creates its game view
    /// and raises ViewCreated with it as the sender.
    /// </summary>
    public class CocosSharpView : Xamarin.Forms.View
    {
        public event EventHandler ViewCreated;
        CCGameView gameView;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Xamarin.Forms.Page page)
            {
                page.Appearing += (sender, e) =>
                {
                    if (gameView == null)
                    {
                        gameView = new CCGameView();
                        ViewCreated?.Invoke(gameView, EventArgs.Empty);
                    }
                };
            }
        }
    }
}
