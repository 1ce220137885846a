/*
 * Builds the slot-machine play screen and wires all of its input and display in the constructor.
 * Four layers are stacked for the grid, reels, foreground art and controls. Button callbacks
 * forward to SlotMachine, and the spin-complete callback adds winnings to Settings.Cash and may
 * open the share panel. One touch listener converts screen touches into the rotated scene's
 * coordinates. It sends them to the buttons, or only to the pay table and share panel while either
 * is open. Tick advances the machine and overlays and rewrites the labels from machine state and
 * Settings.Cash.
 */
using System;
using EasySlots.Helpers;
using CocosSharp;
using Xamarin.Forms;

namespace EasySlots.SlotGame
{
	class GameScene : CCScene
	{
        /// <summary>
        /// This is a public delegate field, not an event, so any holder can replace it; the
        /// back-button press raises it at most once per scene because of pressedBack.
        /// </summary>
        public EventHandler<CCPoint> OnBackButtonPressed;

        SlotMachine slotMachine;
        SlotPayTable PayTable;
        SharePanel SharePanel;

        /// <summary>
        /// Set on the first back press and never cleared in this class, so repeated taps cannot
        /// raise OnBackButtonPressed again.
        /// </summary>
        bool pressedBack = false;
        /// <summary>
        /// These labels are fields rather than locals because Tick and the spin-complete callback
        /// rewrite their Text after construction.
        /// </summary>
        SlotSprite Bet;
        SlotSprite Line;
        SlotSprite Win;
        SlotSprite TotalBet;
        SlotSprite CoinBox;

		public GameScene (CCGameView gameView): base (gameView)
		{

	        // The layers are added in this order with default z-order, so each later layer draws
	        // over the earlier ones: reels over the grid, foreground art over the reels, controls
	        // on top.
	        var grid = new CCLayer();
	        var reels = new CCLayer();
	        var foregroundui = new CCLayer();
	        var ui = new CCLayer();	       
            AddChild(grid);
        	AddChild(reels);
        	AddChild(foregroundui);
        	AddChild(ui);

            var MachineGrid = new SlotSprite {
            	Image = ResourceManager.LoadBitmap (SlotTheme.CurrentTheme[Slot.Grid]),
        		Position = new CCPoint(50f, 50f),
                Size = new CCSize(72.7f, 75f),
                Layer = grid
			};

        	// The machine gets the reels layer to draw into. Its callback reports the amount won
        	// after a spin finishes.
        	slotMachine = new SlotMachine(reels) {
                OnSpinComplete = (sender, winAmount) => {
                    // The check covers a callback arriving before Win is assigned further down the
                    // constructor.
                    if(Win != null) Win.Text = winAmount.ToString();
                    Settings.Cash += winAmount;
                    // The share prompt opens only when the win exceeds 100 times the per-line bet.
                    // With Bet 20, a win of 2020 gives 101 and opens it, while 2000 gives exactly
                    // 100 and does not.
                    if(winAmount / slotMachine.Bet > 100) {
                        SharePanel.ShareTitle = "I Can't Believe I Just Won!";
                        SharePanel.ShareMessage = $"I just won {winAmount}.00 on EasySlots; Can you do better?";
                        SharePanel.Open();
                    }
                },
            };

            var ForegroundDisplay = new SlotSprite {
                Image = ResourceManager.LoadBitmap (SlotTheme.CurrentTheme[Slot.Foreground]),
                Position = new CCPoint(50f, 50f),
                Size = new CCSize(100f, 100f),
                Layer = foregroundui
            };

            var BackButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.back_button.png"),
        		Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.back_button_rollover.png"),
                Size = new CCSize(8f,10f),
                Position = new CCPoint(4f,95f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    // Guards against a second press raising the back handler, for example while a
                    // scene change is still under way.
                    if(!pressedBack) {
                        pressedBack = true;
                        OnBackButtonPressed?.Invoke(sender, eventArgs);
                    }
                }
            };

            var AddBetButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.plus_button.png"),
        		Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.plus_button_rollover.png"),
                Size = new CCSize(5f,8f),
                Position = new CCPoint(32.5f,4f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    // Press and release pass true and false, so SlotMachine is told when the
                    // button goes down and when it comes up. OnRelease is reached only through the
                    // Release calls in OnTouchEnded.
                    slotMachine.AddBet(true);
                },
                OnRelease = (sender, eventArgs) => {
                    slotMachine.AddBet(false);
                }
            };

