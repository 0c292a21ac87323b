/*
 * Builds a multipart/form-data body in memory and sends it with an HttpWebRequest. AddString and
 * AddUploadFile each add a part preceded by a boundary line. PostData then closes the body with
 * the final boundary and writes it to the request stream.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

public class WebServicePostData
{
    public string boundaryString { get; private set; }

    MemoryStream ms = new MemoryStream();
    byte[] boundaryTag;
    byte[] finalBoundaryTag;

    public WebServicePostData()
    {
        // The boundary comes from the current tick count in hex, so it differs with the time of
        // construction.
        boundaryString = "----------------------------" + DateTime.Now.Ticks.ToString("x");
        boundaryTag = Encoding.ASCII.GetBytes("\r\n--" + boundaryString + "\r\n");
        finalBoundaryTag = Encoding.ASCII.GetBytes("\r\n--" + boundaryString + "--\r\n");
    }

    /// <summary>
    /// Call this once per instance: it uses GetFinalBuffer, which appends the closing boundary each
    /// time it runs.
    /// </summary>
    public void PostData(HttpWebRequest wr)
    {
        wr.Proxy = null;
        wr.ContentType = "multipart/form-data; boundary=" + boundaryString;
        wr.Method = "POST";
        wr.Credentials = CredentialCache.DefaultCredentials;
        byte[] buffer = GetFinalBuffer();
        wr.ContentLength = buffer.Length;
        using (Stream rs = wr.GetRequestStream())
        {
            rs.Write(buffer, 0, buffer.Length);
        }
    }
    public void AddString(string name, string value)
    {
        WriteOneBoundary();
        WriteStringToStream(String.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}",
                                    name, value));
    }

    public void AddUploadFile(string httpname, string filename, byte[] filecontent)
    {
        WriteOneBoundary();
        WriteStringToStream(String.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n",
                                    httpname, filename));
        WriteStringToStream("Content-Type: application/octet-stream\r\n\r\n");
        // The file bytes are written raw after the blank line; the next boundary's leading CRLF
        // ends the part.
        ms.Write(filecontent, 0, filecontent.Length);
    }

    public byte[] GetFinalBuffer()
    {
        WriteFinalBoundary();
        return ms.ToArray();
    }

    /// <summary>
    /// Text such as field names and file names is written as UTF-8.
    /// </summary>
    void WriteStringToStream(string value)
    {
		Byte[] stringBuffer = Encoding.UTF8.GetBytes(value);
		
        ms.Write(stringBuffer, 0, stringBuffer.Length);
    }

    void WriteOneBoundary()
    {
        ms.Write(boundaryTag, 0, boundaryTag.Length);
    }
    void WriteFinalBoundary()
    {
        ms.Write(finalBoundaryTag, 0, finalBoundaryTag.Length);
    }
}
