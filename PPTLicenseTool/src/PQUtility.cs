namespace PPTLicenseTool
{
    public static class PQUtility
    {
        // True until the viewer has been started: MyMessageBox.Start3DPPT clears it once
        // Process.Start succeeds, so the viewer is started only once.
        public static bool isStartCrystalPPT3D = true;
    }
}
