// The phone's part and no more: launches EasySlots on the stand-in Android device (stubs/), with
// the first argument as the launch link, then reads the device's input from standard input, a
// line each (see README.md). The log goes to standard output.
using System;
using System.Globalization;
using System.Linq;
using Android;

Phone.Launch(typeof(EasySlots.Droid.MainActivity).Assembly, args.FirstOrDefault());
string line;
while (!Phone.Finished && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case null: break;
        case "tap": Phone.Tap(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)); break;
        case "wait": Phone.Wait(double.Parse(words[1], CultureInfo.InvariantCulture)); break;
        case "back": Phone.Back(); break;
        case "pause": Phone.Pause(); break;
        case "resume": Phone.Resume(); break;
        case "newintent": Phone.NewIntent(words[1]); break;
        case "dialog": Phone.PressDialog(words[1]); break;
        case "share": Phone.Share(words[1] == "ok" ? words[2] : null); break;
        // login TOKEN ID NAME...: the player signs in and grants the app's permission to post.
        case "login": Phone.Login(words[1], new[] { "public_profile", "publish_actions" }, words[2], string.Join(" ", words.Skip(3))); break;
        case "screen": Console.WriteLine(Phone.Screen()); break;
        default: Console.WriteLine("unknown: " + line); break;
    }
}
