// Stand-in for the XM card programmer (the USB device that reads and writes the controller's XM
// memory card), a device this machine lacks. See README.md, "Stand-ins".
// The card is a file: it is plugged in while the file exists (move the file away to pull the card,
// back to plug it in; an empty file is a blank card). The programmer answers the XM_ services of
// the framing (see 006 XMPDevice.cs) on its own pseudo-terminal, linked where the program's
// XMMonitor looks (/dev/ttyXM*).
using System;
using System.IO;
using System.Threading;
using CALVAVO.Device;
using CALVAVO.GaldeNo;

namespace CALVAVO.ControllerStandIn
{
    internal class CardProgrammer
    {
        /// <summary>Bytes a card holds; a shorter file reads as zeros past its end.</summary>
        public const int CAPACITY = 65536;

        private readonly string _cardPath;

        public CardProgrammer(string cardPath)
        {
            _cardPath = Path.GetFullPath(cardPath);
        }

        /// <summary>Answers on the pseudo-terminal for as long as the process runs.</summary>
        public void Serve(PseudoTerminal terminal)
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        GaldeNoFrame request = GaldeNoFrame.Read(terminal);
                        GaldeNoFrame.Write(terminal, Answer(request));
                    }
                    catch (InvalidDataException)
                    {
                        terminal.DiscardInput();
                    }
                    catch (Exception)
                    {
                        // No program has the port open, or the link broke: wait for the next.
                        Thread.Sleep(100);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private GaldeNoFrame Answer(GaldeNoFrame request)
        {
            bool plugged = File.Exists(_cardPath);
            if (request.ServiceType == ServiceType.XM_STATUS_READ)
            {
                return request.CreateAnswer(ResultCode.Success, new GaldeNoWriter().Bool(plugged).UInt32(CAPACITY).ToArray());
            }

            var reader = new GaldeNoReader(request.Payload);
            var writer = new GaldeNoWriter();
            ResultCode result = ResultCode.Success;
            try
            {
                byte[] card = plugged ? File.ReadAllBytes(_cardPath) : null;
                if (card != null)
                {
                    Array.Resize(ref card, CAPACITY);
                }
                switch (request.ServiceType)
                {
                    case ServiceType.XM_MEMORY_READ:
                    case ServiceType.XM_MEMORY_WRITE:
                        uint offset = reader.UInt32();
                        uint length = reader.UInt32();
                        if (card == null)
                        {
                            result = ResultCode.GeneralError;
                        }
                        else if ((ulong)offset + length > CAPACITY)
                        {
                            result = ResultCode.IllegalParameter;
                        }
                        else if (request.ServiceType == ServiceType.XM_MEMORY_READ)
                        {
                            var bytes = new byte[length];
                            Array.Copy(card, offset, bytes, 0, length);
                            writer.Bytes(bytes);
                        }
                        else if (card[0] == 1)
                        {
                            result = ResultCode.AccessDenied;
                        }
                        else
                        {
                            reader.Bytes((int)length).CopyTo(card, offset);
                            File.WriteAllBytes(_cardPath, card);
                        }
                        break;
                    case ServiceType.XM_LOCK_WRITE:
                        if (card == null)
                        {
                            result = ResultCode.GeneralError;
                            break;
                        }
                        card[0] = (byte)(reader.Bool() ? 1 : 0);
                        File.WriteAllBytes(_cardPath, card);
                        break;
                    default:
                        result = ResultCode.UnknownService;
                        break;
                }
            }
            catch (EndOfStreamException)
            {
                result = ResultCode.IllegalDataValue;
            }
            catch (IOException)
            {
                // The card was pulled on the way.
                result = ResultCode.GeneralError;
            }
            Program.Log("xm", request.ServiceType + " -> " + result + (plugged ? string.Empty : " (no card)"));
            return request.CreateAnswer(result, writer.ToArray());
        }
    }
}
