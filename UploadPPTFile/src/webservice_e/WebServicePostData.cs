/*
 * Builds a multipart/form-data body in a MemoryStream and sends it through an HttpWebRequest.
 * Parts are appended with AddString or AddUploadFile, each starting with the boundary tag.
 * PostData then closes the body with the final boundary, sets the headers and writes the whole
 * buffer as a POST. An instance serves one request: GetFinalBuffer appends the closing boundary
 * every time it is called, and any part added later would follow it.
 */
namespace webservice_e
{
    using System.IO;
    using System.Net;
    using System.Text;

    public class WebServicePostData
    {

        // Methods
        public WebServicePostData()
        {
            // The boundary is a run of dashes plus the current tick count in hex, so two instances
            // created in the same tick share it.
            this.boundaryString = "----------------------------" + System.DateTime.Now.Ticks.ToString("x");
            // Each tag begins with CRLF, which also ends the previous part's content; the final
            // tag adds "--" to close the body.
            this.boundaryTag = Encoding.ASCII.GetBytes("\r\n--" + this.boundaryString + "\r\n");
            this.finalBoundaryTag = Encoding.ASCII.GetBytes("\r\n--" + this.boundaryString + "--\r\n");
        }

        public void AddString(string name, string value)
        {
            this.WriteOneBoundary();
            string s = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", name, value);
            this.WriteStringToStream(s);
        }

        public void AddUploadFile(string httpname, string filename, byte[] filecontent)
        {
            this.WriteOneBoundary();
            string s = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n", httpname, filename);
            this.WriteStringToStream(s);
            this.WriteStringToStream("Content-Type: application/octet-stream\r\n\r\n");
            this.ms.Write(filecontent, 0, filecontent.Length);
        }

        public byte[] GetFinalBuffer()
        {
            this.WriteFinalBoundary();
            return this.ms.ToArray();
        }

        public void PostData(HttpWebRequest wr)
        {
            wr.Proxy = null;
            wr.ContentType = "multipart/form-data; boundary=" + this.boundaryString;
            wr.Method = "POST";
            wr.Credentials = CredentialCache.DefaultCredentials;
            byte[] finalBuffer = this.GetFinalBuffer();
            wr.ContentLength = finalBuffer.Length;
            Stream requestStream = wr.GetRequestStream();
            requestStream.Write(finalBuffer, 0, finalBuffer.Length);
            requestStream.Close();
        }

        private void WriteFinalBoundary()
        {
            this.ms.Write(this.finalBoundaryTag, 0, this.finalBoundaryTag.Length);
        }

        private void WriteOneBoundary()
        {
            this.ms.Write(this.boundaryTag, 0, this.boundaryTag.Length);
        }

        private void WriteStringToStream(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            this.ms.Write(bytes, 0, bytes.Length);
        }

        // Properties
        public string boundaryString { get; private set; }

        // Fields
        private MemoryStream ms = new MemoryStream();
        private byte[] boundaryTag;
        private byte[] finalBoundaryTag;
    }
}
