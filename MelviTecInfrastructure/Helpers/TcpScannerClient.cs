/*
 * Keeps a TCP connection to the local scanning service on the loopback address and exchanges
 * framed messages with it. ConnectToServer connects on a background task and starts a chain of
 * asynchronous reads. ReadCallback first fills a five-byte header, then a payload of the length
 * that header gives. It raises MessageReceivedEvent with the payload as UTF-8 text and queues the
 * next header read. SendMessage writes the same frame format. ShutDown, called by the owner or
 * after a failed or empty read, closes the socket and stops any later ConnectToServer call from
 * connecting.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using MelviTec.Infrastructure.Enums;
using MelviTec.Infrastructure.EventArgs;

namespace MelviTec.Infrastructure.Helpers
{
    #region CLIENT TCP

    //Clasa pentru canal TCP
    public class TcpScannerClient
    {
        private readonly ILogger logger;

        //! Client socket handler
        private Socket serverConnectionSocket;

        //for when a new Message is received
        public event EventHandler<MessageReceivedEventArgs> MessageReceivedEvent;

        //when connected
        public event EventHandler ConnectedEvent;

        /// <summary>
        /// Raised on the connect task when connecting or starting the first read throws, after the
        /// socket has been disposed.
        /// </summary>
        public event EventHandler ConnectErrorEvent;

        /// <summary>
        /// One receive buffer, which is a header while type is still Unknown and a payload of that
        /// type otherwise; bufferPos counts the bytes filled so far, so a frame split over several
        /// receives is completed in place.
        /// </summary>
        private class Packet
        {
            /// <summary>
            /// One type byte followed by a four-byte payload length.
            /// </summary>
            public readonly static int HeaderSize = 5;

            public byte[] buffer;
            public int bufferPos = 0;
            public PacketType type = PacketType.Unknown;
            public Guid UserId { get; set; }

            public Packet(int size)
            {
                this.buffer = new byte[size];
            }

            public void Dispose()
            {
                buffer = null;
            }

            /// <summary>
            /// Maps the header's first byte to a PacketType, or to Unknown when no member has that
            /// value.
            /// </summary>
            public static PacketType getMessageType(int val)
            {
                foreach (PacketType t in Enum.GetValues(typeof(PacketType)).Cast<PacketType>())
                {
                    if (val == (int)t) return t; // out of bounds causes exceptions.
                }
                return PacketType.Unknown;
            }
        }

        //! Tine false pana se opreste aplicatia
        private bool shutDownClient = false;

        public TcpScannerClient(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// True only while a socket exists and reports itself connected; ShutDown sets the socket
        /// to null.
        /// </summary>
        public bool Connected
        {
            get
            {
                if (serverConnectionSocket == null)
                    return false;

                if (!serverConnectionSocket.Connected)
                    return false;

                return true;
            }
        }

        //! Conectare la server
        public void ConnectToServer()
        {
            // Once ShutDown has run, this flag stays set, so the client cannot connect again.
            if (shutDownClient)
                return;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Loopback port of the local scanning service: 7575, or the setting TwainScanServer__Port
                    // (environment), which the scan server it starts reads too.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Loopback, int.TryParse(Environment.GetEnvironmentVariable("TwainScanServer__Port"), out var port) ? port : 7575);

                    // A refused connect is tried again for about two seconds, as Windows does on loopback,
                    // so a scan server that was just started has the time to listen.
                    for (var attempt = 1; ; attempt++)
                    {
                        serverConnectionSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        try
                        {
                            //conectare sincrona
                            serverConnectionSocket.Connect(endPoint);
                            break;
                        }
                        catch (SocketException exception) when (exception.SocketErrorCode == SocketError.ConnectionRefused && attempt < 20)
                        {
                            serverConnectionSocket.Dispose();
                            Thread.Sleep(100);
                        }
                    }

                    //asteapta primele date
                    Packet bufferServerHeader = new Packet(Packet.HeaderSize);
                    // Starts the read chain with a header read; ReadCallback queues every read
                    // after this one.
                    serverConnectionSocket.BeginReceive(bufferServerHeader.buffer, 0, Packet.HeaderSize, SocketFlags.None, new AsyncCallback(ReadCallback), bufferServerHeader);

                    //anunta ui-ul ca e conectat
                    ConnectedEvent?.Invoke(this, System.EventArgs.Empty);
                    logger.LogDebug("Client Connected");
                }
                catch (Exception ex)
                {
                    logger.LogDebug("Scanner connection error " + ex.StackTrace + " " + ex.Message);
                    serverConnectionSocket?.Dispose();
                    ConnectErrorEvent?.Invoke(this, System.EventArgs.Empty);
                }
            });
        }

        //! Inchid conexiunea clientului
        public void ShutDown()
        {
            logger.LogDebug("Client shutDown");

            // Shutdown and Close run only on a connected socket; the reference is cleared either
            // way.
            if (serverConnectionSocket != null && serverConnectionSocket.Connected)
            {
                serverConnectionSocket.Shutdown(SocketShutdown.Both);
                serverConnectionSocket.Close();
            }
            shutDownClient = true;
            serverConnectionSocket = null;
        }

        #region Reader Functions

        //! Functia asincrona pentru buffer-ul in care stocheaza tot ce primeste de la server (TotemService)
        public void ReadCallback(IAsyncResult ar)
        {
            Packet bufferPacket = (Packet)ar.AsyncState;

            // The socket may have been shut down while this read was pending; the packet is then
            // dropped.
            if (serverConnectionSocket == null || !serverConnectionSocket.Connected)
            {
                return;
            }
            {
                SocketError socketError;
                int read = serverConnectionSocket.EndReceive(ar, out socketError);
                // A socket error is handled like a closed connection: it counts as zero bytes and
                // leads to ShutDown.
                if (socketError != SocketError.Success)
                {
                    read = 0;
                }
                // A short read is kept and the rest is requested: a header read of 3 bytes sets
                // bufferPos to 3 and asks for the remaining 2, and when those 2 arrive, 2 + 3
                // equals the 5-byte length, so the packet is complete.
                if (read == 0)
                {
                    ShutDown();
                }
                else if (read + bufferPacket.bufferPos != bufferPacket.buffer.Length)
                {
                    //citeste pana se face bufferul
                    bufferPacket.bufferPos += read;

                    if (serverConnectionSocket != null)
                    {
                        serverConnectionSocket.BeginReceive(bufferPacket.buffer
                               , bufferPacket.bufferPos
                              , bufferPacket.buffer.Length - bufferPacket.bufferPos
                              , SocketFlags.None
                              , new AsyncCallback(ReadCallback), bufferPacket);
                    }
                }
                //format header: <Type><Length>, urmat de <Data>
                else
                {
                    // A complete packet with a known type is a payload; a complete header still
                    // has type Unknown and goes to the else branch.
                    if (bufferPacket.type != PacketType.Unknown)
                    {
                        // Raised on the socket's callback thread before the next header read is
                        // queued, so handlers run one message at a time.
                        MessageReceivedEvent?.Invoke(this, new MessageReceivedEventArgs
                        {
                            MessageString = Encoding.UTF8.GetString(bufferPacket.buffer)
                        });

                        //si o noua cerere de citit
                        if ((serverConnectionSocket != null))
                        {
                            Packet bufferServerHeader = new Packet(Packet.HeaderSize);
                            serverConnectionSocket.BeginReceive(bufferServerHeader.buffer, 0, Packet.HeaderSize, SocketFlags.None, new AsyncCallback(ReadCallback), bufferServerHeader);
                        }
                    }
                    else
                    {
                        // Bytes 1 to 4 hold the payload length in the machine's byte order, as
                        // SendMessage writes it; on a little-endian machine the bytes 0x20 0x00
                        // 0x00 0x00 give 32.
                        byte[] lengthBytes = new byte[4] { bufferPacket.buffer[1], bufferPacket.buffer[2], bufferPacket.buffer[3], bufferPacket.buffer[4] };
                        int payloadLength = BitConverter.ToInt32(lengthBytes, 0);
                        if (payloadLength < 0)
                        {
                            logger.LogDebug("Invalid packet length " + payloadLength);
                            ShutDown();
                        }
                        else if ((serverConnectionSocket != null))
                        {
                            // The payload packet carries the header's type, so its completion is
                            // recognized by the branch above.
                            Packet bufferPayload = new Packet(payloadLength)
                            {
                                type = Packet.getMessageType(bufferPacket.buffer[0]),
                            };

                            serverConnectionSocket.BeginReceive(bufferPayload.buffer, 0, bufferPayload.buffer.Length, SocketFlags.None, new AsyncCallback(ReadCallback), bufferPayload);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frames the message as one type byte (PacketType.Message), a four-byte length and the
        /// UTF-8 bytes, then sends the frame synchronously on the connected socket; "hi" becomes 7
        /// bytes: the type, 2 as four bytes, then 'h' and 'i'.
        /// </summary>
        public void SendMessage(string message)
        {
            logger.LogDebug("Client sendMessage " + message);
            byte[] data = Encoding.UTF8.GetBytes(message);
            byte[] frame = new byte[data.Length + Packet.HeaderSize];

            // The length counts the UTF-8 bytes, not the characters, so non-ASCII text is measured
            // in bytes.
            byte[] lengthArray = BitConverter.GetBytes(data.Length);
            frame[0] = (byte)PacketType.Message;
            frame[1] = lengthArray[0];
            frame[2] = lengthArray[1];
            frame[3] = lengthArray[2];
            frame[4] = lengthArray[3];

            Buffer.BlockCopy(data, 0, frame, Packet.HeaderSize, data.Length);
            //Send to local server
            serverConnectionSocket.Send(frame);
        }

        #endregion
    }

    #endregion
}
