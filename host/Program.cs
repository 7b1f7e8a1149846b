// The start: does the Silverlight plug-in's part for the page. Commands come as lines on standard
// input; the end of input raises Exit and ends.
using System;

namespace StickRun.Host
{
    public static class Program
    {
        public static void Main()
        {
            var host = new GameHost(Console.Out);
            host.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                host.Execute(line);
            }
            host.Stop();
        }
    }
}
