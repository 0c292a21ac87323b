using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The viewer's remote-control network. StartListening runs a TCP server (port 10006) for the
/// upload tool's "show" and for remotes; UdpThread announces the viewer's name and address.
/// A packet, either way, is [int command][int length][payload], ints as BitConverter writes them,
/// where length counts the whole packet with its 8-byte head: a uid packet is 12 bytes long.
/// Received commands set the flags that GUITouch and RemoteControlActions act on each frame:
///   0x50520002 uid (payload: int)   CommonVariables.mobileUploadUid
///   0x50520003 reload to that uid   isRemoteControlReload
///   0x50520004 next page            isRemoteControlNextPage
///   0x50520005 previous page        isRemoteControlPrePage
///   0x50520006 jump out             isRemoteControlJumpOut
///   0x50520007 jump back            isRemoteControlJumpBack
///   0x50520008 to the beginning     isRemoteControlToBegin
///   0x50520009 to the end           isRemoteControlToEnd
///   0x5052000A rotate right         isRemoteControlRotateRight
///   0x5052000B rotate left          isRemoteControlRotateLeft
/// Sent to every connected remote when it changes: CommonVariables.pptNumberPacket ("PPTNUM--" and
/// the entry's of_id) and pptPagePacket ("PPTPAGE-" and the page shown), as GeneratePacket makes them.
/// </summary>
public class AsynchronousSocket
{
    public static string mUserName;
    public static string mPassword;

    // Settings: the TCP server's port, and where and how often the UDP announcement goes. Runs here
    // keep the announcement on loopback.
    public static int port = 10006;
    public static string broadcastAddress = "127.0.0.1";
    public static int broadcastPort = 10006;
    public static int broadcastInterval = 1000;

    public const int COMMAND_UID = 0x50520002;
    public const int COMMAND_RELOAD = 0x50520003;
    public const int COMMAND_NEXT_PAGE = 0x50520004;
    public const int COMMAND_PRE_PAGE = 0x50520005;
    public const int COMMAND_JUMP_OUT = 0x50520006;
    public const int COMMAND_JUMP_BACK = 0x50520007;
    public const int COMMAND_TO_BEGIN = 0x50520008;
    public const int COMMAND_TO_END = 0x50520009;
    public const int COMMAND_ROTATE_RIGHT = 0x5052000A;
    public const int COMMAND_ROTATE_LEFT = 0x5052000B;

    private static TcpListener listener;
    private static List<Socket> remotes = new List<Socket>();
    private static volatile bool isListening = false;
    private static volatile bool isBroadcasting = false;

    /// <summary>
    /// An 8-character ASCII head followed by the value: 12 bytes.
    /// </summary>
    public static byte[] GeneratePacket(string header, int value)
    {
        byte[] packet = new byte[12];
        Encoding.ASCII.GetBytes(header, 0, 8, packet, 0);
        BitConverter.GetBytes(value).CopyTo(packet, 8);
        return packet;
    }

    /// <summary>
    /// Serves remotes on host:port until Stop. Each remote is read on its own thread; this loop
    /// takes new remotes and sends the slide packets whenever CommonVariables gets new ones.
    /// </summary>
    public static void StartListening(string host)
    {
        // The viewer's network threads must not keep the program alive after it quits.
        Thread.CurrentThread.IsBackground = true;
        byte[] sentNumberPacket = CommonVariables.pptNumberPacket;
        byte[] sentPagePacket = CommonVariables.pptPagePacket;
        try
        {
            listener = new TcpListener(IPAddress.Parse(host), port);
            listener.Start();
            isListening = true;
            while (isListening)
            {
                while (isListening && listener.Pending())
                {
                    Socket remote = listener.AcceptSocket();
                    lock (remotes)
                    {
                        remotes.Add(remote);
                    }
                    Thread receiver = new Thread(() => ReceiveFrom(remote));
                    receiver.IsBackground = true;
                    receiver.Start();
                }
                byte[] numberPacket = CommonVariables.pptNumberPacket;
                if (numberPacket != sentNumberPacket)
                {
                    SendToRemotes(numberPacket);
                    sentNumberPacket = numberPacket;
                }
                byte[] pagePacket = CommonVariables.pptPagePacket;
                if (pagePacket != sentPagePacket)
                {
                    SendToRemotes(pagePacket);
                    sentPagePacket = pagePacket;
                }
                Thread.Sleep(20);
            }
        }
        catch (Exception ex)
        {
            if (isListening)
            {
                Debug.Log("AsynchronousSocket: " + ex.Message);
            }
        }
        finally
        {
            isListening = false;
            if (listener != null)
            {
                listener.Stop();
            }
        }
    }

