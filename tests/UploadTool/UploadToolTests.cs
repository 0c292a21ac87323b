/*
 * Each test makes its own Service, whose fresh temporary folder is removed on Dispose. GetDataJson
 * keeps its results in static members: connectToServer, then the three getters, fill
 * lstBidAndName, UidOfUser and PidAndHash, which the asserts read.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

// The upload tool's data classes against the web service stand-in: GetDataJson's listing
// (its port is fixed at 21666) and a file posted through WebServicePostData.
public class UploadToolTests
{
    [Fact]
    public void GetDataJson_ListsTheEntriesAndPagesTheServiceHolds()
    {
        using (Service service = new Service(21666, false))
        {
            // What the converter posts for a file of two pages, then two entries of it.
            int ofId = int.Parse(service.Get("create_origin_file.php?filehash=f1").Split(',')[0]);
            using (WebClient client = new WebClient())
            {
                foreach (string hash in new[] { "page-a", "page-b" })
                    client.UploadValues(service.Url + "add_new_page.php", new NameValueCollection
                        { { "of_id", ofId.ToString() }, { "hashValue", hash }, { "pic", "AAE=" }, { "rgb", "AgM=" } });
                foreach (string title in new[] { "Budget.pptx", "Plan.docx" })
                    client.UploadValues(service.Url + "create_user_entry.php", new NameValueCollection
                        { { "USERNAME", "common" }, { "FILETITLE", title }, { "OF_ID", ofId.ToString() } });
            }

            GetDataJson.connectToServer("127.0.0.1", "common", "");
            GetDataJson.getDirTitleString();
            GetDataJson.getUidOfUser();
            GetDataJson.getPidAndHash(ofId);

            // Entry bids follow creation order from 1, UidOfUser holds the origin-file id once per
            // entry, and page hashes come back in page-id order.
            Assert.Equal(new[] { "1 Budget.pptx", "2 Plan.docx" }, GetDataJson.lstBidAndName.Select(e => e.bid + " " + e.fileName));
            Assert.Equal(new[] { ofId, ofId }, GetDataJson.UidOfUser);
            Assert.Equal(new[] { "page-a", "page-b" }, GetDataJson.PidAndHash.OrderBy(p => p.Key).Select(p => p.Value));
        }
    }

    [Fact]
    public void GetDataJson_EmptyService_ListsNothing()
    {
        using (Service service = new Service(21666, false))
        {
            GetDataJson.connectToServer("127.0.0.1", "common", "");
            GetDataJson.getDirTitleString();
            GetDataJson.getUidOfUser();
            // With nothing posted, every listing comes back empty.
            GetDataJson.getPidAndHash(1);

            Assert.Empty(GetDataJson.lstBidAndName);
            Assert.Empty(GetDataJson.UidOfUser);
            Assert.Empty(GetDataJson.PidAndHash);
        }
    }

    [Fact]
    public void WebServicePostData_FileArrivesWholeWithItsName()
    {
        using (Service service = new Service(Service.FreePort(), false))
        {
            // Seventy thousand bytes of a repeating pattern, with a CRLF, dashes, CRLF run at
            // offset 1000 that resembles a multipart boundary line, so the file must come through
            // the body unsplit.
            byte[] content = new byte[70000];
            for (int i = 0; i < content.Length; i++)
                content[i] = (byte)(i * 7);
            Encoding.ASCII.GetBytes("\r\n------\r\n").CopyTo(content, 1000);

            string guid = service.Upload("quarterly report.pptx", content);

            // The file lands under upload/<guid>/ with its name, space included, and the status
            // page answers "0,-1" for that guid.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(service.Dir, "upload", guid, "quarterly report.pptx")));
            Assert.Equal("0,-1", service.Get("get_upload_status.php?guid=" + guid));
        }
    }
}
