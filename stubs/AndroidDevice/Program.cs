// Stand-in for an Android phone: runs the app and reads typed commands from standard input.
using System;

namespace AndroidDevice
{
    public static class Program
    {
        public static int Main()
        {
            var phone = new Phone(Console.Out);
            phone.Crashed += ex =>
            {
                // As a crash would, an exception that escapes app code ends the app.
                Console.Error.WriteLine("The app crashed: " + ex);
                Environment.Exit(1);
            };
            phone.Start();
            Console.Write(phone.Screen());

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!phone.Execute(line))
                    break;
            }
            phone.Stop();
            return phone.Crash == null ? 0 : 1;
        }
    }
}