    /// <summary>
    /// Announces "machine name,server address" (UTF-8) to broadcastAddress:broadcastPort every
    /// broadcastInterval ms until Stop.
    /// </summary>
    public static void UdpThread()
    {
        Thread.CurrentThread.IsBackground = true;
        isBroadcasting = true;
        try
        {
            using (UdpClient udpClient = new UdpClient())
            {
                udpClient.EnableBroadcast = true;
                IPEndPoint target = new IPEndPoint(IPAddress.Parse(broadcastAddress), broadcastPort);
                while (isBroadcasting)
                {
                    byte[] message = Encoding.UTF8.GetBytes(Environment.MachineName + "," + CommonVariables.serverIpAddress);
                    udpClient.Send(message, message.Length, target);
                    Thread.Sleep(broadcastInterval);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.Log("AsynchronousSocket UDP: " + ex.Message);
        }
        isBroadcasting = false;
    }

    /// <summary>
    /// Ends the server, its remotes and the announcement.
    /// </summary>
    public static void Stop()
    {
        isListening = false;
        isBroadcasting = false;
        if (listener != null)
        {
            listener.Stop();
        }
        lock (remotes)
        {
            foreach (Socket remote in remotes)
            {
                remote.Close();
            }
            remotes.Clear();
        }
    }

    private static void ReceiveFrom(Socket remote)
    {
        try
        {
            byte[] head = new byte[8];
            while (ReadFully(remote, head))
            {
                int command = BitConverter.ToInt32(head, 0);
                int length = BitConverter.ToInt32(head, 4);
                byte[] payload = new byte[Math.Max(length - 8, 0)];
                if (!ReadFully(remote, payload))
                {
                    break;
                }
                DoCommand(command, payload);
            }
        }
        catch (Exception)
        {
            // A remote that drops or is closed by Stop just ends its reading.
        }
        lock (remotes)
        {
            remotes.Remove(remote);
        }
        remote.Close();
    }

    private static void DoCommand(int command, byte[] payload)
    {
        switch (command)
        {
            case COMMAND_UID:
                if (payload.Length >= 4)
                {
                    CommonVariables.mobileUploadUid = BitConverter.ToInt32(payload, 0);
                }
                break;
            case COMMAND_RELOAD:
                CommonVariables.isRemoteControlReload = true;
                break;
            case COMMAND_NEXT_PAGE:
                CommonVariables.isRemoteControlNextPage = true;
                break;
            case COMMAND_PRE_PAGE:
                CommonVariables.isRemoteControlPrePage = true;
                break;
            case COMMAND_JUMP_OUT:
                CommonVariables.isRemoteControlJumpOut = true;
                break;
            case COMMAND_JUMP_BACK:
                CommonVariables.isRemoteControlJumpBack = true;
                break;
            case COMMAND_TO_BEGIN:
                CommonVariables.isRemoteControlToBegin = true;
                break;
            case COMMAND_TO_END:
                CommonVariables.isRemoteControlToEnd = true;
                break;
            case COMMAND_ROTATE_RIGHT:
                CommonVariables.isRemoteControlRotateRight = true;
                break;
            case COMMAND_ROTATE_LEFT:
                CommonVariables.isRemoteControlRotateLeft = true;
                break;
        }
    }

    /// <summary>
    /// Fills the buffer from the socket; false when the remote closes first.
    /// </summary>
    private static bool ReadFully(Socket remote, byte[] buffer)
    {
        int offset = 0;
        while (offset < buffer.Length)
        {
            int received = remote.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
            if (received == 0)
            {
                return false;
            }
            offset += received;
        }
        return true;
    }

    private static void SendToRemotes(byte[] packet)
    {
        if (packet == null)
        {
            return;
        }
        lock (remotes)
        {
            foreach (Socket remote in remotes.ToArray())
            {
                try
                {
                    remote.Send(packet);
                }
                catch (SocketException)
                {
                    remotes.Remove(remote);
                    remote.Close();
                }
            }
        }
    }
}
