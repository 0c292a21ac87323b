/*
 * On start, creates and starts a USB device monitor and stores it in a shared static field.
 */
using UnityEngine;

public class TestTheCode : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        var monitor = new USBDeviceMonitor();
        monitor.StartMonitor();
        CommonVariables.usbDeviceMonitor = monitor;
    }
}
