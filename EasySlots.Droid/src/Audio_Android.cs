using Android.App;
using Android.Content;
using Android.Media;
using EasySlots.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(EasySlots.Droid.Audio_Android))]
namespace EasySlots.Droid
{
    /// <summary>
    /// Mutes and unmutes the music stream. The player's choice is kept in Settings.Muted, so
    /// resuming from sleep leaves a muted game muted.
    /// </summary>
    class Audio_Android : IAudio
    {
        AudioManager Manager => (AudioManager)Application.Context.GetSystemService(Context.AudioService);

        void SetMuted(bool muted)
        {
            Manager.AdjustStreamVolume(Stream.Music, muted ? Adjust.Mute : Adjust.Unmute, 0);
        }

        public void MuteAudio()
        {
            Settings.Muted = true;
            SetMuted(true);
        }

        public void UnMuteAudio()
        {
            Settings.Muted = false;
            SetMuted(false);
        }

        public void SleepAudio()
        {
            SetMuted(true);
        }

        public void ResumeAudio()
        {
            SetMuted(Settings.Muted);
        }
    }
}
