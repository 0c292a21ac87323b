/*
 * Delegate signatures for socket events. Received data gets DataReceivedEventArgs, while send,
 * connect, close and connect-error get SocketEventArgs.
 */
namespace RALNOLIO.Multitouch.Client
{
	internal delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);

	internal delegate void DataSendEventHandler(object sender, SocketEventArgs e);

	internal delegate void ConnectEventHandler(object sender, SocketEventArgs e);

	internal delegate void CloseEventHandler(object sender, SocketEventArgs e);

	internal delegate void ConnectErrorEventHandler(object sender, SocketEventArgs e);
}
