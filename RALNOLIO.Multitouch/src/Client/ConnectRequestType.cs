/*
 * Numeric codes for connect request kinds and socket protocol formats.
 */
namespace RALNOLIO.Multitouch.Client
{
	public enum ConnectRequestType {
		RQST_RAWDATA_INSIDE = 1,
		RQST_RAWDATA_ALL = 2
	}
	
	enum SocketProtocolFormat {
		Format0 = 0, 
		Format1 = 1, 
		Format0x0102 = 2
	}
}
