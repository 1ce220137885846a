/*
 * Builds the theme selection screen: a full-screen background, four theme buttons and a volume
 * toggle, all on one layer that is rotated 90 degrees and shifted up by the screen height. Each
 * theme button logs the press and raises its matching public event, so whatever owns the scene
 * decides what happens next. One touch listener maps screen touches into the rotated layer's
 * coordinates, hit-tests the buttons when a touch begins and releases the theme buttons when it
 * ends. Every sprite is configured through properties first, and Init is called only after all of
 * them exist.
 */
using System;
using CocosSharp;
using Xamarin.Forms;
using EasySlots.Helpers;

namespace EasySlots.SlotGame
{
    class MenuScene : CCScene
    {
        /// <summary>
        /// Assign each of these before the scene receives touches, because the button handlers call
        /// Invoke on them directly.
        /// </summary>
        public EventHandler<CCPoint> OnFarmButtonPressed;
        public EventHandler<CCPoint> OnCandyButtonPressed;
        public EventHandler<CCPoint> OnDinosaurButtonPressed;
        public EventHandler<CCPoint> OnFashionButtonPressed;

        /// <summary>
        /// Starts as None and is read and overwritten by the touch-began handler as it tests each
        /// theme's button in turn.
        /// </summary>
        public Themes lastPress;

        public MenuScene(CCGameView gameView)
            : base(gameView)
        {
            lastPress = Themes.None;

            CCLayer layer = new CCLayer();
            AddChild(layer);

            SlotSprite BackGround = new SlotSprite();

            BackGround.Image = ResourceManager.LoadBitmap("EasySlots.Media.UI.Menu.jpg");
            BackGround.Layer = layer;
            BackGround.Position = new CCPoint(50, 50);
            BackGround.Size = new CCSize(100, 100);

            // Farm and Candy sit at x 10 and Dinosaur and Fashion at x 90, with y 75 for the upper
            // pair and 25 for the lower, all sized 20 by 50. Image and Pressed are the same
            // texture, so a press shows no visual change.
            SlotButton FarmButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.Farm.farm_button.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.Farm.farm_button.png"),
                Size = new CCSize(20, 50),
                Position = new CCPoint(10, 75),
                Layer = layer,
                OnPress = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<ILogger>().Log("Farm Clicked");
                    OnFarmButtonPressed.Invoke(sender, eventArgs);
                } };

            SlotButton CandyButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.Candy.candy_button.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.Candy.candy_button.png"),
                Size = new CCSize(20, 50),
                Position = new CCPoint(10, 25),
                Layer = layer,
                OnPress = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<ILogger>().Log("Candy Clicked");
                    OnCandyButtonPressed.Invoke(sender, eventArgs);
                } };

            SlotButton DinosaurButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.Dinosaur.dinosaur_button.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.Dinosaur.dinosaur_button.png"),
                Size = new CCSize(20, 50),
                Position = new CCPoint(90, 75),
                Layer = layer,
                OnPress = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<ILogger>().Log("Dinosaur Clicked");
                    OnDinosaurButtonPressed.Invoke(sender, eventArgs);
                } };

            SlotButton FashionButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.Fashion.fashion_button.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.Fashion.fashion_button.png"),
                Size = new CCSize(20, 50),
                Position = new CCPoint(90, 25),
                Layer = layer,
                OnPress = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<ILogger>().Log("Fashion Clicked");
                    OnFashionButtonPressed.Invoke(sender, eventArgs);
                } };

            // IsPressed starts from Settings.Muted so the icon shows the stored state. As a
            // toggle, each hit flips it, calling OnPress to mute or OnRelease to unmute.
            SlotButton VolumeButton = new SlotButton
            {
                Image = ResourceManager.LoadBitmap("EasySlots.Media.UI.VolumeOn.png"),
                Pressed = ResourceManager.LoadBitmap("EasySlots.Media.UI.VolumeOff.png"),
                Size = new CCSize(10, 16),
                Position = new CCPoint(50, 8),
                Layer = layer,
                OnPress = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<IAudio>().MuteAudio();
                },
                OnRelease = (object sender, CCPoint eventArgs) => {
                    DependencyService.Get<IAudio>().UnMuteAudio();
                },
                IsPressed = Settings.Muted,
                IsToggle = true
            };

            // Init runs after every property is set. SlotButton.Init reapplies IsPressed once its
            // sprite exists, which is what shows the VolumeOff texture when Settings.Muted is
            // true.
            BackGround.Init();
            FarmButton.Init();
            CandyButton.Init();
            DinosaurButton.Init();
            FashionButton.Init();
            VolumeButton.Init();

            // Rotating the layer and lifting it by ScreenHeight lays the menu out sideways across
            // the screen, which is why touch points are built with X and Y swapped.
            layer.Rotation = 90;
            layer.PositionY = App.ScreenHeight;

            AddEventListener(new CCEventListenerTouchOneByOne() {
                IsSwallowTouches = true,
                OnTouchBegan = (CCTouch touch, CCEvent args) => {
                    // Screen Y becomes the layer's X and screen X its Y, both divided by
                    // ScreenScale, before the point is compared with button bounding boxes.
                    var point = new CCPoint(touch.LocationOnScreen.Y / App.ScreenScale, touch.LocationOnScreen.X / App.ScreenScale);
                    DependencyService.Get<ILogger>().Log(string.Format("Clicked point: {0} {1}", point.X, point.Y));

                    // Each block stores its theme before hit-testing, so from the second block on
                    // the condition compares against the previous theme and passes. Only the Farm
                    // test depends on the prior value: it is skipped while lastPress is None, as
                    // on the first touch after construction, and runs on later touches.
                    if (lastPress != Themes.None)
                    {
                        lastPress = Themes.Farm;
                        if (FarmButton.Touch(point)) { return true; }
                    }
                    if (lastPress != Themes.Candy)
                    {
                        lastPress = Themes.Candy;
                        if (CandyButton.Touch(point)) { return true; }
                    }
                    if (lastPress != Themes.Fashion)
                    {
                        lastPress = Themes.Fashion;
                        if (FashionButton.Touch(point)) { return true; }
                    }
                    if (lastPress != Themes.Dinosaur)
                    {
                        lastPress = Themes.Dinosaur;
                        if (DinosaurButton.Touch(point)) { return true; }
                    }
                    // The volume button is tested last, and the handler returns true whether or
                    // not anything was hit, so this listener claims every touch that begins.
                    if (lastPress != Themes.Volume)
                    {
                        lastPress = Themes.Volume;
                        VolumeButton.Touch(point);
                        return true;
                    }
                    return true;
                },
                OnTouchEnded = (CCTouch touch, CCEvent args) =>
                {
                    var point = new CCPoint(touch.LocationOnScreen.Y / App.ScreenScale, touch.LocationOnScreen.X / App.ScreenScale);

                    // Only the four theme buttons are released here; SlotButton.Release would do
                    // nothing for the volume button anyway, since it acts only on non-toggle
                    // buttons.
                    FarmButton?.Release(point);
                    CandyButton?.Release(point);
                    FashionButton?.Release(point);
                    DinosaurButton?.Release(point);
                }
            }, null);
        }
    }
}
