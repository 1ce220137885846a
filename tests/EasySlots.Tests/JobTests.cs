/*
 * Runs the app's jobs end to end on the simulated phone. Each test calls Launch from PhoneTest and
 * taps logical points of the rotated game through TapAt. It then checks the captured console log,
 * the text on the screen, settings values, or a service got from DependencyService, which is only
 * filled after Launch. Every test starts from a fresh settings folder, so cash starts at 10000 and
 * the open count at 1, and the tests run one at a time because the phone, console and settings are
 * shared by the whole process.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Media;
using EasySlots.Droid;
using EasySlots.SlotGame;
using Xamarin.Forms;
using Xunit;
using GameSettings = EasySlots.Helpers.Settings;
using DroidSettings = EasySlots.Droid.Helpers.Settings;

namespace EasySlots.Tests
{
    /// <summary>
    /// One test for each job of shared/JOBS.md, started as the phone starts it.
    /// </summary>
    public class JobTests : PhoneTest
    {
        // The menu's first touch skips Farm (MenuScene's lastPress rule), so Candy opens a game.
        static GameScene OpenGame()
        {
            // Launch has to come first, because TapAt and Scene read the running game view; the
            // cast throws InvalidCastException if the tap left the menu in place.
            Launch();
            TapAt(10, 25);
            return (GameScene)Scene;
        }

        [Fact]
        public void Job01_Launch()
        {
            Launch();
            Assert.Contains("Play Services are: Available", log.ToString());
            // The count is 1 only because PhoneTest gives each test an empty settings folder.
            Assert.Equal(1, DroidSettings.AppOpens);
            // Two reads must give the same value, so the identifier stays fixed once it has been
            // read.
            Assert.Equal(DroidSettings.UniqueIdentifier, DroidSettings.UniqueIdentifier);
            Assert.IsType<MainPage>(Xamarin.Forms.Application.Current.MainPage);
            Assert.IsType<MenuScene>(Scene);
            // App.ScreenHeight has to match the phone's pixel height, since game coordinates are
            // scaled against it.
            Assert.Equal(Phone.HeightPixels, App.ScreenHeight);
        }

        [Fact]
        public void Job02_ChooseTheme()
        {
            OpenGame();
            // Tapping Candy makes that theme's image set the current one, compared here by
            // reference.
            Assert.Same(SlotTheme.Images[Themes.Candy], SlotTheme.CurrentTheme);
            Assert.Contains("WIN", Phone.Screen());
        }

        [Fact]
        public void Job03_Spin()
        {
            var game = OpenGame();
            // This point is the spin button; a spin costs bet times lines, 20 × 25 = 500 at the
            // start.
            TapAt(90, 8);
            // Three seconds lets the reels stop, so the win has been paid before cash is read.
            Phone.Wait(3);
            // Win is a private sprite, read through reflection; its text is the amount the last
            // spin paid.
            int win = int.Parse(Field<SlotSprite>(game, "Win").Text);
            // For example, a spin that pays 0 leaves 10000 − 500 + 0 = 9500 coins.
            Assert.Equal(10000 - 500 + win, GameSettings.Cash);
            Assert.Contains((10000 - 500 + win).ToString(), Phone.Screen());
        }

        [Fact]
        public void Job04_BetAndLines()
        {
            OpenGame();
            TapAt(32.5f, 4);
            TapAt(42.5f, 4);
            // A short wait lets one frame draw the new values before the screen is read.
            Phone.Wait(0.1);
            var screen = Phone.Screen().Split('\n');
            // The fourth line, 504, is 21 × 24, so the two taps raised the bet by one and took off
            // one line.
            Assert.Equal(new[] { "21", "24", "BET", "504" }, screen.Take(4));
            // On a screen of scale 2 touches land at twice the points (Candy, then + bet), and the
            // release is halved like the press, so the + bet hold ends.
            Phone.Density = 2;
            Launch();
            // At density 2, (20, 50) is the Candy point (10, 25) doubled.
            TapAt(20, 50);
            // This is the + bet point (32.5, 4) doubled.
            TapAt(65, 8);
            // A whole second with the hold still on would step the bet past 21.
            Phone.Wait(1);
            Assert.Equal("21", Phone.Screen().Split('\n')[0]);
        }

        [Fact]
        public void Job05_PayTable()
        {
            var game = OpenGame();
            // The bottom-centre tap opens the pay table, and four seconds let it slide fully into
            // place.
            TapAt(50, 95);
            Phone.Wait(4);
            TapAt(90, 8);
            // A spin tap is ignored while the pay table is open, so no bet is taken.
            Assert.Equal(10000, GameSettings.Cash);
            // This is the close point near the top of the open panel.
            TapAt(50, 10);
            Phone.Wait(4);
            Assert.False(Field<SlotPayTable>(game, "PayTable").isOpen);
            TapAt(90, 8);
            // Cash is read at once, before the reels stop, so only the 500 stake has left and no
            // win has been added.
            Assert.Equal(9500, GameSettings.Cash);
        }

        [Fact]
        public void Job06_Sound()
        {
            Launch();
            var audio = (AudioManager)Android.App.Application.Context.GetSystemService(Context.AudioService);
            // The mute button sits at the same logical point in the menu.
            TapAt(50, 8);
            Assert.True(GameSettings.Muted);
            Phone.Pause();
            Phone.Resume();
            // While the game is muted, a pause and resume still leaves the music stream muted.
            Assert.True(audio.IsStreamMute(Android.Media.Stream.Music));
            TapAt(50, 8);
            Assert.False(audio.IsStreamMute(Android.Media.Stream.Music));
            Phone.Pause();
            // Even when the game is not muted, pausing mutes the music stream; resuming unmutes it
            // and leaves GameSettings.Muted false.
            Assert.True(audio.IsStreamMute(Android.Media.Stream.Music));
            Phone.Resume();
            Assert.False(audio.IsStreamMute(Android.Media.Stream.Music) || GameSettings.Muted);
        }

        [Fact]
        public void Job07_Back()
        {
            OpenGame();
            // The on-screen back button in the game returns to the menu.
            TapAt(4, 95);
            Assert.IsType<MenuScene>(Scene);
            TapAt(10, 25);
            // The hardware Back key also leaves a game for the menu.
            Phone.Back();
            Assert.IsType<MenuScene>(Scene);
            // Back on the menu does not quit at once; it opens a quit dialog, which the screen
            // shows as "title: buttons".
            Phone.Back();
            Assert.Contains("Quit EasySlots: Quit | Cancel", Phone.Screen().Split('\n'));
            Phone.PressDialog("Cancel");
            // Cancel closes the dialog and keeps the activity running.
            Assert.False(Phone.Finished);
            Phone.Back();
            Phone.PressDialog("Quit");
            Assert.True(Phone.Finished);
        }

        [Fact]
        public void Job08_ShareForCoins()
        {
            OpenGame();
            // Ten coins cannot cover a spin, even after the bet is lowered to fit the cash (see
            // SpinButton_LowersBetToFitCash).
            GameSettings.Cash = 10;
            Assert.DoesNotContain("out of coins", Phone.Screen());
            TapAt(90, 8);
            Phone.Wait(4);
            // The failed spin opens the out-of-coins prompt instead of taking a bet.
            Assert.Contains("out of coins", Phone.Screen());
            // This taps the prompt's share button, which logs the share message.
            TapAt(50, 30);
            Assert.Contains("Come play on EasySlots and Win Big", log.ToString());
            // A null result counts as a cancelled share: it is logged and pays nothing, so cash
            // stays at 10.
            Phone.Share(null);
            Assert.Contains("Canceled", log.ToString());
            Assert.Equal(10, GameSettings.Cash);
            TapAt(50, 30);
            Phone.Share("post-1");
            // A share that returns a post id pays 30000 coins: 10 + 30000 = 30010.
            Assert.Equal(30010, GameSettings.Cash);
        }

        [Fact]
        public void Job09_LinksAndCampaigns()
        {
            // The deferred link is set before Launch so the start-up code can read it; its tourl
            // becomes DeepLinkUrl, in place of the tourl in the launch link.
            Phone.DeferredAppLink = "https://deeplinks.example/?tourl=https://deferred.example/";
            Launch("EasySlots://open?ref=spring&tourl=https://easyslots.example/");
            // A launch link's ref value becomes the campaign, with medium "Deep Link".
            Assert.Equal("Deep Link", DroidSettings.Campaign.Medium);
            Assert.Equal("spring", DroidSettings.Campaign.Campaign);
            Assert.Equal("https://deferred.example/", DroidSettings.DeepLinkUrl);
            // A new intent replaces the activity's Intent, so its query is read from the new link.
            Phone.NewIntent("EasySlots://main?ref=autumn");
            Assert.Equal("autumn", MainActivity.Instance.Intent.Data.GetQueryParameter("ref"));
            // A session result with a ref replaces the link's campaign and sets its own source.
            MainActivity.Instance.InitSessionComplete(new Dictionary<string, object> { { "ref", "branch-1" } });
            Assert.Equal("BranchIO", DroidSettings.Campaign.Source);
            Assert.Equal("branch-1", DroidSettings.Campaign.Campaign);
        }

        [Fact]
        public void Job10_LoginAndProfile()
        {
            Launch();
            string token = null;
            // The handler keeps the token passed to the login event.
            System.EventHandler<string> onLogin = (sender, t) => token = t;
            App.FacebookLogin += onLogin;
            Phone.Login("token-1", new[] { "public_profile" }, "42", "Ann Lee");
            // FacebookLogin is reached through the App type, so the handler is removed to stop it
            // catching logins in later tests.
            App.FacebookLogin -= onLogin;
            Assert.Equal("token-1", token);
            var profile = FacebookServices.GetFacebookProfile();
            // LastName is the last word of the full name given at login.
            Assert.Equal(("42", "Ann Lee", "Lee"), (profile.Id, profile.Name, profile.LastName));
        }

        [Fact]
        public void Job11_AppEvents()
        {
            Launch();
            var facebook = DependencyService.Get<IFacebookHandler>();
            // The map has one scalar and one array for each kind of BundleValue, built through its
            // implicit conversions.
            var bundle = new Dictionary<string, BundleValue> {
                { "sb", (sbyte)-1 }, { "ba", new byte[] { 2, 3 } }, { "c", 'c' }, { "ca", new[] { 'd', 'e' } },
                { "d", 1.5 }, { "da", new[] { 2.5 } }, { "f", 3.5f }, { "fa", new[] { 4.5f } },
                { "i", 7 }, { "ia", new[] { 8, 9 } }, { "l", 10L }, { "la", new[] { 11L } },
                { "s", (short)12 }, { "sa", new short[] { 13 } }, { "str", "x" }, { "stra", new[] { "y", "z" } },
            };
            facebook.SdkAppEvent(EventType.ACTIVATED_APP);
            facebook.SdkAppEvent(EventType.PURCHASED, 4.25);
            facebook.SdkAppEvent(EventType.SEARCHED, bundle);
            // Together these four calls use every overload: event alone, with an amount, with a
            // bundle, and with both.
            facebook.SdkAppEvent(EventType.RATED, 5.75, bundle);
            var text = log.ToString();
            Assert.Contains(EventType.ACTIVATED_APP, text);
            Assert.Contains("4.25", text);
            Assert.Contains("5.75", text);
            foreach (var expected in new[] { "sb=-1", "ba=2,3", "c=c", "ca=d,e", "d=1.5", "da=2.5", "f=3.5", "fa=4.5", "i=7", "ia=8,9", "l=10", "la=11", "s=12", "sa=13", "str=x", "stra=y,z" })
            {
                // Splitting on the text and taking one from the count gives how many times it
                // appears; each pair must appear exactly twice, once for each call with the
                // bundle, and arrays are logged joined by commas.
                Assert.Equal(2, text.Split(expected).Length - 1);
            }
        }

        [Fact]
        public async Task Job12_Http()
        {
            Launch();
            var http = DependencyService.Get<IHttp>();
            using var server = new LoopbackServer();
            var answer = new TaskCompletionSource();
            // While Hold is pending, the server reads each request but does not answer it.
            server.Hold = answer.Task;
            var posting = http.Post(server.Url, new Dictionary<string, string> { { "coins", "5" } });
            var getting = http.Get(server.Url + "json", new Dictionary<string, string> { { "q", "a b" } });
            // Both calls must return unfinished tasks while the server is holding its reply.
            Assert.False(posting.IsCompleted || getting.IsCompleted);
            answer.SetResult();
            var body = await posting;
            // The echo is method, empty query, form body, user agent, then the Referer; the user
            // agent joins its parts with no separators.
            Assert.Equal("POST  coins=5 | Manufacturer: " + Android.OS.Build.Manufacturer + "DeviceName: " + Android.OS.Build.Model + "Version: " + Android.OS.Build.VERSION.Release + " | EasySlots App", body);
            var json = await getting;
            // Get form-encodes the query, turning the space into "+", and the "/json" path makes
            // the server wrap its echo in JSON.
            Assert.Contains("GET ?q=a+b", json.ToString());
            // With no parameters and a plain-text reply, Get gives an empty JSON object.
            Assert.Equal("{}", (await http.Get(server.Url, new Dictionary<string, string>())).ToString());
            // Port 1 refuses the connection, so Post returns its failure text instead of throwing.
            Assert.Equal("{'success': false}", await http.Post("http://127.0.0.1:1/", new Dictionary<string, string>()));
        }

        // Not async: xunit then fails the test on an exception that leaves FirePost's async void.
        [Fact]
        public void Job12_FirePost()
        {
            Launch();
            using var server = new LoopbackServer();
            // The address has no scheme, and this call must not throw out of FirePost.
            DependencyService.Get<IHttp>().FirePost("easyslots.example/stats", new Dictionary<string, string>());
            DependencyService.Get<IHttp>().FirePost(server.Url, new Dictionary<string, string> { { "spin", "1" } });
            // FirePost returns at once; this blocks for up to ten seconds until the server has
            // seen the first request.
            Assert.StartsWith("POST  spin=1 | Manufacturer", server.Received.Task.WaitAsync(System.TimeSpan.FromSeconds(10)).Result);
        }

        [Fact]
        public void Job13_AnalyticsTag()
        {
            Launch();
            DroidSettings.UserId = "user-7";
            DependencyService.Get<IOneSignalHandler>().SendTag("level", "3");
            // The last analytics line in the log is the one written for this tag.
            var line = log.ToString().Split('\n').Last(l => l.Contains("FirebaseAnalytics"));
            Assert.Contains("level", line);
            Assert.Contains("level=3", line);
            // The user id set before SendTag is sent along with the tag's values.
            Assert.Contains("user=user-7", line);
            Assert.Contains("unique=" + DroidSettings.UniqueIdentifier, line);
        }

        [Fact]
        public void Job14_Device()
        {
            Launch();
            var device = DependencyService.Get<IPackageManager>();
            Assert.Equal(Android.OS.Build.Model, device.DeviceName);
            Phone.SystemSettings["device_name"] = "Kitchen Phone";
            // A device_name system setting, when present, is used as the device name in place of
            // the model.
            Assert.Equal("Kitchen Phone", device.DeviceName);
            // The entry is removed so the user agent below is built from the default values.
            Phone.SystemSettings.Remove("device_name");
            Assert.Equal($"Manufacturer: {device.Manufacturer}DeviceName: {device.Model}Version: {device.Version}", device.GetUserAgent());
            // The app's own package is installed, so it is found.
            Assert.True(device.DetectPackage("com.EasySlots.EasySlots"));
            Assert.False(device.DetectPackage("com.example.absent"));
        }

        [Fact]
        public void Job15_Log()
        {
            Launch();
            DependencyService.Get<ILogger>().Log("hello");
            DependencyService.Get<ILogger>().Error("oops");
            // Log and Error write with the D and E priority markers and the EasySlots tag.
            Assert.Contains("D/EasySlots: hello", log.ToString());
            Assert.Contains("E/EasySlots: oops", log.ToString());
        }

        [Fact]
        public void Job16_FirstRunFlag()
        {
            Launch();
            var app = (App)Xamarin.Forms.Application.Current;
            Assert.False(app.IsFirstTime);
            app.IsFirstTime = true;
            // The setter stores "yes" or "no" in IsFirstRun, and the getter reads it back from
            // there.
            Assert.Equal("yes", GameSettings.IsFirstRun);
            Assert.True(app.IsFirstTime);
            app.IsFirstTime = false;
            Assert.Equal("no", GameSettings.IsFirstRun);
        }

        [Fact]
        public void Job17_UrlHelpers()
        {
            // A repeated key keeps its first value, a value stops at its second "=", a bare key
            // gets "", values are percent-decoded, and the trailing "&" adds an empty key.
            var values = StringUtilities.DecodeUrl("https://x.example/p?a=1&a=2&k=x=y&flag&e=%26&t=YQ%3D%3D&");
            Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "k", "x" }, { "flag", "" }, { "e", "&" }, { "t", "YQ==" }, { "", "" } }, values);
            // Text with no "?" is read as a whole query.
            Assert.Equal("b", StringUtilities.DecodeUrl("a=b")["a"]);
            // EncodeUrl form-encodes keys and values (space to "+", "&" to "%26") and joins the
            // pairs with "&".
            Assert.Equal("a+b=c+d&e=%26", StringUtilities.EncodeUrl(new Dictionary<string, string> { { "a b", "c d" }, { "e", "&" } }));
            // DecodeUrl leaves "+" as it is and does not turn it into a space.
            Assert.Equal("c+d", StringUtilities.DecodeUrl("?x=c+d")["x"]);
        }
    }
}
