/*
 * Exercises the multitouch client's parts without a socket: RawBlob's queue of raw touches and its
 * check of action order, MTSocketServer's XML reply parsers and request builders, and the
 * MouseInput instance that turns mouse calls into touch records. MTSocketServer is built through
 * its non-public constructor with Activator, and each server test, as well as the second version
 * parse, takes a fresh one. MouseInput is reached through its static Instance, and the test calls
 * Init on it before driving it.
 */
using System;
using System.Xml;
using RALNOLIO.Multitouch.Client;
using Xunit;

namespace Tests.Multitouch
{
    public class ClientTests
    {
        /// <summary>
        /// Only action and x are set; x serves as a tag that shows which queued touch comes back.
        /// </summary>
        static RawBlobStruct Raw(int action, int x)
        {
            return new RawBlobStruct { action = action, x = x };
        }

        [Fact]
        public void ConsecutiveMovesFoldIntoOne()
        {
            var blob = new RawBlob();
            foreach (var r in new[] { Raw(RawBlob.TouchDown, 1), Raw(RawBlob.TouchMove, 2), Raw(RawBlob.TouchMove, 3), Raw(RawBlob.TouchUp, 4) })
            {
                // A foreach variable is read-only and cannot be passed by ref, so each struct is
                // copied into a local first.
                var raw = r;
                blob.QueueRawTouch(ref raw);
            }

            // Four touches go in but three come out: the two moves fold into one that carries the
            // later x, 3, then the up follows and blob.action records it, and an empty queue
            // yields null.
            Assert.Equal(1, blob.ShiftRawTouch().Value.x);
            Assert.Equal(3, blob.ShiftRawTouch().Value.x);
            Assert.Equal(RawBlob.TouchUp, blob.ShiftRawTouch().Value.action);
            Assert.Equal(RawBlob.TouchUp, blob.action);
            Assert.Null(blob.ShiftRawTouch());
        }

