/*
 * Builds four side-by-side file lists from a set of paths and tears them down again. startArrange
 * first destroys any lists from a previous run, creates fresh FileList objects, sorts each path by
 * its lowercase extension into one of four buckets, then gives each list its icon animation, color
 * and titles. destoryArrange unhooks and removes every list that was created.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Debug = UnityEngine.Debug;

public class ArrangeFileObjects : PQBehaviour {

	private List<string> fileNames;
	private FileList[] fileLists;
	private List<string>[] diffTypeFileNames;

	[DllImport("PQGenPNG", CharSet = CharSet.Unicode)]
	public static extern void GeneratePNGWithSize(string str, string filename, int width, int height);

	public ArrangeFileObjects(List<string> mFileNames)
	{
		// Copies the caller's list, so later changes to it do not alter what startArrange sorts.
		fileNames = new List<string>(mFileNames);
		fileLists = new FileList[4];
		diffTypeFileNames = new List<string>[4];
	}

	public void startArrange()
	{
		destoryArrange();
		// Each pass of the loop moves the next list 1.1 to the right, giving x = 0, 1.1, 2.2 and
		// 3.3.
		Vector3 tmpPosition = new Vector3(0.0F, -0.13F, 0.0F);
		// Initial the lists
		for (int index = 0; index < 4; ++index)
		{
			fileLists[index] = new FileList("file_list_" + (index + 1));
			fileLists[index].SetPosition(tmpPosition);
			diffTypeFileNames[index] = new List<string>();
			tmpPosition.x = tmpPosition.x + 1.1F;
		}

		// Classify
		foreach (string name in fileNames)
		{
			string fileExtend = Path.GetExtension(name).ToLower();
			switch (fileExtend)
			{
				case ".ppt":
				case ".pptx":
					diffTypeFileNames[0].Add(name);
					break;
				case ".doc":
				case ".docx":
					diffTypeFileNames[1].Add(name);
					break;
				case ".xls":
				case ".xlsx":
					diffTypeFileNames[2].Add(name);
					break;
				// Any other extension, including a path with none, lands in the fourth list.
				default:
					diffTypeFileNames[3].Add(name);
					break;
			}
		}
		// SetPlaneIcon must come before SetFileTitles, which names each title from the first three
		// characters of the icon path set here.
		fileLists[0].SetPlaneIcon("ppt/PPT_Animation_1_", 2, 118);
		fileLists[0].SetPlaneColor(new Color(0.933F, 0.2F, 0F, 1.0F));
		fileLists[0].SetFileTitles(diffTypeFileNames[0]);

		fileLists[1].SetPlaneIcon("doc/Word_Animation_1_", 2, 118);
		fileLists[1].SetPlaneColor(new Color(0F, 0.259F, 0.765F, 1.0F));
		fileLists[1].SetFileTitles(diffTypeFileNames[1]);

		fileLists[2].SetPlaneIcon("xls/Excel_Animation_1_", 2, 118);
		fileLists[2].SetPlaneColor(new Color(0.243F, 1F, 0F, 0.486F));
		fileLists[2].SetFileTitles(diffTypeFileNames[2]);

		fileLists[3].SetPlaneIcon("model/3D_logo_Animation_1_", 1, 118);
		fileLists[3].SetPlaneColor(new Color(1F, 0.851F, 0.016F, 0.886F));
		fileLists[3].SetFileTitles(diffTypeFileNames[3]);
	}

	public void destoryArrange()
	{
		if (fileLists != null)
		{
			for (int index = 0; index < 4; ++index) 
			{
				if (fileLists [index] != null)
				{
					// DestoryFileList detaches the list's gesture handlers; without it a discarded
					// list would still react to drags and taps.
					fileLists[index].DestoryFileList();
					fileLists[index].Finish();
				}
			}
		}
	}

	public override void Update()
	{
	}
}
