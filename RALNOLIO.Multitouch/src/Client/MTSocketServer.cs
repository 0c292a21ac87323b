/*
 * Holds the client's view of the touch server's protocol, and builds or parses the XML messages
 * exchanged with it through one shared instance. The server's version reply sets protocolFormat
 * and isOldVersion, and GetRequestString reads them to decide what connection request to build.
 * Until a version above 1.8 has been parsed, protocolFormat stays Format1 (or becomes Format0
 * after a failed parse), and GetRequestString returns an empty string, so the version must be
 * parsed first. Each request string is an unindented invoke element followed by a '\0' character.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.IO;
using System.Xml.Schema;
using RALNOLIO.Multitouch;

namespace RALNOLIO.Multitouch.Client
{
		// 获取设备信息
		internal class MTSocketServer
		{
				/// <summary>
				/// Version parts as passed to InitVersion; only _major and _minor decide the
				/// protocol format.
				/// </summary>
				private int _major;
				private int _minor;
				private int _release;
				private int _build;

				/// <summary>
				/// Starts as Format1 in the constructor. InitVersion raises it to Format0x0102 for
				/// servers above 1.8, and a failed version parse sets Format0. Only Format0x0102
				/// produces a non-empty connection request.
				/// </summary>
				internal SocketProtocolFormat protocolFormat;
				/// <summary>
				/// Set by InitVersion: true for versions up to 1.8, false otherwise, and reset to
				/// false on each call before the check.
				/// </summary>
				internal bool isOldVersion;

				#region singlton pattern
				private static MTSocketServer instance;

				/// <summary>
				/// Creates the instance on first access and returns that same object afterwards.
				/// </summary>
				public static MTSocketServer Instance {
						get {
								if (instance == null) {
										instance = new MTSocketServer();
								}
								return instance;
						}
				}
				#endregion

				private MTSocketServer ()
				{
						this.protocolFormat = SocketProtocolFormat.Format1;

						// These feed the app_name and process_id properties of send_request. No
						// other member of this class assigns them, so requests carry an empty name
						// and -1.
						this.appExePath = "";
						this.appProcessId = -1;
				}

				private string _buildDate = "";
				private string fullVersion = "";
				internal void InitVersion (int major, int minor, int release, int build, string buildDate)
				{
						this._major = major;
						this._minor = minor;
						this._release = release;
						this._build = build;
						this._buildDate = buildDate;

						fullVersion = _major + "." + _minor + "." + _build + "." + _release;

						this.isOldVersion = false;
						// A server version above 1.8 (for example 1.9 or 2.0) switches to
						// Format0x0102. Otherwise the server is marked as old.
						if (_major > 1 || (_major == 1 && _minor > 8)) {
								// For example, 1.9 and 2.0 land here, while 1.8 and 0.9 take the
								// else branch and leave protocolFormat unchanged.
								this.protocolFormat = SocketProtocolFormat.Format0x0102;
						}
						else {
								this.isOldVersion = true;
						}
				}

				/// <summary>
				/// Scans only the document's direct child nodes for one whose name attribute is
				/// "version". It then reads the children of that node's first arguments element in
				/// order: major, minor, release, build and build date. It returns true as soon as
				/// such a node is found, even when parsing fails, and false when none exists.
				/// </summary>
				internal bool ParserXml2ServerInfor (XmlDocument xml)
				{
						XmlNode node;
						XmlNodeList nodeList = xml.ChildNodes;

						for (int i = 0; i < nodeList.Count; i++) {
								node = nodeList.Item(i);

								if (node.Attributes != null && node.Attributes ["name"] != null && node.Attributes ["name"].Value == "version") {

										try {
												// A missing arguments element, fewer than five
												// children or a non-integer value throws here and
												// lands in the catch. InitVersion runs only after
												// all five values are read, so a partial parse
												// changes no version fields.
												XmlNodeList argumentNodes = node.SelectNodes ("arguments") [0].ChildNodes;

												int major = int.Parse(argumentNodes [0].InnerText);
												int minor = int.Parse(argumentNodes [1].InnerText);
												int release = int.Parse(argumentNodes [2].InnerText);
												int build = int.Parse(argumentNodes [3].InnerText);
												string buildDate = argumentNodes [4].InnerText;

												InitVersion (major, minor, release, build, buildDate);
										}
										catch {
												// Falling back to Format0 makes GetRequestString
												// return an empty string.
												protocolFormat = SocketProtocolFormat.Format0;

										}
										return true;
								}
						}
						return false;
				}


				/// <summary>
				/// Looks among the top-level nodes for one named "resolution" and reads the
				/// children of its arguments/object path. A child whose id is "x" or "y" writes its
				/// integer text into x or y. Fewer than two children returns false at once, without
				/// trying later nodes, and any exception moves on to the next top-level node.
				/// </summary>
				internal bool ParserXml2Resolution (XmlDocument xml, ref int x, ref int y)
				{
						XmlNode node;
						XmlNodeList nodeList = xml.ChildNodes;
						for (int i = 0; i < nodeList.Count; i++) {
								node = nodeList.Item(i);

								if (node.Attributes != null && node.Attributes ["name"] != null && node.Attributes ["name"].Value == "resolution") {
										try {
												XmlNodeList argumentNodes = node.SelectNodes ("arguments") [0].SelectNodes ("object") [0].ChildNodes;

												if (argumentNodes.Count < 2)
														return false;

												for (int j = 0; j < argumentNodes.Count; j++) {
														// A child without an id attribute throws here, and
														// by then x may already have been written.
														string property = argumentNodes[j].Attributes.GetNamedItem("id").Value;
														if (property == "x") {
																x = int.Parse(argumentNodes [j].InnerText);
														}
														else if (property == "y") {
																y = int.Parse(argumentNodes [j].InnerText);
														}
												}
												// Returns true once two or more children were
												// scanned without error, even if no id matched and x
												// and y are unchanged.
												return true;
										}
										catch {
												continue;
										}
								}
						}
						return false;
				}



				/// <summary>
				/// Reads the top-level "information" node: the first two arguments children are
				/// width and height, and a third child must exist. Fewer than three children
				/// returns false at once. Any exception moves on to the next top-level node.
				/// </summary>
				internal bool ParserXml2DeviceInfo (XmlDocument xml, ref int width, ref int height)
				{
						XmlNode node;
						XmlNodeList nodeList = xml.ChildNodes;

						for (int i = 0; i < nodeList.Count; i++) {
								node = nodeList.Item(i);

								if (node.Attributes != null && node.Attributes ["name"] != null && node.Attributes ["name"].Value == "information") {
										try {
												XmlNodeList argumentNodes = node.SelectNodes ("arguments") [0].ChildNodes;    

												if (argumentNodes.Count < 3)
														return false;

												// If parsing height fails after width succeeded, width has
												// already been overwritten even though the method
												// goes on to return false.
												width = int.Parse(argumentNodes [0].InnerText);
												height = int.Parse(argumentNodes [1].InnerText);
												string deviceName = argumentNodes [2].InnerText;

												return true;
										}
										catch {
												continue;
										}
								}
						}
						return false;
				}

				#region 手指识别算法更新

				#region Load IP & ResUpdater

				/// <summary>
				/// Builds the send_request message: invoke, then arguments, then object, holding
				/// the version, type, app_name and process_id properties, followed by '\0'. Only
				/// Format0x0102 produces a message; every other format returns an empty string.
				/// </summary>
				internal string GetRequestString ()
				{
						string requestString = "";

						switch (this.protocolFormat) {
								case SocketProtocolFormat.Format0x0102:
                        using (StringWriter sw = new StringWriter()) {
                                XmlTextWriter writer = new XmlTextWriter(sw);
                                writer.Formatting = Formatting.None;
                                writer.WriteStartElement("invoke");
                                writer.WriteStartAttribute("name");
                                writer.WriteString("send_request");
                                writer.WriteEndAttribute();
                                writer.WriteStartAttribute("returntype");
                                writer.WriteString("xml");
                                writer.WriteEndAttribute();
                                writer.WriteStartElement("arguments");
                                writer.WriteStartElement("object");

                                WriteSendRequestProperty(writer, "id", "version", "number", this.GetProtocolString());

                                // The type is 2 for RQST_RAWDATA_ALL and 1 for any other
                                // ConnectRequestType.
                                ConnectRequestType connectType = TouchOptions.Request;
                                if (connectType == ConnectRequestType.RQST_RAWDATA_ALL) {
                                        WriteSendRequestProperty(writer, "id", "type", "number", "2");
                                }
                                else {
                                        WriteSendRequestProperty(writer, "id", "type", "number", "1");
                                }

                                WriteSendRequestProperty(writer, "id", "app_name", "string", this.appExePath);
                                WriteSendRequestProperty(writer, "id", "process_id", "number", this.appProcessId.ToString());

                                writer.WriteEndElement();
                                writer.WriteEndElement();
                                writer.WriteEndElement();

                                // The '\0' after the XML ends the message; the other builders
                                // below end theirs the same way.
                                requestString = sw.ToString() + '\0';
                        }
                        break;

                default:
                    requestString = "";
                    break;
            }
            return requestString;
        }

        /// <summary>
        /// Builds a get_resolution invoke with an empty arguments element; unlike GetRequestString,
        /// it does not depend on protocolFormat.
        /// </summary>
        internal string GetServerResolutionString()
        {
            string requestString = "";

            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.Formatting = Formatting.None;
                writer.WriteStartElement("invoke");
                writer.WriteStartAttribute("name");
                writer.WriteString("get_resolution");
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("returntype");
                writer.WriteString("xml");
                writer.WriteEndAttribute();
                writer.WriteStartElement("arguments");
                writer.WriteEndElement();
                writer.WriteEndElement();

                requestString = sw.ToString() + '\0';
            }
            return requestString;
        }

        /// <summary>
        /// Sends TouchOptions.MAX_RAWDATA_RESOLUTION_X and _Y as the x and y properties, 32768 each
        /// unless changed.
        /// </summary>
        internal string SetRawDataResolutionString()
        {
            string requestString = "";

            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.Formatting = Formatting.None;
                writer.WriteStartElement("invoke");
                writer.WriteStartAttribute("name");
                writer.WriteString("set_rawdata_resolution");
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("returntype");
                writer.WriteString("xml");
                writer.WriteEndAttribute();
                writer.WriteStartElement("arguments");
                writer.WriteStartElement("object");

                WriteSendRequestProperty(writer, "id", "x", "number", TouchOptions.MAX_RAWDATA_RESOLUTION_X.ToString());
                WriteSendRequestProperty(writer, "id", "y", "number", TouchOptions.MAX_RAWDATA_RESOLUTION_Y.ToString());

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                requestString = sw.ToString() + '\0';
            }
            return requestString;
        }

        /// <summary>
        /// Reads TouchOptions.MoveDistThreshold at call time, so a later change to that option only
        /// reaches the server through a newly built message.
        /// </summary>
        internal string GetMoveThresholdString()
        {
            string requestString = "";

            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.Formatting = Formatting.None;
                writer.WriteStartElement("invoke");
                writer.WriteStartAttribute("name");
                writer.WriteString("send_threshold");
                writer.WriteEndAttribute();
                writer.WriteStartAttribute("returntype");
                writer.WriteString("xml");
                writer.WriteEndAttribute();
                writer.WriteStartElement("arguments");
                writer.WriteStartElement("object");

                WriteSendRequestProperty(writer, "id", "move_threshold", "number", TouchOptions.MoveDistThreshold.ToString());

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                requestString = sw.ToString() + '\0';
            }
            return requestString;
        }

				/// <summary>
				/// Writes one property element; for example (w, "id", "x", "number", "32768") gives
				/// a property with id="x" that holds a number element with the text 32768.
				/// </summary>
				private void WriteSendRequestProperty(XmlTextWriter xtw, string attributeName, string attributeString, string elementName, string elementString)
				{
						xtw.WriteStartElement("property");
						xtw.WriteStartAttribute(attributeName);
						xtw.WriteString(attributeString);
						xtw.WriteEndAttribute();
						xtw.WriteStartElement(elementName);
						xtw.WriteString(elementString);
						xtw.WriteEndElement();
						xtw.WriteEndElement();
				}


				/// <summary>
				/// 258 is 0x0102 written in decimal. Any other format yields an empty string.
				/// </summary>
				private string GetProtocolString()
				{
						string strVersion = "";
						switch (this.protocolFormat) {
								case SocketProtocolFormat.Format0x0102:
										strVersion = "258";
										break;
						}
						return strVersion;
				}

				#endregion

				#endregion

				#region Custom


				string appExePath;
				int appProcessId;

				#endregion
		}
}