        [Fact]
        public void CheckInputBlobFollowsDownMoveUp()
        {
            // Every pair passes when the third argument is read as the new action and the fourth
            // as the one before: down after up, move after down and up after move are allowed,
            // while move after up, down after move and down after the unknown action 7 are
            // refused.
            Assert.True(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchDown, RawBlob.TouchUp));
            Assert.False(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchMove, RawBlob.TouchUp));
            Assert.True(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchMove, RawBlob.TouchDown));
            Assert.False(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchDown, RawBlob.TouchMove));
            Assert.True(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchUp, RawBlob.TouchMove));
            Assert.False(RawBlob.CheckInputBlob(0, 0, RawBlob.TouchDown, 7));
        }

        static XmlDocument Xml(string s)
        {
            var d = new XmlDocument();
            d.LoadXml(s);
            return d;
        }

        static MTSocketServer NewServer()
        {
            return (MTSocketServer)Activator.CreateInstance(typeof(MTSocketServer), true);
        }

        [Fact]
        public void ServerParsers()
        {
            var server = NewServer();
            Assert.True(server.ParserXml2ServerInfor(Xml("<invoke name=\"version\"><arguments><number>1</number><number>9</number><number>2</number><number>7</number><string>20120817</string></arguments></invoke>")));
            Assert.False(server.isOldVersion);
            Assert.Equal(SocketProtocolFormat.Format0x0102, server.protocolFormat);
            server = NewServer();
            Assert.True(server.ParserXml2ServerInfor(Xml("<?xml version=\"1.0\"?><invoke name=\"version\"><arguments><number>2</number><number>0</number><number>0</number><number>0</number><string /></arguments></invoke>")));
            Assert.False(server.isOldVersion);

            int x = 0, y = 0;
            // The properties arrive y first; each lands by its id, not by its place.
            Assert.True(server.ParserXml2Resolution(Xml("<invoke name=\"resolution\"><arguments><object><property id=\"y\"><number>1080</number></property><property id=\"x\"><number>1920</number></property></object></arguments></invoke>"), ref x, ref y));
            Assert.Equal(1920, x);
            Assert.Equal(1080, y);

            // The information reply's first two numbers become width and height, here 930 by 520.
            Assert.True(server.ParserXml2DeviceInfo(Xml("<invoke name=\"information\"><arguments><number>930</number><number>520</number><string>panel</string></arguments></invoke>"), ref x, ref y));
            Assert.Equal(930, x);
            Assert.Equal(520, y);
        }

        [Fact]
        public void MalformedNodesAreRefused()
        {
            var server = NewServer();
            // A non-numeric version part still returns true but leaves protocolFormat at Format0,
            // while an invoke named frame is refused outright.
            Assert.True(server.ParserXml2ServerInfor(Xml("<invoke name=\"version\"><arguments><number>one</number></arguments></invoke>")));
            Assert.Equal(SocketProtocolFormat.Format0, server.protocolFormat);
            Assert.False(server.ParserXml2ServerInfor(Xml("<invoke name=\"frame\"><arguments /></invoke>")));

            int x = 5, y = 6;
            // A missing y, a non-numeric x and an information reply without its string are all
            // refused, and none of them writes x or y, which keep 5 and 6.
            Assert.False(server.ParserXml2Resolution(Xml("<invoke name=\"resolution\"><arguments><object><property id=\"x\"><number>1920</number></property></object></arguments></invoke>"), ref x, ref y));
            Assert.False(server.ParserXml2Resolution(Xml("<invoke name=\"resolution\"><arguments><object><property id=\"x\"><number>wide</number></property><property id=\"y\"><number>1</number></property></object></arguments></invoke>"), ref x, ref y));
            Assert.False(server.ParserXml2DeviceInfo(Xml("<invoke name=\"information\"><arguments><number>930</number><number>520</number></arguments></invoke>"), ref x, ref y));
            Assert.Equal(5, x);
            Assert.Equal(6, y);
        }

        [Fact]
        public void RequestStrings()
        {
            var server = NewServer();
            Assert.Equal("", server.GetRequestString());
            server.InitVersion(1, 9, 0, 0, "");
            // For 1.9 the version property carries 258, that is 0x0102; type is 2, app_name empty,
            // process_id -1, and every request string ends in a NUL character.
            Assert.Equal("<invoke name=\"send_request\" returntype=\"xml\"><arguments><object><property id=\"version\"><number>258</number></property><property id=\"type\"><number>2</number></property><property id=\"app_name\"><string /></property><property id=\"process_id\"><number>-1</number></property></object></arguments></invoke>\0", server.GetRequestString());
            Assert.Equal("<invoke name=\"get_resolution\" returntype=\"xml\"><arguments /></invoke>\0", server.GetServerResolutionString());
            Assert.Equal("<invoke name=\"set_rawdata_resolution\" returntype=\"xml\"><arguments><object><property id=\"x\"><number>32768</number></property><property id=\"y\"><number>32768</number></property></object></arguments></invoke>\0", server.SetRawDataResolutionString());
            Assert.Equal("<invoke name=\"send_threshold\" returntype=\"xml\"><arguments><object><property id=\"move_threshold\"><number>1</number></property></object></arguments></invoke>\0", server.GetMoveThresholdString());

            server.InitVersion(1, 8, 0, 0, "");
            Assert.True(server.isOldVersion);
        }

        [Fact]
        public void MouseDownMoveUp()
        {
            var mouse = MouseInput.Instance;
            mouse.Init();
            // A second down while the button is held is ignored: (90, 90) appears in no record
            // below.
            mouse.HandleMouseDown(10, 20);
            mouse.HandleMouseDown(90, 90);
            // Each record is 32, a phase, x, y, 25, 25; the first read after a down gives phase 0,
            // later reads of the same press give phase 1 at the current point.
            Assert.Equal(new[] { 32, 0, 10, 20, 25, 25 }, mouse.GetMouseTouchData());
            Assert.Equal(new[] { 32, 1, 10, 20, 25, 25 }, mouse.GetMouseTouchData());
            mouse.HandleMouseMove(15, 25);
            Assert.Equal(new[] { 32, 1, 15, 25, 25, 25 }, mouse.GetMouseTouchData());
            // After an up the button reads as released at once, the next read reports phase 2 at
            // the up point, and MouseDownX still holds the down x, 10.
            mouse.HandleMouseUp(30, 40);
            Assert.False(mouse.IsMouseDown);
            Assert.Equal(new[] { 32, 2, 30, 40, 25, 25 }, mouse.GetMouseTouchData());
            Assert.Equal(10, mouse.MouseDownX);
        }
    }
}