            var AddLineButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.plus_button.png"),
                Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.plus_button_rollover.png"),
                Size = new CCSize(5f,8f),
                Position = new CCPoint(57.5f,4f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    slotMachine.AddLines(true);
                },
                OnRelease = (sender, eventArgs) => {
                    slotMachine.AddLines(false);
                }
            };

            var PayTableButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.paytable_button.png"),
        		Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.paytable_button_rollover.png"),
                Size = new CCSize(20f,8f),
                Position = new CCPoint(50f,95f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    PayTable.Open();
                }
            };

            var RemoveBetButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.minus_button.png"),
             	Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.minus_button_rollover.png"),
                Size = new CCSize(5f,8f),
                Position = new CCPoint(17.5f,4f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    slotMachine.RemoveBet(true);
                },
                OnRelease = (sender, eventArgs) => {
                    slotMachine.RemoveBet(false);
                }
            };

            var RemoveLineButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.minus_button.png"),
        		Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.minus_button_rollover.png"),
                Size = new CCSize(5f,8f),
                Position = new CCPoint(42.5f,4f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    slotMachine.RemoveLines(true);
                },
                OnRelease = (sender, eventArgs) => {
                    slotMachine.RemoveLines(false);
                }
            };

            // IsToggle and IsPressed start this button in the state saved in Settings.Muted.
            // Pressing mutes through the platform audio service, and the release handler unmutes.
            var VolumeButton = new SlotButton {
				Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.VolumeOn.png"),
				Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.VolumeOff.png"),
				Size = new CCSize(10f, 16f),
                Position = new CCPoint(5f,8f),
                IsPressed = Settings.Muted,
                IsToggle = true,
				Layer = ui,
				OnPress = (sender, eventArgs) => {
					DependencyService.Get<IAudio>().MuteAudio();
				},
                OnRelease = (sender, eventArgs) => {
					DependencyService.Get<IAudio>().UnMuteAudio();
                }
			};

            var SpinButton = new SlotButton {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.spin_button.png"),
                Pressed = ResourceManager.LoadBitmap ("EasySlots.Media.UI.spin_button_rollover.png"),
                Size = new CCSize(20f,16f),
                Position = new CCPoint(90f,8f),
                Layer = ui,
                OnPress = (sender, eventArgs) => {
                    // There are three outcomes. If cash covers the full total bet, it spins as
                    // set. If cash is short of the total but at least the line count, the bet is
                    // lowered first. Otherwise the out-of-coins share panel opens and no spin
                    // happens.
                    if(Settings.Cash >= slotMachine.TotalBet) {
                        slotMachine.SpinMachine();
                    } else if(Settings.Cash >= slotMachine.Lines){
                        // Bet drops one step at a time until TotalBet no longer exceeds Cash. The
                        // loop ends only because TotalBet falls as Bet falls.
                        while(Settings.Cash < slotMachine.TotalBet) {
                            slotMachine.Bet--;
                        }
                        slotMachine.SpinMachine();
                    } else {
                        // Only the share title and message are set here; the panel's body text is
                        // the out-of-coins message given when it is built.
                        SharePanel.ShareTitle = "Help Me Keep Going!";
                        SharePanel.ShareMessage = $"Come play on EasySlots and Win Big";
                        SharePanel.Open();
                    }
                }
            };

            // The starting Text values of Bet, Line and TotalBet are overwritten by Tick from the
            // machine's values, so they matter only before the first Tick.
            Bet = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.bet_bar.png"),
                Size = new CCSize(10f,13f),
                Position = new CCPoint(25f,6.5f),
                Layer = ui,
                Text = "20",
                Color = CCColor4B.White,
                HorizontalAlign = CCTextAlignment.Center,
                VerticalAlign = CCVerticalTextAlignment.Center,
                Anchor = CCPoint.AnchorMiddleTop,
            };

            Line = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.lines_bar.png"),
                Size = new CCSize(10f,13f),
                Position = new CCPoint(50f,6.5f),
                Layer = ui,
                Text = "25",
                Color = CCColor4B.White,
                HorizontalAlign = CCTextAlignment.Center,
                VerticalAlign = CCVerticalTextAlignment.Center,
                Anchor = CCPoint.AnchorMiddleTop,
            };

            // TotalBet and Win share one bar image and are stacked at Y 3 and Y 9. Each has a
            // Placeholder caption next to its number.
            TotalBet = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.win_totalbet_bar.png"),
                Size = new CCSize(19f,6f),
                Position = new CCPoint(70.5f,3f),
                Layer = ui,
                Text = "500",
                Placeholder = "BET",
                Color = CCColor4B.White,
                HorizontalAlign = CCTextAlignment.Right,
            };

            Win = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.win_totalbet_bar.png"),
                Size = new CCSize(19f,6f),
                Position = new CCPoint(70.5f,9f),
                Layer = ui,
                Text = "0",
                Placeholder = "WIN",
                Color = CCColor4B.White,
                HorizontalAlign = CCTextAlignment.Right,
            };

            // CoinBox starts with the stored cash. Tick refreshes it whether or not a machine
            // exists.
            CoinBox = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.coin_bar.png"),
                Size = new CCSize(20f,8f),
                Position = new CCPoint(90f,95f),
                Layer = ui,
                Text = Settings.Cash.ToString(),
                Color = CCColor4B.White,
                HorizontalAlign = CCTextAlignment.Right,
                Anchor = CCPoint.AnchorMiddleLeft,
            };


            var TopStrip = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.top_strip.png"),
                Size = new CCSize(100f,10f),
                Position = new CCPoint(50f,95f),
                Layer = foregroundui
            };

            var BottomStrip = new SlotSprite {
                Image = ResourceManager.LoadBitmap ("EasySlots.Media.UI.bottom_strip.png"),
                Size = new CCSize(100f,20f),
                Position = new CCPoint(50f,10f),
                Layer = foregroundui
            };

            // The pay table and share panel are placed at Y 150, outside the 0–100 span every
            // other element uses, until their Open calls run.
            PayTable = new SlotPayTable {
                
                Image = ResourceManager.LoadBitmap (SlotTheme.CurrentTheme[Slot.PayTable]),
                Size = new CCSize(100f,100f),
                Position = new CCPoint(50f,150f),
                Layer = ui
            };

            // The share panel reuses the themed pay-table image as its background. Its Text is
            // fixed here, and callers set only ShareTitle and ShareMessage before Open.
            SharePanel = new SharePanel {
                 Image = ResourceManager.LoadBitmap (SlotTheme.CurrentTheme[Slot.PayTable]),
                Size = new CCSize(100f,100f),
                Position = new CCPoint(50f,150f),
                Layer = ui,
                Text = "Oh No, you're out of coins!\nShare right now with your friends\nto instantly receive a whopping\n30,000 coins; Or wait an hour and\nwe'll throw some coins your way.",
                Color = CCColor4B.Orange,
                HorizontalAlign = CCTextAlignment.Right,
                Anchor = CCPoint.AnchorMiddleLeft,
            };


        	// Init runs only after every sprite is fully configured through its initializer, and
        	// after the pay table and share panel exist for the callbacks above.
        	MachineGrid.Init ();
            ForegroundDisplay.Init ();
            TopStrip.Init();
            BottomStrip.Init();
            BackButton.Init();
            Bet.Init();
            Line.Init();
            TotalBet.Init();
            Win.Init();
            SpinButton.Init();
            AddBetButton.Init();
            AddLineButton.Init();
            PayTableButton.Init();
            RemoveBetButton.Init();
            RemoveLineButton.Init();
        	VolumeButton.Init ();
            CoinBox.Init();
            PayTable.Init();
            SharePanel.Init();

            // The scene is turned 90 degrees and raised by the screen height so the layout lies
            // across the device. The touch handlers swap X and Y to match this.
            Rotation = 90f;
            PositionY = App.ScreenHeight; 
        
			var touchListener = new CCEventListenerTouchOneByOne();

            touchListener.OnTouchBegan = (touch, args) => {
                // Screen X and Y are swapped and divided by ScreenScale to land in scene
                // coordinates. A touch at screen (200, 600) with scale 2 gives the point (300,
                // 100).
                var tp = new CCPoint(touch.LocationOnScreen.Y / App.ScreenScale, touch.LocationOnScreen.X / App.ScreenScale);
                // While either overlay is open, the buttons receive no touches, so the overlays
                // act as modal panels.
                if(!(PayTable.isOpen || SharePanel.isOpen)) {
                    BackButton?.Touch(tp);
                    SpinButton?.Touch(tp);
                    VolumeButton?.Touch(tp);
                    AddBetButton?.Touch(tp);
                    AddLineButton?.Touch(tp);
                    PayTableButton?.Touch(tp);
                    RemoveBetButton?.Touch(tp);
                    RemoveLineButton?.Touch(tp);
                } else {
                    PayTable.Touch(tp);
                    SharePanel.Touch(tp);
                }
                // Returning true claims the touch, which is what lets the one-by-one listener
                // deliver OnTouchEnded for it.
                return true;
            };

            touchListener.OnTouchEnded = (touch, args) => {
                var tp = new CCPoint(touch.LocationOnScreen.Y / App.ScreenScale, touch.LocationOnScreen.X / App.ScreenScale);
                // Back and Volume get no Release call here, so their handlers run only on
                // touch-down.
                SpinButton?.Release(tp);
                AddBetButton?.Release(tp);
                AddLineButton?.Release(tp);
                PayTableButton?.Release(tp);
                RemoveBetButton?.Release(tp);
                RemoveLineButton?.Release(tp);
            };

            AddEventListener (touchListener, null);
		}

		/// <summary>
		/// Tick advances the machine and then copies its Bet, Lines, total bet and the stored Cash
		/// into the labels. The labels therefore show state from this frame and never keep their own copy.
		/// </summary>
		public void Tick(double ElapsedTime) {
			if (slotMachine != null) {
                slotMachine.Tick (ElapsedTime);
                if(Bet != null) Bet.Text = slotMachine.Bet.ToString();
                if(Line != null) Line.Text = slotMachine.Lines.ToString();
                if(TotalBet != null) TotalBet.Text = slotMachine.TotalBet.ToString();
            }
            // Cash is shown even when slotMachine is null, since Settings.Cash is read directly.
            if(CoinBox != null) CoinBox.Text = Settings.Cash.ToString();
            // The overlays are advanced separately from the machine and keep ticking whether they
            // are open or closed.
            PayTable?.Tick(ElapsedTime);
            SharePanel?.Tick(ElapsedTime);
        }
    }
}
