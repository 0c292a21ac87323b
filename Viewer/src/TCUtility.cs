/*
 * Builds mipmapped, trilinear-filtered Unity textures from raw pixel buffers in three layouts, and
 * lists the files of a directory. One layout has a 12-byte header carrying width and height,
 * followed by RGBA bytes that are copied straight into a shared pinned array. Another has an
 * 8-byte header with a marker of 1 and a scaled ratio, followed by BGRA pixels. The last is a
 * header-less BGRA file whose byte length alone picks the side length.
 */
using UnityEngine;
using System.IO;
using System;
using System.Runtime.InteropServices;

public class TCUtility
{
    /// <summary>
    /// Static pixel buffer shared by every LoadTextureFromRGBFileEx3 call; it is only reallocated
    /// when the pixel count changes or no handle is held yet.
    /// </summary>
    private static Color32[] colors = new Color32[1];
    private static IntPtr colorPtr;
    private static GCHandle pinnedArray;
    /// <summary>
    /// 查询某目录下的文件
    /// FileName包含路径
    /// </summary>
    /// <param name="directoryName"></param>
    /// <returns></returns>
    public static string[] GetFileNamesInDir(string directoryName)
    {
        return Directory.GetFiles(directoryName);
    }

    public static Texture2D LoadTextureFromRGBFileEx3(byte[] buffer,out float ratio)
    {
        ratio = 1;
        // Width sits at byte offset 4 and height at offset 8; bytes 0 to 3 are not read here.
        var width = BitConverter.ToInt32(buffer, 4);
        var height = BitConverter.ToInt32(buffer, 8);
        // For example, 1920 by 1080 gives a ratio of about 1.778.
        ratio = (float)width / height;
        var count = width * height;
        if (colors.Length != count || !pinnedArray.IsAllocated)
        {
            // The array it replaces is unpinned, so only the current one stays pinned.
            if (pinnedArray.IsAllocated) pinnedArray.Free();
            colors = new Color32[count];
            pinnedArray = GCHandle.Alloc(colors, GCHandleType.Pinned);
            colorPtr = pinnedArray.AddrOfPinnedObject();
        }
        // Color32 is four bytes in r, g, b, a order, so the bytes after the 12-byte header land as
        // RGBA; the buffer must hold at least 12 + count * 4 bytes.
        Marshal.Copy(buffer, 12, colorPtr, count * 4);
        var t = new Texture2D(width, height, TextureFormat.RGBA32, true);
        t.SetPixels32(colors);

        t.anisoLevel = 9;
        t.filterMode = FilterMode.Trilinear;
        // Rebuilds the mipmap chain and drops the CPU-side copy of the pixels.
        t.Apply(true, true);
        return t;
    }

    public static Texture2D LoadTextureFromRGBFileEx(byte[] buffer, out float ratio)
    {
        ratio = 1;
        var header = BitConverter.ToInt32(buffer, 0);
        var isMatch = 0;


        if (header == 1)
            isMatch = 1;
        if (isMatch != 1)
            return null;
        var width = 0;
        //total 4096x4096x4
        if (buffer.Length - 8 == 4096 * 4096 * 4)
            width = 2048;
        else if (buffer.Length - 8 == 2048 * 2048 * 4)
            width = 1024;
        else if (buffer.Length - 8 == 1024 * 1024 * 4)
            width = 512;
        if (width == 0)
            return null;

        // The ratio is stored as an integer in thousandths, so 1778 becomes 1.778.
        ratio = BitConverter.ToInt32(buffer, 4) / 1000f;
        var start = 8;
        var colors = new Color32[width * width];
        for (var i = 0; i < width * width; i++)
        {
            // Swaps bytes 0 and 2, turning stored BGRA into RGBA.
            colors[i] = new Color32(buffer[start + 2], buffer[start + 1], buffer[start + 0], buffer[start + 3]);
            start += 4;
        }
        var t = new Texture2D(width, width, TextureFormat.ARGB32, true);
        t.SetPixels32(colors);

        t.anisoLevel = 9;
        t.filterMode = FilterMode.Trilinear;
        t.Apply(true, true);
        return t;
    }
    public static Texture2D LoadTextureFromRGBFile(string fileName)
    {

        var buf = File.ReadAllBytes(fileName);
        var width = 0;
        //total 4096x4096x4
        if (buf.Length == 4096 * 4096 * 4)
            width = 2048;
        else if (buf.Length == 2048 * 2048 * 4)
            width = 1024;
        else if (buf.Length == 1024 * 1024 * 4)
            width = 512;
        else
            return null;
        var start = 0;
        var colors = new Color32[width * width];
        for (var i = 0; i < width * width; i++)
        {
            // The fourth byte of each pixel is skipped and alpha is forced to fully opaque.
            colors[i] = new Color32(buf[start + 2], buf[start + 1], buf[start + 0],255);
            start += 4;
        }
        var t = new Texture2D(width, width, TextureFormat.RGB24, true);
        t.SetPixels32(colors);

        t.anisoLevel = 9;
        t.filterMode = FilterMode.Trilinear;
        t.Apply(true, true);
        return t;
    }
}
