using UnityEngine;

public class TestTheCode : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        var a = new USBDeviceMonitor();
        a.StartMonitor();
        // Kept in CommonVariables so other code can reach the running monitor.
        CommonVariables.usbDeviceMonitor = a;
    }
}
