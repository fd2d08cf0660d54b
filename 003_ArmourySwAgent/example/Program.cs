using System;
using ArmourySwAgent;

namespace FanExample
{
    /// <summary>
    /// Hands the XML request in the first argument to Fan, the way a caller does, and prints
    /// whether it was accepted. Example: FanExample.exe "&lt;root&gt;&lt;fan&gt;&lt;speed&gt;1&lt;/speed&gt;&lt;/fan&gt;&lt;/root&gt;"
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            Fan fan = Fan.getInstance();
            FanInfo info = fan.ParseFanXml(args.Length > 0 ? args[0] : "");
            if (info == null)
            {
                Console.WriteLine("malformed request");
                return 2;
            }
            bool accepted = fan.Execute(info);
            Console.WriteLine(accepted ? "accepted" : "refused");
            return accepted ? 0 : 1;
        }
    }
}
