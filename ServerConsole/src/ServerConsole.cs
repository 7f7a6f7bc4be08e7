/*
 * Runs the multiplayer server as a console program. It reads an optional XML console configuration
 * named by the single command-line argument, fills in defaults for anything missing, and requires
 * the server configuration file to exist. It then sets up log4net from the logger configuration
 * file when one is present, starts the Server, and handles single-key commands until quit is
 * confirmed with the admin password. ServerConsoleConfiguration supplies the file paths and the
 * external editor and telnet commands, whose Arguments strings are String.Format templates filled
 * in by the key handlers.
 */
using System;
using System.Diagnostics;
using System.IO;

using log4net;
using Orbiter.Multiplayer;

namespace Orbiter
{
    class ServerConsole
    {
        static void Main(string[] args)
        {
            // Starts from the constructor defaults, server.xml and server.log4net, so running with
            // no argument needs no console configuration file.
            ServerConsoleConfiguration ConsoleConfiguration = new ServerConsoleConfiguration();

            // Zero or one argument is accepted; two or more print usage and exit without starting
            // anything.
            if (args.Length > 1)
            {
                DumpHelp();
                return;
            }

            foreach (String sArg in args)
            {
                switch (sArg.ToLower())
                {
                    case "-h":
                    case "--help":
                        {
                            DumpHelp();
                            return;
                        }

                    default:
                        {
                            // A relative argument is resolved against the executable's base
                            // directory rather than the working directory, so 'my.xml' means the
                            // file next to the program.
                            String sConfPath = Path.IsPathRooted(sArg) ? sArg : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, sArg);

                            if (!File.Exists(sConfPath))
                            {
                                Console.Error.WriteLine("Can't access server console configuration file '" + sArg + "' !");
                                return;
                            }

                            try
                            {
                                System.Xml.Serialization.XmlSerializer oSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ServerConsoleConfiguration));
                                using (FileStream oStream = File.OpenRead(sConfPath))
                                {
                                    // The 'as' cast yields null instead of throwing when the
                                    // result is not a ServerConsoleConfiguration; that case falls
                                    // back to defaults just below.
                                    ConsoleConfiguration = oSerializer.Deserialize(oStream) as ServerConsoleConfiguration;
                                }
                            }
                            catch (Exception oException)
                            {
                                Console.Error.WriteLine("Can't decode server console configuration file!\n\rException occured: " + oException);
                                return;
                            }

                            if (ConsoleConfiguration == null)
                            {
                                ConsoleConfiguration = new ServerConsoleConfiguration();
                            }
                            break;
                        }
                }
            }

            // Child elements missing from the XML stay null after deserialization, so each is
            // replaced by an instance holding its constructor defaults; the key handlers below
            // dereference them without further checks.
            if (ConsoleConfiguration.ServerConfigurationEditor == null)
            {
                ConsoleConfiguration.ServerConfigurationEditor = new ServerConsoleConfigurationServerConfigurationEditor();
            }
            if (ConsoleConfiguration.LoggerConfigurationEditor == null)
            {
                ConsoleConfiguration.LoggerConfigurationEditor = new ServerConsoleConfigurationLoggerConfigurationEditor();
            }
            if (ConsoleConfiguration.TelnetClient == null)
            {
                ConsoleConfiguration.TelnetClient = new ServerConsoleConfigurationTelnetClient();
            }

            // The server configuration is mandatory, and the program exits before starting
            // anything when it is missing.
            if (!File.Exists(ConsoleConfiguration.OMPServerConfiguration))
            {
                Console.Error.WriteLine("Can't access server configuration file '" + ConsoleConfiguration.OMPServerConfiguration + "' !");
                return;
            }

            FileInfo oLoggerConf = null;

            // The logger configuration is optional: a missing file only prints a notice on
            // standard output, and startup continues with oLoggerConf left null.
            if (!File.Exists(ConsoleConfiguration.OMPLoggerConfiguration))
            {
                Console.Out.WriteLine("Can't access logger configuration file '" + ConsoleConfiguration.OMPLoggerConfiguration + "' !");
            }
            else
            {
                oLoggerConf = new FileInfo(ConsoleConfiguration.OMPLoggerConfiguration);
            }

            using (log4net.Appender.AnsiColorForwardingAppender oForwarder = new log4net.Appender.AnsiColorForwardingAppender())
            {
            }

            if (oLoggerConf != null)
            {
                // ConfigureAndWatch reloads the file whenever it changes, so edits made through
                // the 'l' key take effect while the server runs.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(oLoggerConf);
            }
            else
            {
                // Without a logger file, log4net is returned to its unconfigured state, so logging
                // produces no output.
                log4net.LogManager.ResetConfiguration();
            }

            // The server configuration path is handed over as a one-element argument array.
            Server oServer = new Server(new string[] { ConsoleConfiguration.OMPServerConfiguration });

            oServer.Start();
            // catch exception when running under Visual Studio IDE
            ConsoleKey oKey = ConsoleKey.NoName;

            // Only a confirmed quit leaves this loop; the Q handler puts oKey back to NoName when
            // the password is wrong.
            while (oKey != ConsoleKey.Q)
            {
                try
                {
                    // Passing true keeps the pressed key from being echoed to the console.
                    ConsoleKeyInfo oConsoleInfo = Console.ReadKey(true);
                    oKey = oConsoleInfo.Key;
                }
                catch (System.InvalidOperationException)
                {
                    // ReadKey throws InvalidOperationException when input is not an interactive
                    // console, for example when it is redirected; 0 marks that case for the
                    // switch.
                    oKey = 0;
                }

                switch (oKey)
                {
                    case 0:
                        {
                            // Without interactive input, the main thread blocks forever so the
                            // started server keeps running; Stop is not reached on this path.
                            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
                            break;
                        }
                    case ConsoleKey.C:
                        {
                            try
                            {
                                // {0} in the template becomes the absolute path of the server
                                // configuration, so with the defaults notepad is launched on the
                                // full path of server.xml.
                                Process.Start(ConsoleConfiguration.ServerConfigurationEditor.Path, String.Format(ConsoleConfiguration.ServerConfigurationEditor.Arguments
                                    , Path.GetFullPath(ConsoleConfiguration.OMPServerConfiguration)));
                            }
                            catch (System.Exception oException)
                            {
                                Console.Error.WriteLine("Can't start server configuration editor!\n\rException occured: " + oException);
                            }
                            break;
                        }
                    case ConsoleKey.S:
                        {
                            try
                            {
                                // {0} is the TCP port, {1} the IP and {2} the server name, all
                                // read from the running server's configuration; the default
                                // template uses only {0}, so port 1234 gives '-raw -P 1234
                                // localhost'.
                                Process.Start(ConsoleConfiguration.TelnetClient.Path, String.Format(ConsoleConfiguration.TelnetClient.Arguments
                                    , oServer.Configuration.Network.TCP.ToString(), oServer.Configuration.Network.IP, oServer.Configuration.Name));
                            }
                            catch (System.Exception oException)
                            {
                                Console.Error.WriteLine("Can't start telnet client!\n\rException occured: " + oException);
                            }
                            break;
                        }
                    case ConsoleKey.G:
                        {
                            GC.Collect();
                            Console.WriteLine("Collector triggered.\n");

                            break;
                        }
                    case ConsoleKey.K:
                        {
                            // Flips the server's lock flag and reports the new state.
                            oServer.Locked = !oServer.Locked;
                            Console.WriteLine("Server " + (oServer.Locked ? "locked" : "open") + ".\n");

                            break;
                        }
                    case ConsoleKey.L:
                        {
                            try
                            {
                                // Same template scheme as the 'c' key, with {0} set to the
                                // absolute path of the logger configuration file.
                                Process.Start(ConsoleConfiguration.LoggerConfigurationEditor.Path, String.Format(ConsoleConfiguration.LoggerConfigurationEditor.Arguments
                                    , Path.GetFullPath(ConsoleConfiguration.OMPLoggerConfiguration)));
                            }
                            catch (System.Exception oException)
                            {
                                Console.Error.WriteLine("Can't start logger configuration editor!\n\rException occured: " + oException);
                            }
                            break;
                        }
                    case ConsoleKey.Q:
                        {
                            // Logging is switched off while the password is typed so log lines do
                            // not interleave with the prompt, and it is restored afterwards from
                            // the same file when one was loaded.
                            log4net.LogManager.ResetConfiguration();
                            Console.Write("Enter admin password: ");

                            String sPassword = Console.ReadLine();

                            // A wrong password resets oKey so the loop keeps running; a match
                            // leaves Q, which ends the loop.
                            if (sPassword != oServer.Configuration.Password.Admin)
                            {
                                oKey = ConsoleKey.NoName;
                            }

                            if (oLoggerConf != null)
                            {
                                log4net.Config.XmlConfigurator.ConfigureAndWatch(oLoggerConf);
                            }

                            break;
                        }
                    default:
                        {
                            Console.WriteLine("Key '" + oKey + "' not supported! Supported keys:\n"
                                + " c  .. edit configuration file\n"
                                + " g  .. trigger garbage collector\n"
                                + " k  .. lock/unlock server\n"
                                + " l  .. edit log configuration\n"
                                + " s  .. start shell\n"
                                + " q  .. quit server\n");
                            break;
                        }
                }
            }

            // Reached only after the admin password has been confirmed.
            oServer.Stop();

            return;
        }

        private static void DumpHelp()
        {
            // Prints the version, the usage line and the default file and tool choices.
            Console.Out.WriteLine("\n\rOrbiter Multiplayer Project Server Console - " + new Orbiter.Multiplayer.Version());
            Console.Out.WriteLine("Copyright (C) 2007-2008  Friedrich RensaNo");
            Console.Out.WriteLine("\n\rUsage:      ServerConsole <path_to_configuration>" +
                "\n\r\n\rOptions:\n\r"
                + " -h --help  Displays this help and exits.");
            Console.Out.WriteLine("\n\rNotes:\n\r------" +
                "\n\rIf no configuration path is specified, the system looks for:"
                + "\n\r* 'server.xml' in the application directory as server configuration and"
                + "\n\r* 'server.log4net' in the application directory as logger configuration."
                + "\n\rIn addition, puttytel (most reside in the application directory) is used"
                + "\n\ras telnet client and notepad as configuration editor.");
            return;
        }
    }
}
