// Stand-in for the safety controller (a controller of the SC26-2 family, with or without
// Ethernet and display), a device this machine lacks. See README.md, "Stand-ins".
// A console program, run with mono, that plays one controller for the program's communication
// classes: it answers the GaldeNo framing (CALVAVO.GaldeNo.GaldeNoFrame) on TCP, on TLS and on a
// pseudo-terminal that stands for its USB serial port, and keeps what it is sent. With --xm it
// also plays the XM card programmer (CardProgrammer.cs).
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using CALVAVO.Device;

namespace CALVAVO.ControllerStandIn
{
    internal static class Program
    {
        #region Private Members

        private const string USAGE =
            "Usage: mono CALVAVO.ControllerStandIn.exe [--model <ModuleType>] [--address <IP>]\n" +
            "           [--tcp-port <port>] [--tls-port <port>] [--serial <link path>]\n" +
            "           [--xm <card file> --xm-serial <link path>]\n" +
            "  --model     the controller played, a CALVAVO.Device.ModuleType name (default SC26_2de;\n" +
            "              SC26_2, SC26_2d, SC26_2e, SC26_2de; only those with Ethernet listen on TCP/TLS)\n" +
            "  --address   the address listened on (default 127.0.0.1)\n" +
            "  --tcp-port  plain TCP port (default 63752); --tls-port TLS port (default 63753); 0 picks a free one\n" +
            "  --serial    link a pseudo-terminal there as the USB serial port, e.g. /dev/ttyACM90\n" +
            "  --xm        also play the XM card programmer with this card file (in while the file exists),\n" +
            "              its port linked at --xm-serial, e.g. /dev/ttyXM90\n" +
            "On its console (standard input), \"terminal <n> on|off\" switches input terminal n (the\n" +
            "modules' terminals counted from 1) for live mode.\n" +
            "It runs until it is killed (Ctrl+C removes the serial link first).";

        private static readonly object _logLock = new object();

        private static X509Certificate2 LoadCertificate()
        {
            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("CALVAVO.ControllerStandIn.standin.pfx"))
            using (var bytes = new MemoryStream())
            {
                resource.CopyTo(bytes);
                return new X509Certificate2(bytes.ToArray(), string.Empty, X509KeyStorageFlags.Exportable);
            }
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(USAGE);
            return 2;
        }

        #endregion

        #region Public Members

        /// <summary>One line on the console: time, link, what happened.</summary>
        public static void Log(string source, string message)
        {
            lock (_logLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + source + ": " + message);
            }
        }

        public static int Main(string[] args)
        {
            string modelName = "SC26_2de";
            ModuleType model = ModuleType.SC26_2de;
            IPAddress address = IPAddress.Loopback;
            int tcpPort = 63752;
            int tlsPort = 63753;
            string serialPath = null;
            string cardPath = null;
            string cardSerialPath = null;

            for (int index = 0; index < args.Length; index++)
            {
                string option = args[index];
                if (option == "--help" || option == "-h")
                {
                    Console.WriteLine(USAGE);
                    return 0;
                }
                if (index + 1 >= args.Length)
                {
                    return Fail("Missing value for " + option);
                }
                string value = args[++index];
                switch (option)
                {
                    case "--model":
                        if (!Enum.TryParse(value, false, out model) || !Enum.IsDefined(typeof(ModuleType), model))
                        {
                            return Fail("Unknown ModuleType " + value);
                        }
                        modelName = value;
                        break;
                    case "--address":
                        if (!IPAddress.TryParse(value, out address))
                        {
                            return Fail("Not an IP address: " + value);
                        }
                        break;
                    case "--tcp-port":
                        if (!int.TryParse(value, out tcpPort) || tcpPort < 0 || tcpPort > 65535)
                        {
                            return Fail("Not a port: " + value);
                        }
                        break;
                    case "--tls-port":
                        if (!int.TryParse(value, out tlsPort) || tlsPort < 0 || tlsPort > 65535)
                        {
                            return Fail("Not a port: " + value);
                        }
                        break;
                    case "--serial":
                        serialPath = value;
                        break;
                    case "--xm":
                        cardPath = value;
                        break;
                    case "--xm-serial":
                        cardSerialPath = value;
                        break;
                    default:
                        return Fail("Unknown option " + option);
                }
            }

            if ((cardPath == null) != (cardSerialPath == null))
            {
                return Fail("--xm and --xm-serial go together");
            }

            Controller controller;
            try
            {
                controller = new Controller(model);
            }
            catch (ArgumentException e)
            {
                return Fail(e.Message);
            }
            Log("controller", modelName + ": " + controller.Describe());

            try
            {
                if (controller.Descriptor.HasEthernet)
                {
                    int tcp = Links.Listen(controller, address, tcpPort, null);
                    Log("controller", "TCP listening on " + address + ":" + tcp);
                    int tls = Links.Listen(controller, address, tlsPort, LoadCertificate());
                    Log("controller", "TLS listening on " + address + ":" + tls);
                }
                else
                {
                    Log("controller", "no Ethernet on this model: not listening on TCP or TLS");
                }

                if (serialPath != null)
                {
                    var terminal = new PseudoTerminal(serialPath);
                    Console.CancelKeyPress += (sender, e) => terminal.RemoveLink();
                    Links.ServeSerial(controller, terminal, serialPath);
                    Log("controller", "serial port " + serialPath + " -> " + terminal.SlavePath);
                }

                if (cardPath != null)
                {
                    var cardTerminal = new PseudoTerminal(cardSerialPath);
                    Console.CancelKeyPress += (sender, e) => cardTerminal.RemoveLink();
                    new CardProgrammer(cardPath).Serve(cardTerminal);
                    Log("xm", "card programmer " + cardSerialPath + " -> " + cardTerminal.SlavePath + ", card " + Path.GetFullPath(cardPath));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Cannot start: " + e.Message);
                return 1;
            }

            Log("controller", "ready");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                int number;
                if (words.Length == 3 && words[0] == "terminal" && int.TryParse(words[1], out number) && number > 0 && (words[2] == "on" || words[2] == "off"))
                {
                    controller.SetTerminal(number, words[2] == "on");
                    Log("console", "terminal " + number + " " + words[2]);
                }
                else if (words.Length > 0)
                {
                    Log("console", "unknown command; terminal <n> on|off");
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        #endregion
    }
}
