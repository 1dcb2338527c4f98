// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using CALVAVO.GaldeNo;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// The controller's links: each reads one request frame, has the controller answer it and
    /// writes the answer, until the link ends.
    /// </summary>
    internal static class Links
    {
        private const int LIVE_PERIOD_MS = 100;

        #region Public Members

        /// <summary>
        /// Listens on the address and port; every connection becomes a link of its own. With a
        /// certificate the links speak TLS (SslStream, the controller as server), else plain TCP.
        /// Returns the port listened on.
        /// </summary>
        public static int Listen(Controller controller, IPAddress address, int port, X509Certificate2 certificate)
        {
            var listener = new TcpListener(address, port);
            listener.Start();
            var thread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        new Thread(() => Serve(controller, client, certificate)) { IsBackground = true }.Start();
                    }
                    catch (SocketException e)
                    {
                        Program.Log("controller", "accept failed: " + e.Message);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Serves the pseudo-terminal for as long as the process runs; a lost link is waited out.</summary>
        public static void ServeSerial(Controller controller, PseudoTerminal terminal, string linkPath)
        {
            var session = new Session(LinkKind.Serial, "serial " + linkPath, () => { });
            controller.Attach(session);
            var thread = new Thread(() =>
            {
                bool connected = false;
                while (true)
                {
                    try
                    {
                        GaldeNoFrame request = GaldeNoFrame.Read(terminal);
                        connected = true;
                        Exchange(controller, session, terminal, request);
                    }
                    catch (EndOfStreamException)
                    {
                        if (connected)
                        {
                            Program.Log(session.Name, "closed by the program");
                            controller.LinkLost(session);
                            connected = false;
                        }
                        Thread.Sleep(100);
                    }
                    catch (InvalidDataException e)
                    {
                        Program.Log(session.Name, "bad frame (" + e.Message + "), input dropped");
                        terminal.DiscardInput();
                        controller.LinkLost(session);
                    }
                    catch (Exception e)
                    {
                        // A broken link, or a fault of the stand-in's own: the link starts over.
                        Program.Log(session.Name, "ended: " + e.GetType().Name + ": " + e.Message);
                        controller.LinkLost(session);
                        connected = false;
                        Thread.Sleep(100);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region Private Members

        private static void Serve(Controller controller, TcpClient client, X509Certificate2 certificate)
        {
            string name = (certificate != null ? "tls " : "tcp ") + client.Client.RemoteEndPoint;
            Stream stream = client.GetStream();
            var session = new Session(certificate != null ? LinkKind.Tls : LinkKind.Tcp, name, () => client.Close());
            try
            {
                if (certificate != null)
                {
                    var ssl = new SslStream(stream, false);
                    stream = ssl;
                    ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                }
                Program.Log(name, "connected");
                controller.Attach(session);
                while (true)
                {
                    GaldeNoFrame request = GaldeNoFrame.Read(stream);
                    Exchange(controller, session, stream, request);
                }
            }
            catch (EndOfStreamException)
            {
                Program.Log(name, "closed");
            }
            catch (InvalidDataException e)
            {
                Program.Log(name, "bad frame (" + e.Message + "), link closed");
            }
            catch (Exception e)
            {
                // A broken link (socket, TLS handshake, closed by a restart), or a fault of the
                // stand-in's own: only this link ends.
                Program.Log(name, "ended: " + e.GetType().Name + ": " + e.Message);
            }
            finally
            {
                controller.Detach(session);
                stream.Dispose();
                client.Close();
            }
        }

        /// <summary>
        /// Answers one request; after the answer to SYSTEM_RESET the controller restarts, after the
        /// answer to live mode's START the link streams state frames.
        /// </summary>
        private static void Exchange(Controller controller, Session session, Stream stream, GaldeNoFrame request)
        {
            if (request.Kind != FrameKind.Request)
            {
                Program.Log(session.Name, "ignored a frame that is not a request");
                return;
            }
            GaldeNoFrame answer = controller.Answer(session, request);
            bool start;
            lock (session)
            {
                GaldeNoFrame.Write(stream, answer);
                start = session.Live && session.LiveStart == null;
                if (start)
                {
                    session.LiveStart = request;
                }
            }
            if (start)
            {
                new Thread(() => Stream(controller, session, stream, request)) { IsBackground = true }.Start();
            }
            if (session.RestartRequested)
            {
                controller.Restart();
            }
        }

        /// <summary>
        /// Live mode: a state frame (an answer to START with its sequence) every LIVE_PERIOD_MS
        /// until END, a new START or the link's end. Frames and answers go out under the session's
        /// lock, so none follows END's answer.
        /// </summary>
        private static void Stream(Controller controller, Session session, Stream stream, GaldeNoFrame start)
        {
            try
            {
                while (true)
                {
                    GaldeNoFrame frame = start.CreateAnswer(ResultCode.Success, controller.LiveState(session));
                    lock (session)
                    {
                        if (session.LiveStart != start)
                        {
                            return;
                        }
                        GaldeNoFrame.Write(stream, frame);
                    }
                    Thread.Sleep(LIVE_PERIOD_MS);
                }
            }
            catch (Exception e)
            {
                Program.Log(session.Name, "live mode ended: " + e.GetType().Name + ": " + e.Message);
            }
        }

        #endregion
    }
}
