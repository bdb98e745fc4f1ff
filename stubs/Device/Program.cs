// Stand-in for the host's part of an Android device: installs nothing, just launches the app's main
// activity on the stand-in platform and reads one command a line from standard input.
// Usage: dotnet run --project stubs/Device [-- STORAGE_FOLDER]   (network through http_proxy)
// Commands: page N | tap ID | item ID N | menu | menu N | pick N | ok | date YYYY-MM-DD | alarms |
//           fire | pause | resume | quit
using System;
using Android.Host;

var device = new Device(args.Length > 0 ? args[0] : "device-storage");
device.Launch(typeof(EvsaLin.MainActivity).Assembly);
Console.Write(device.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
        continue;
    try
    {
        Console.Write(device.Do(line));
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e.Message);
    }
    if (line.Trim() == "quit")
        break;
}
