/*
 * Main takes one weeb.tv channel address and reads the account, quality and debug settings into
 * Module2's static fields before any request is made. It then chains Module2 calls: the address
 * gives a channel id, the id gives a parameter string, and the ticket and RTMP address are both
 * read from that same string. Each result passes through Failed, which ends the run at the first
 * error text. BufferSize is printed after get_rtmp, which the tests show sets it.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

namespace ConsoleApplication1
{
    internal static class Module1
    {

        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: ConsoleApplication1 http://weeb.tv/channel/<name>");
                return;
            }

            Module2.WeebUser = Module2.getINI("WeebUser");
            Module2.WeebPass = Module2.getINI("WeebPass");
            Module2.SetQuality = Module2.getINI("Quality");
            Module2.debugg = Conversions.ToByte(Module2.getINI("Debug"));

            string cid = Conversions.ToString(Module2.get_cid(args[0]));
            if (Failed(cid))
            {
                return;
            }

            string param = Conversions.ToString(Module2.get_param(cid));
            if (Failed(param))
            {
                return;
            }

            string ticket = Conversions.ToString(Module2.get_ticket(param));
            if (Failed(ticket))
            {
                return;
            }

            string rtmp = Conversions.ToString(Module2.get_rtmp(param));
            if (Failed(rtmp))
            {
                return;
            }

            Console.WriteLine("RTMP = " + rtmp);
            Console.WriteLine("Ticket = " + ticket);
            Console.WriteLine("BufferSize = " + Module2.BufferSize);
        }

        // Prints Module2's error texts
        private static bool Failed(string answer)
        {
            // Both spellings are needed: the tests show "Connection Error" from get_rtmp when a
            // buffer key is missing and "Connection error" from get_ticket when the login is
            // refused.
            if (answer == "Get CID error" || answer == "Connection Error" || answer == "Connection error")
            {
                Console.WriteLine(answer);
                return true;
            }
            return false;
        }
    }
}
