/*
 * Tests the rules under the jobs: button touch and release, panel sliding, bet and line limits,
 * payline checks, payouts, held shares, BundleValue casts and campaign handling. Most tests call
 * Launch first, so App's screen size and the dependency services are set. Pixels turns percent
 * points into pixels with the same rotated axes TapAt uses, so Touch and Release get the
 * coordinates a real tap would give.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android;
using CocosSharp;
using EasySlots.Droid;
using EasySlots.SlotGame;
using Xamarin.Forms;
using Xunit;
using GameSettings = EasySlots.Helpers.Settings;
using DroidSettings = EasySlots.Droid.Helpers.Settings;

namespace EasySlots.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests : PhoneTest
    {
        /// <summary>
        /// One image shared by every test object, used both as the normal and the pressed picture.
        /// </summary>
        static readonly CCTexture2D Blank = ResourceManager.LoadBitmap("EasySlots.Media.UI.Share.png");
        /// <summary>
        /// For example, with ScreenHeight 2000 and ScreenWidth 1000, Pixels(50, 50) is (1000, 500).
        /// </summary>
        static CCPoint Pixels(float x, float y) => new CCPoint(x * App.ScreenHeight / 100, y * App.ScreenWidth / 100);

        [Fact]
        public void SlotButton_TogglesOnTouch_OnlyMomentaryButtonsRelease()
        {
            Launch();
            int presses = 0, releases = 0;
            // Each button is 10 wide and centred at (50, 50), and every button shares the two
            // counters.
            SlotButton Make(bool toggle)
            {
                var made = new SlotButton { Image = Blank, Pressed = Blank, Size = new CCSize(10, 10), Position = new CCPoint(50, 50), Layer = new CCLayer(),
                    IsToggle = toggle, OnPress = (s, p) => presses++, OnRelease = (s, p) => releases++ };
                made.Init();
                return made;
            }
            var inside = Pixels(50, 50);
            var toggle = Make(true);
            Assert.True(toggle.Touch(inside) && toggle.IsPressed);
            // A toggle ignores Release; only a second touch unpresses it and counts a release,
            // giving (1, 1).
            Assert.False(toggle.Release(inside));
            Assert.True(toggle.Touch(inside));
            Assert.False(toggle.IsPressed);
            Assert.Equal((1, 1), (presses, releases));
            var button = Make(false);
            // (60, 50) lies outside a button 10 wide centred at 50, so the touch is refused.
            Assert.False(button.Touch(Pixels(60, 50)));
            Assert.True(button.Touch(inside) && button.IsPressed);
            // A release away from the button returns false and does not fire OnRelease.
            Assert.False(button.Release(Pixels(50, 60)));
            Assert.True(button.Release(inside));
            Assert.False(button.IsPressed);
            // A momentary button adds one press and one release, bringing the totals to (2, 2).
            Assert.Equal((2, 2), (presses, releases));
        }

        [Fact]
        public void SlotAnimatedPanel_SlidesHalfAUnitATick_CloseButtonOnlyWhenFullyOpen()
        {
            Launch();
            var panel = new SlotPayTable { Image = Blank, Size = new CCSize(100, 100), Position = new CCPoint(50, 150), Layer = new CCLayer() };
            panel.Init();
            Assert.False(panel.isOpen);
            panel.Open();
            // The step is half a unit per tick whatever time is passed: 150 − 199 × 0.5 = 50.5.
            for (int i = 0; i < 199; i++) panel.Tick(1);
            Assert.Equal(50.5f, panel.Position.Y);
            // A touch on the close button is ignored while the panel is still moving; otherwise
            // the next tick would move it back up.
            panel.Touch(Pixels(50, 10.5f));
            panel.Tick(0);
            Assert.Equal(50f, panel.Position.Y);
            Assert.True(panel.isOpen);
            // Opening a panel that is already open leaves it where it is.
            panel.Open();
            panel.Tick(0);
            Assert.Equal(50f, panel.Position.Y);
            panel.Touch(Pixels(50, 10));
            for (int i = 0; i < 199; i++) panel.Tick(0);
            // Closing keeps isOpen true until the panel is home: 50 + 199 × 0.5 = 149.5.
            Assert.True(panel.isOpen);
            for (int i = 0; i < 2; i++) panel.Tick(0);
            // After two more ticks it stops at 150 and does not go past it.
            Assert.Equal(150f, panel.Position.Y);
            Assert.False(panel.isOpen);
        }

        [Fact]
        public void SpinButton_LowersBetToFitCash()
        {
            Launch();
            TapAt(10, 25);
            var machine = Field<SlotMachine>(Scene, "slotMachine");
            GameSettings.Cash = 120;
            TapAt(90, 8);
            // 120 coins over 25 lines fits a bet of 4: 4 × 25 = 100 is spent and 20 remain, read
            // before any win is paid.
            Assert.Equal((4, 20), (machine.Bet, GameSettings.Cash));
        }

        [Fact]
        public void SpinComplete_SharePromptOnlyForWinOverHundredTimesBet()
        {
            Launch();
            TapAt(10, 25);
            var machine = Field<SlotMachine>(Scene, "slotMachine");
            var share = Field<SharePanel>(Scene, "SharePanel");
            // Calling the handler directly pays the win without a spin.
            machine.OnSpinComplete(machine, 2019);
            Assert.False(share.isOpen);
            Assert.Equal(10000 + 2019, GameSettings.Cash);
            machine.OnSpinComplete(machine, 2020);
            // With the starting bet of 20, the prompt appears from 2020, which is 101 times the
            // bet.
            Assert.True(share.isOpen);
            Assert.Equal("I Can't Believe I Just Won!", share.ShareTitle);
            Assert.Contains("2020", Phone.Screen());
        }

        [Fact]
        public void CheckLine_PaysRunsFromTheLeftWithWildsStandingIn()
        {
            Slot[] Line(params Slot[] symbols) => symbols;
            // The leading Wild stands in for Ace, giving a run of four with two wilds; the line
            // number is passed back as given.
            var win = SlotMachine.CheckLine(3, Line(Slot.Wild, Slot.Ace, Slot.Wild, Slot.Ace, Slot.King));
            Assert.Equal((true, 3, Slot.Ace, 4, 2), (win.didWin, win.LineNumber, win.WinType, win.WinCount, win.WildCount));
            win = SlotMachine.CheckLine(0, Line(Slot.Wild, Slot.Wild, Slot.Wild, Slot.Wild, Slot.Wild));
            Assert.Equal((Slot.Wild, 5), (win.WinType, win.WinCount));
            // A King alone on the left is no run, so nothing is paid and the line number is -1.
            win = SlotMachine.CheckLine(1, Line(Slot.King, Slot.Ace, Slot.Ace, Slot.Ace, Slot.Ace));
            Assert.Equal((false, -1), (win.didWin, win.LineNumber));
            win = SlotMachine.CheckLine(2, Line(Slot.Nine, Slot.Wild, Slot.Ten, Slot.Nine, Slot.Nine));
            // Nine and Wild make a run of only two, which does not pay.
            Assert.False(win.didWin);
        }

        [Fact]
        public void SlotMachine_HoldSteps_Bounds_SpinPaysOnlyActiveLinesOnce()
        {
            Launch();
            var machine = new SlotMachine(new CCLayer());
            machine.AddBet(true);
            // Press, 0.2 s held, then release take the bet from 20 to 22; the Tick(1) after
            // release adds nothing.
            machine.Tick(0.2);
            machine.AddBet(false);
            machine.Tick(1);
            Assert.Equal(22, machine.Bet);
            machine.AddLines(true);
            machine.RemoveBet(true);
            machine.RemoveBet(false);
            // Lines were already at the 25 limit, and one step down brings the bet to 21.
            Assert.Equal((21, 25), (machine.Bet, machine.Lines));
            machine.Bet = 1000;
            // Any bet above the limit is clamped to MaxBet.
            Assert.Equal(SlotMachine.MaxBet, machine.Bet);
            machine.Lines = 1;
            machine.Bet = 10;
            var wins = new List<int>();
            machine.OnSpinComplete = (s, win) => wins.Add(win);
            for (int spin = 0; spin < 300; spin++)
            {
                int cash = GameSettings.Cash;
                machine.SpinMachine();
                // A second spin while the reels turn costs nothing, so each loop takes exactly 10
                // coins; 300 spins use at most 3000 of the 10000.
                machine.SpinMachine();
                Assert.Equal(cash - 10, GameSettings.Cash);
                // 130 frames at 1/60 s, about 2.2 s, let the spin finish and report one win.
                for (int frame = 0; frame < 130; frame++) machine.Tick(1.0 / 60);
                Assert.Equal(spin + 1, wins.Count);
                Assert.Equal(machine.Pay(SlotMachine.CheckLine(0, machine.LineSymbols(0))), wins.Last());
                // The test stops at the first spin where all 25 lines would have paid more than
                // was paid, which shows inactive lines are skipped.
                if (Enumerable.Range(0, 25).Sum(line => machine.Pay(SlotMachine.CheckLine(line, machine.LineSymbols(line)))) > wins.Last()) return;
            }
            Assert.Fail("no spin had a win on an inactive line");
        }

        [Fact]
        public void PendingShare_IsSentAfterTheNextLogin()
        {
            Launch();
            // With the share dialog turned off, Share holds the message instead of posting it.
            FacebookHandlerAndroid.CanShowShareDialog = false;
            DependencyService.Get<IFacebookHandler>().Share("held message", "title");
            Assert.DoesNotContain("held message", log.ToString());
            // A login that grants publish permission sends the held message.
            Phone.Login("token-2", new[] { "publish_actions" }, "7", "Bo Ray");
            Assert.Contains("held message", log.ToString());
        }

        [Fact]
        public void BundleValue_CastsAreExact()
        {
            BundleValue value = (sbyte)5;
            Assert.Equal(BundleType.Byte, value.type);
            // The value is kept as a Byte, and a cast to any other type throws.
            Assert.Throws<InvalidCastException>(() => (int)value);
            var bytes = new byte[] { 1 };
            value = bytes;
            // An array is kept by reference, not copied.
            Assert.Same(bytes, (byte[])value);
            Assert.Null((string)default(BundleValue));
            // On a default value, the string cast gives null but the int cast throws.
            Assert.Throws<NullReferenceException>(() => (int)default(BundleValue));
        }

        [Fact]
        public void Campaign_FirstLaunchLinkWins_BranchReplaces()
        {
            Launch("EasySlots://open?ref=first");
            // The second launch shares the same settings folder, and the first link's campaign is
            // kept.
            Launch("EasySlots://open?ref=second");
            Assert.Equal("first", DroidSettings.Campaign.Campaign);
            // Keys other than ref are ignored, and a session ref always replaces the campaign.
            MainActivity.Instance.InitSessionComplete(new Dictionary<string, object> { { "other", 1 }, { "ref", "b" } });
            Assert.Equal("b", DroidSettings.Campaign.Campaign);
            // A null ref value makes InitSessionComplete throw.
            Assert.Throws<NullReferenceException>(() => MainActivity.Instance.InitSessionComplete(new Dictionary<string, object> { { "ref", null } }));
        }
    }
}
