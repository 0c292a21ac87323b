/* Stand-in for CrystalHelper.dll, the driver of the smart-crystal device the viewer imports. The device is
 * absent: Init fails, no crystal is found, and closing does nothing. */
int Init(void) { return 0; }
int GetCrystal(void) { return -1; }
int CloseCrystal(int id) { (void)id; return -1; }
void Close(void) { }
