/*
 * Sets up the game's Xamarin.Forms application. It shows the main page, keeps a first-run flag in
 * Settings as the strings "yes" or "no", and tops up cash when the share event reports a non-blank
 * result. It also pauses and resumes sound through the platform's IAudio service.
 */
using EasySlots.Helpers;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EasySlots
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static EventHandler<string> FacebookLogin;

        public static EventHandler<string> FacebookShare;

        static public float ScreenWidth = 1;
        static public float ScreenHeight = 1;
        static public float ScreenScale = 1;

        public bool IsFirstTime
        {
            get
            {
                // Any stored value other than "yes", including an unset one, reads as false.
                return Settings.IsFirstRun == "yes";
            }

            set
            {
                Settings.IsFirstRun = value ? "yes" : "no";
            }
        }

        public App()
        {
            InitializeComponent();

            // A non-blank result with cash under 50 adds 30000, so 20 becomes 30020 and 50 stays
            // 50.
            App.FacebookShare += (s, result) =>
            {
                if (!string.IsNullOrWhiteSpace(result))
                {
                    if (Settings.Cash < 50)
                    {
                        Settings.Cash += 30000;
                    }
                }
            };

            MainPage = new MainPage();
        }

        protected override void OnSleep()
        {
            // Resolves the platform IAudio implementation on each call.
            DependencyService.Get<IAudio>().SleepAudio();
        }

        protected override void OnResume()
        {
            DependencyService.Get<IAudio>().ResumeAudio();
        }
    }
}
