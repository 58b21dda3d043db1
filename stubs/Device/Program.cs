// Stand-in for the phone (the host's part): the one command that starts the service stand-in, as a
// process of its own as another machine would be, and the app on the stand-in phone, then reads the
// user's input from standard input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Android.OS;
using Service;

namespace Device
{
    public static class Program
    {
        const string Help = @"Inputs, one a line (ID is a view's id name, as the screen shows it):
  tap ID                  tap a view
  type ID TEXT            tap a text field and type TEXT into it
  enter ID                press Enter in a text field
  scroll ID DY            scroll a scroll view down by DY pixels (up when negative)
  drag ID X1 Y1 X2 Y2     drag one finger across a view, in its own pixels
  pinch ID SCALE          pinch two fingers apart (SCALE > 1) or together on a view
  camera FILE             the camera app takes the photo FILE
  gallery FILE            the gallery chooser picks the photo FILE
  cancel                  back out of the camera or the gallery
  dialog BUTTON           press the open dialog's button (Ok)
  back                    the back key
  home                    send the app to the background (Home key)
  resume                  bring the app back
  launch                  end the app and start it again from its icon
  service off|on          stop or start the service stand-in
  wait MS                 wait MS milliseconds
  screen                  show the screen again
  shot FILE               save the screen as a PNG picture
  quit";

        /// <summary>Arguments: [--root FOLDER] (default phone-data): the phone's storage and the service's data.</summary>
        public static void Main(string[] args)
        {
            string root = "phone-data";
            for (int i = 0; i + 1 < args.Length; i += 2) { if (args[i] == "--root") { root = args[i + 1]; } }

            // File names the user gives are taken from where the phone was started.
            string here = System.Environment.CurrentDirectory;
            string serviceData = Path.GetFullPath(Path.Combine(root, "service"));
            Phone phone = new Phone(Path.Combine(root, "phone"), typeof(EldaVio.Resource).Assembly);
            string serviceUrl = ServiceStandIn.BundledServiceUrl(Path.Combine(Android.Runtime.StandIn.AppDirectory, "appSettings.xml"));
            // The service's process ends with the phone, however the phone ends (Ctrl+C reaches both).
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopService();
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => StopService();
            using PosixSignalRegistration terminated = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => StopService());
            using PosixSignalRegistration hungUp = PosixSignalRegistration.Create(PosixSignal.SIGHUP, context => StopService());
            StartService(serviceUrl, serviceData);

            Console.WriteLine("Phone storage: " + phone.Root + "; service data: " + serviceData);
            Console.WriteLine(Help);
            phone.Launch();
            phone.Settle(1500);
            Console.Write(phone.Screen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2);
                if (words[0] == "" || words[0].StartsWith("#")) { continue; }
                string rest = words.Length > 1 ? words[1].Trim() : "";
                string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Console.WriteLine("> " + line.Trim());
                bool done = true;
                try
                {
                    switch (words[0])
                    {
                        case "tap": done = phone.Tap(rest); break;
                        case "type": done = phone.Type(parts[0], rest.Substring(parts[0].Length).Trim()); break;
                        case "enter": done = phone.Enter(rest); break;
                        case "scroll": done = phone.Scroll(parts[0], int.Parse(parts[1])); break;
                        case "drag": done = phone.Drag(parts[0], F(parts[1]), F(parts[2]), F(parts[3]), F(parts[4])); break;
                        case "pinch": done = phone.Pinch(parts[0], F(parts[1])); break;
                        case "camera": done = phone.Camera(Path.Combine(here, rest)); break;
                        case "gallery": done = phone.Gallery(Path.Combine(here, rest)); break;
                        case "cancel": done = phone.Cancel(); break;
                        case "dialog": done = phone.PressDialog(rest); break;
                        case "back": phone.Back(); break;
                        case "home": phone.Home(); break;
                        case "resume": phone.Resume(); break;
                        case "launch": phone.Close(); phone.Launch(); break;
                        case "service":
                            if (rest == "off") { StopService(); }
                            else if (rest == "on" && service == null) { StartService(serviceUrl, serviceData); }
                            break;
                        case "wait": Thread.Sleep(int.Parse(rest)); break;
                        case "screen": break;
                        case "shot": phone.Shot(Path.Combine(here, rest)); Console.WriteLine("Saved " + Path.Combine(here, rest)); break;
                        case "quit": phone.Close(); return;
                        default: Console.WriteLine(Help); continue;
                    }
                }
                catch (Exception ex) when (ex is IndexOutOfRangeException || ex is FormatException || ex is IOException || ex is Android.Content.Res.Resources.NotFoundException)
                {
                    Console.WriteLine("Cannot do that: " + ex.Message);
                    continue;
                }
                if (!done) { Console.WriteLine("Nothing happens."); }
                phone.Settle(1500);
                foreach (Exception crash in Looper.MainLooper.Crashes) { Console.WriteLine("The app stopped: " + crash.Message); }
                Looper.MainLooper.Crashes.Clear();
                Console.Write(phone.Screen());
            }
            phone.Close();
        }

        static float F(string value) { return float.Parse(value, CultureInfo.InvariantCulture); }

        static Process service;

        /// <summary>Starts stubs/Service with the URL and data folder, and waits until it listens: the app asks for a token at once.</summary>
        static void StartService(string url, string data)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Service")) { RedirectStandardOutput = true };
            start.ArgumentList.Add("--url");
            start.ArgumentList.Add(url);
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(data);
            service = Process.Start(start);
            string listening = service.StandardOutput.ReadLine();
            if (listening != null) { Console.WriteLine(listening); return; }
            service.WaitForExit();
            service = null;
            Console.WriteLine("The service stand-in could not start at " + url);
        }

        static void StopService()
        {
            Process running = Interlocked.Exchange(ref service, null);
            if (running == null) { return; }
            running.Kill();
            running.WaitForExit();
        }
    }
}
