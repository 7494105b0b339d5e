/*
 * Runs a deck through IOper: opens the file named by the first argument, prints its JSON info,
 * extracts slides 1 to that info's count into the second argument's folder, then closes.
 */
using System;

using log4net.Config;

using Newtonsoft.Json.Linq;

using PptExtract;

namespace Example
{
    public class Program
    {
        // Usage: Example.exe DECK OUTPUT_DIR
        [STAThread]
        public static void Main(string[] args)
        {
            // Sends log4net output to the console.
            BasicConfigurator.Configure();

            IOper oper = new ExtractOper();
            Console.WriteLine("Open: " + oper.Open(args[0]));
            string info = oper.Info();
            Console.WriteLine(info);

            int count = JObject.Parse(info).Value<int>("count");
            for (int slideNo = 1; slideNo <= count; slideNo++)
            {
                Console.WriteLine(oper.Extract(slideNo, args[1]));
            }
            oper.Close();
        }
    }
}
