using System.Net.Sockets;
using RALNOLIO.Multitouch;

/// <summary>
/// The viewer's calls on its desktop window and the touch device. The window calls go to a plain
/// stand-in for the Windows desktop: they only record what was asked (the fields below), and no real
/// window is touched. IsPQDeviceConnect asks the touch server for real.
/// </summary>
public class NativeWindowHelper
{
    // Port of the touch server at TouchOptions.IP_Address, as the multitouch library uses it.
    public static int touchServerPort = 21555;

    // Recorded desktop state.
    public static bool isInitial = false;
    public static bool isPressAndHold = true;
    public static int minimizeCount = 0;

    /// <summary>
    /// Whether the touch server answers: a connection to it is opened and closed at once.
    /// </summary>
    public static bool IsPQDeviceConnect()
    {
        try
        {
            using (TcpClient client = new TcpClient())
            {
                client.Connect(TouchOptions.IP_Address, touchServerPort);
                return client.Connected;
            }
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// Takes hold of the viewer's window for the calls below.
    /// </summary>
    public static void Initial()
    {
        isInitial = true;
    }

    /// <summary>
    /// Turns the tablet's press-and-hold (right click by long press) on or off for the window.
    /// </summary>
    public static void TogglePressAndHold(bool enable)
    {
        isPressAndHold = enable;
    }

    public static void MinimizeWindow()
    {
        minimizeCount++;
    }
}
