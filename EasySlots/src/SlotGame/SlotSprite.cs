/*
 * Keeps a sprite's settings in fields and mirrors each change onto its CocosSharp nodes once Init
 * has made them; before Init the setters only store values. Logical X scales by App.ScreenHeight
 * and Y by App.ScreenWidth, so 50,50 is the middle of the rotated screen.
 */
using CocosSharp;

namespace EasySlots.SlotGame
{
    /// <summary>
    /// An image and an optional text placed in logical units (0 to 100 on each axis of the
    /// rotated screen). Properties are set first; Init builds the nodes on Layer.
    /// </summary>
    class SlotSprite
    {
        protected CCSprite sprite;
        protected CCPoint _position;
        CCTexture2D image;
        CCSize size;
        string text;
        CCLabel label, placeholder;

        public CCNode Layer { get; set; }
        public CCColor4B Color { get; set; } = CCColor4B.White;
        public CCTextAlignment HorizontalAlign { get; set; } = CCTextAlignment.Center;
        public CCVerticalTextAlignment VerticalAlign { get; set; } = CCVerticalTextAlignment.Center;
        public CCPoint Anchor { get; set; } = CCPoint.AnchorMiddle;
        /// <summary>A fixed second label, such as "BET" or "WIN".</summary>
        public string Placeholder { get; set; }

        public CCTexture2D Image
        {
            get { return image; }
            set
            {
                image = value;
                // Before Init there is no sprite, and the stored texture is used when Init creates
                // one; afterwards the texture is swapped in place, keeping the sprite's current
                // texture rectangle.
                sprite?.ReplaceTexture(value, sprite.TextureRectInPixels);
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (label != null) label.Text = value;
            }
        }

        //Rotated 90 degrees clockwise Logical Coordinates
        public virtual CCPoint Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // Example: with ScreenHeight 1200 and ScreenWidth 700, logical 50,50 becomes pixel
                // 600,350.
                var pixels = new CCPoint(value.X * (App.ScreenHeight / 100), value.Y * (App.ScreenWidth / 100));
                if (sprite != null) sprite.Position = pixels;
                if (label != null) label.Position = pixels;
                if (placeholder != null) placeholder.Position = pixels;
            }
        }

        public CCSize Size
        {
            get { return size; }
            set
            {
                size = value;
                if (sprite != null)
                {
                    // Scale is the wanted pixel size over the texture's own; a width of 10 units
                    // at ScreenHeight 1200 wants 120 pixels, so a 240-pixel-wide image gets ScaleX
                    // 0.5.
                    sprite.ScaleX = value.Width * (App.ScreenHeight / 100) / Image.ContentSizeInPixels.Width;
                    sprite.ScaleY = value.Height * (App.ScreenWidth / 100) / Image.ContentSizeInPixels.Height;
                }
            }
        }

        public virtual void Init()
        {
            if (Image != null)
            {
                sprite = new CCSprite(Image);
                Layer.AddChild(sprite);
            }
            if (Placeholder != null)
            {
                // The placeholder label is always left-aligned, whatever HorizontalAlign holds.
                placeholder = AddLabel(Placeholder, CCTextAlignment.Left);
            }
            if (Text != null)
            {
                label = AddLabel(Text, HorizontalAlign);
            }
            // Reassigning runs both setters now that the nodes exist, placing and scaling them
            // from the values stored before Init.
            Position = Position;
            Size = Size;
        }

        CCLabel AddLabel(string value, CCTextAlignment alignment)
        {
            // Color, VerticalAlign and Anchor are read only here, so changing them after Init
            // leaves existing labels as they are.
            var newLabel = new CCLabel(value)
            {
                Color = Color,
                HorizontalAlignment = alignment,
                VerticalAlignment = VerticalAlign,
                AnchorPoint = Anchor
            };
            Layer.AddChild(newLabel);
            return newLabel;
        }
    }
}
