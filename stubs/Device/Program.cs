// Stand-in for the phone (a device can't be had here): it does Android's part and no more. It
// launches an activity of the app and then reads one command a line from standard input,
// printing the screen after each:
//   tap <target>            a dialog button, a tab, "menu", "<back", or an element by x:Name/id/text
//                           ("up" is the action bar's; "X#2" the second X; "X@right" its right edge)
//   hold <target>           a long press on a list row of a native screen
//   type <target> = <text>  into an entry (then Done)
//   pick <target> = <item>  in a picker (a date as yyyy-MM-dd)
//   back | scroll [<list>] | scan <code> | wait <seconds> | screen | quit
//   push <key>=<value>;...  a push message reaches the app
//   notification <text>     tap a notification in the tray
//   launch <activity> [<extra>=<value>]   e.g. launch SplashActivity pushNotification={...}
// Start: QUAVORO_API_BASE_URL=http://127.0.0.1:5080/v1/ dotnet run --project stubs/Device -- SplashActivity
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidHost;

namespace QuavoRo.Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The app's assembly is loaded so its activities can be found by name.
            typeof(QuavoRo.App).Assembly.GetTypes();
            Phone.Start();
            Phone.Launch(args.Length > 0 ? args[0] : "SplashActivity");
            Console.Write(Phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                string Left() => rest.Contains(" =") ? rest.Substring(0, rest.IndexOf(" =")).Trim() : rest;
                string Right() => rest.Contains(" =") ? rest.Substring(rest.IndexOf(" =") + 2).TrimStart() : "";
                Console.WriteLine("> " + line);
                try
                {
                    switch (command)
                    {
                        case "quit":
                            return 0;
                        case "tap":
                            Phone.Tap(rest);
                            break;
                        case "hold":
                            Phone.Hold(rest);
                            break;
                        case "type":
                            Phone.Type(Left(), Right());
                            break;
                        case "pick":
                            Phone.Pick(Left(), Right());
                            break;
                        case "back":
                            Phone.Back();
                            break;
                        case "scroll":
                            Phone.Scroll(rest);
                            break;
                        case "scan":
                            Phone.Scan(rest);
                            break;
                        case "wait":
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest.Length == 0 ? "1" : rest, System.Globalization.CultureInfo.InvariantCulture)));
                            Phone.WaitIdle();
                            break;
                        case "push":
                            Phone.Push(rest.Split(';').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0].Trim(), p => p.Length > 1 ? p[1] : ""));
                            break;
                        case "notification":
                            Phone.TapNotification(rest);
                            break;
                        case "launch":
                            var parts = rest.Split(new[] { ' ' }, 2);
                            var extras = parts.Length > 1 && parts[1].Contains('=') ? new Dictionary<string, string> { [parts[1].Substring(0, parts[1].IndexOf('='))] = parts[1].Substring(parts[1].IndexOf('=') + 1) } : null;
                            Phone.Launch(parts[0], extras);
                            break;
                        case "screen":
                            break;
                        default:
                            Console.WriteLine("unknown command: " + command);
                            continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("! " + e.Message.Split('\n')[0]);
                }
                Console.Write(Phone.Screen());
            }
            return 0;
        }
    }
}
