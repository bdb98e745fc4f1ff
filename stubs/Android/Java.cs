// Stand-in for the Java and Android.OS / Android.Util / Android.Runtime parts of Mono.Android
// that the app calls; plain .NET, no Java VM behind it.
using System;
using System.IO;

namespace Java.Lang
{
    /// <summary>Root of the stand-in's platform objects, as Java.Lang.Object is in Xamarin.</summary>
    public class Object
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath { get; }
    }
}

namespace Java.Util
{
    public enum CalendarField { Year, Month, Date, HourOfDay, Minute }

    /// <summary>Local wall-clock calendar; Month is 0-based as in Java.</summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime time = DateTime.Now;
        public static Calendar Instance => new Calendar();

        public void Set(CalendarField field, int value)
        {
            var t = time;
            switch (field)
            {
                case CalendarField.Year: time = t.AddYears(value - t.Year); break;
                case CalendarField.Month: time = t.AddMonths(value + 1 - t.Month); break;
                case CalendarField.Date: time = t.AddDays(value - t.Day); break;
                case CalendarField.HourOfDay: time = t.AddHours(value - t.Hour); break;
                case CalendarField.Minute: time = t.AddMinutes(value - t.Minute); break;
            }
        }

        public long TimeInMillis => new DateTimeOffset(time).ToUnixTimeMilliseconds();
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public class OperationCanceledException : System.Exception
    {
    }

    /// <summary>The data folder is the device's storage folder.</summary>
    public static class Environment
    {
        public static Java.IO.File DataDirectory => new Java.IO.File(Android.Host.Device.Current.Storage);
    }
}

namespace Android.Util
{
    /// <summary>Prints to standard error, so the device's screen on standard output stays readable.</summary>
    public static class Log
    {
        public static int Info(string tag, string msg) { Console.Error.WriteLine("I/" + tag + ": " + msg); return 0; }
        public static int Error(string tag, string msg) { Console.Error.WriteLine("E/" + tag + ": " + msg); return 0; }
    }
}

namespace Android.Runtime
{
    /// <summary>Names the app's generated Resource class, which the stand-in reads ids from.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}
