/*
 * Version strings assembled once from static parts when the type initializes.
 */
namespace RALNOLIO.Multitouch
{
  internal static class Release
  {
    private static string prefix = "Beta";
    private static int majorVer = 1;
    private static int minorVer = 0;
    private static int buildVer = 0;
    private static int revisionVer = 6901;
    private static string buildDate = "20120817"; // YYYYMMDD
    /// <summary>
    /// Static fields initialize in textual order, so the parts must stay above these two strings or
    /// they would read as null or zero.
    /// </summary>
    public static string fullVersion = prefix + "-" + majorVer + "." + minorVer + "." + buildVer + "." + revisionVer + "." + buildDate;
    public static string mainVersion = majorVer + "." + minorVer;
  }
}
