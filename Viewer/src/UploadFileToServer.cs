/*
 * Uploads one file on a new thread as a multipart POST, then asks the server once a second how far
 * the upload has got. UploadFile reads the whole file, posts it, and keeps the first response line
 * as the upload's identifier. Only after that does it create the progress bar and start the timer.
 * Each GetUploadPercent tick queries the status for that identifier and updates the bar. At 100
 * percent it stops the timer and raises UploadCompleteEvent with the returned uid.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Debug = UnityEngine.Debug;

public class UploadFileToServer{
	
	/// <summary>
	/// The field initializer reads the server address once, when the instance is created.
	/// </summary>
	private  string hostIpAddress = CommonVariables.serverIpAddress;
	
	private string filePath;
	
	private ProgressBar progressBar;
	
	private string guidUploadFile;

	private System.Timers.Timer statusTimer;
	
	public int fileUid;
	
	
	public delegate void UploadCompleteEventHandler(int fileUid);
		
	public event UploadCompleteEventHandler UploadCompleteEvent;
	    		
	public UploadFileToServer(string mFilePath)
	{
		filePath = mFilePath;
		
		// The interval is 1000 ms; the timer is only enabled after the upload request returns.
		statusTimer = new System.Timers.Timer(1000);
	}
	
	public void startUpload(){
		
		Thread myThread = new Thread(new ThreadStart(UploadFile));
		myThread.Start();	
		
	}
	
	private void UploadFile()
	{
		    try{
			FileInfo fileInfo = new FileInfo(filePath);
			long bytes = fileInfo.Length;
			FileStream mFileStream = new FileStream(filePath,FileMode.Open,FileAccess.Read);
			BinaryReader binaryReader = new BinaryReader(mFileStream);
			byte[] fileBuffer =binaryReader.ReadBytes((int)bytes);
			binaryReader.Close();
			mFileStream.Close();
			mFileStream.Dispose();
			WebServicePostData wsPostData = new WebServicePostData();
			Debug.Log("Before upload: "+filePath);
			wsPostData.AddUploadFile("file", Path.GetFileName(filePath), fileBuffer);
			string url = string.Format("http://{0}:21666/rppt_n/webservice/save_file.php", hostIpAddress);
			HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
			wsPostData.PostData(wr);
			WebResponse response = wr.GetResponse();
			Stream st = response.GetResponseStream();
			StreamReader reader = new StreamReader(st);
			// This first response line is the identifier used in every status query.
			guidUploadFile = reader.ReadLine();
			response.Close();

			progressBar = new ProgressBar();
			progressBar.startProgress();
			
			statusTimer.Elapsed += new System.Timers.ElapsedEventHandler(GetUploadPercent);
			statusTimer.AutoReset = true;
			statusTimer.Enabled = true;

		} catch(Exception ex){
			// On any failure the error is only logged and the timer never starts, so no progress
			// or completion event follows.
			Debug.Log(ex.Message);
		}
	}
	
	/// <summary>
	/// Runs on a thread-pool thread on each timer tick. The reply has the form "percent,uid":
	/// "45,0" sets the bar to 0.45, while "100,17" stops the timer, raises the event with 17 and
	/// stops the bar. Empty fields stay 0, and a reply without a comma is skipped.
	/// </summary>
	private void GetUploadPercent(System.Object source, System.Timers.ElapsedEventArgs e)
	{
		WebServicePostData wsPostData = new WebServicePostData();
		string url = string.Format("http://{0}:21666/rppt_n/webservice/get_upload_status.php?guid={1}", hostIpAddress, guidUploadFile);
		HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
		wsPostData.PostData(wr);
		WebResponse response = wr.GetResponse();
		Stream st = response.GetResponseStream();
		StreamReader sr = new StreamReader(st);
		string reply = sr.ReadToEnd();//得到HTML字符串
		response.Close();
		string[] nums = reply.Split(new char[]{','});
		if(nums.Length<2)
			return;
		int progressPercent = 0, uid = 0;
		
		if(nums[0]!=string.Empty)
			progressPercent = int.Parse(nums[0]);

		if(nums[1]!=string.Empty)
			uid = int.Parse(nums[1]);
			
		progressBar.ProgressValue = progressPercent/100.0f;
		
		if(progressPercent >= 100){
			statusTimer.Enabled = false; 
			UploadCompleteEvent(uid);
			progressBar.stopProgress();
		}
	}

	/// <summary>
	/// Encodes the text with the default encoding, converts those bytes to UTF-8, and makes one
	/// char from each UTF-8 byte, so a character that takes three UTF-8 bytes yields three chars.
	/// Null or empty input is returned unchanged, and so is any input when the default encoding is
	/// already UTF-8.
	/// </summary>
	public static  string  GetUnicodeString(string sValue)
	{
		// 得到本地UNICODE编码格式
		  Encoding defaultEncoding = Encoding.Default;
		  Encoding utf8 = Encoding.UTF8;

		  if ( defaultEncoding == utf8 )
		  {
		    return sValue;
		  }

		  if ( null == sValue || 0 == sValue.Length )
		  {
		    return sValue;
		  }

		  byte[] tmpByte = defaultEncoding.GetBytes(sValue);

		  byte[] tmpByteConvert = Encoding.Convert(defaultEncoding, utf8, tmpByte);

		  char[] asCharsTmp = new char[tmpByteConvert.Length];

		  for (int i = 0; i < tmpByteConvert.Length; i++)
		  {
		    asCharsTmp[i] = (char)tmpByteConvert[i];
		  }

		  return new string(asCharsTmp);
	}


}
