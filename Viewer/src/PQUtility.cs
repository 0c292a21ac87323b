using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Shared helpers of the viewer: hit tests through the scene's cameras, renderer switching, text
/// pictures, the touch-device plane, the end of an upload and the licence gate.
/// </summary>
public class PQUtility
{
    [DllImport("PQGenPNG", CharSet = CharSet.Unicode)]
    public static extern void GeneratePNGWithSize(string str, string filename, int width, int height);

    /// <summary>
    /// The objects carrying the tag that a ray from the screen point through the named camera hits,
    /// nearest first. The ray sees only the camera's layers. A collider often sits on a child (the
    /// "plane" of a slide prefab), so the hit counts for the collider's object or, failing that, its
    /// nearest parent with the tag. A camera that is missing or inactive hits nothing.
    /// </summary>
    private static List<GameObject> HitedObjects(Vector2 screenPos, string tag, string cameraName)
    {
        List<GameObject> hitedObjects = new List<GameObject>();
        foreach (Transform hited in HitedTransforms(screenPos, cameraName))
        {
            Transform tagged = hited;
            while (tagged != null && tagged.gameObject.tag != tag)
            {
                tagged = tagged.parent;
            }
            if (tagged != null && !hitedObjects.Contains(tagged.gameObject))
            {
                hitedObjects.Add(tagged.gameObject);
            }
        }
        return hitedObjects;
    }

    private static List<Transform> HitedTransforms(Vector2 screenPos, string cameraName)
    {
        List<Transform> hitedTransforms = new List<Transform>();
        GameObject cameraObject = GameObject.Find(cameraName);
        if (cameraObject == null || cameraObject.camera == null)
        {
            return hitedTransforms;
        }
        Camera camera = cameraObject.camera;
        Ray ray = camera.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0));
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, camera.cullingMask);
        Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            hitedTransforms.Add(hit.collider.transform);
        }
        return hitedTransforms;
    }

    /// <summary>
    /// Name of the nearest object with the tag under the screen point, seen through the named
    /// camera, or null when there is none.
    /// </summary>
    public static string FindHitedGameObject(Vector2 screenPos, string tag, string cameraName)
    {
        List<GameObject> hitedObjects = HitedObjects(screenPos, tag, cameraName);
        if (hitedObjects.Count == 0)
        {
            return null;
        }
        return hitedObjects[0].name;
    }

    public static string PQFindHitObjectByTag(Vector2 screenPos, string tag, string cameraName)
    {
        return FindHitedGameObject(screenPos, tag, cameraName);
    }

    /// <summary>
    /// Name of the paint menu button (tag GUI, seen by Paint_Menu_Camera) under the point, or null.
    /// </summary>
    public static string FindHitedInterface(Vector2 screenPos)
    {
        return FindHitedGameObject(screenPos, "GUI", "Paint_Menu_Camera");
    }

    /// <summary>
    /// Whether an object of that name and tag is under the screen point, seen through the camera.
    /// </summary>
    public static bool IsHitedGameObject(Vector2 screenPos, string objectName, string cameraName, string tag)
    {
        foreach (GameObject hited in HitedObjects(screenPos, tag, cameraName))
        {
            if (hited.name == objectName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the object, or one of its children, is under the screen point, seen through the
    /// camera.
    /// </summary>
    public static bool IsHitedGameObject(Vector2 screenPos, string cameraName, GameObject target)
    {
        if (target == null)
        {
            return false;
        }
        foreach (Transform hited in HitedTransforms(screenPos, cameraName))
        {
            for (Transform t = hited; t != null; t = t.parent)
            {
                if (t == target.transform)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the given plane (tagged as given) is under the screen point, seen through the camera.
    /// A plane that is gone counts as not hit.
    /// </summary>
    public static bool IsHitedPlane(Vector2 screenPos, GameObject plane, string cameraName, string tag)
    {
        if (plane == null)
        {
            return false;
        }
        return HitedObjects(screenPos, tag, cameraName).Contains(plane);
    }

    /// <summary>
    /// Shows or hides every renderer of the object and of all its children, active or not.
    /// </summary>
    public static void ToggleRenderers(GameObject mGameObject, bool isShow)
    {
        foreach (Renderer mRenderer in mGameObject.GetComponentsInChildren<Renderer>(true))
        {
            mRenderer.enabled = isShow;
        }
    }

    /// <summary>
    /// Reads a PNG file into a new texture.
    /// </summary>
    public static Texture2D LoadFileTexutreARGBWinNT(string fileName)
    {
        Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
        texture.LoadImage(File.ReadAllBytes(fileName));
        return texture;
    }

    /// <summary>
    /// Shows on ConnectPlane whether the touch device is connected: green when it is, red when not.
    /// isShow shows or hides the plane.
    /// </summary>
    public static void ChangeConnectPlane(bool isConnect, bool isShow)
    {
        GameObject connectPlane = GameObject.Find("ConnectPlane");
        connectPlane.renderer.material.SetColor("_Color", isConnect ? Color.green : Color.red);
        ToggleRenderers(connectPlane, isShow);
    }

    /// <summary>
    /// Raised on the upload's timer thread with the new entry's b_id. The viewer shows that entry
    /// through GUITouch.Update's reload by uid, as for a remote "show".
    /// </summary>
    public static void OnUploadComplete(int fileUid)
    {
        CommonVariables.mobileUploadUid = fileUid;
        CommonVariables.isRemoteControlReload = true;
    }

    /// <summary>
    /// Licence gate, first half: whether the licence dongle is present.
    /// </summary>
    public static bool CheckDogOrPQ()
    {
        return Licence.Dongle.IsPresent();
    }

    /// <summary>
    /// Licence gate, second half: whether the licence server grants this machine a running trial.
    /// Without one the trial counts as over, and the viewer shows its trial notice.
    /// </summary>
    public static bool CheckTrialData()
    {
        bool isTrialValid = Licence.LicenceServer.IsTrialValid(Environment.MachineName);
        CommonVariables.trialVersion = !isTrialValid;
        return isTrialValid;
    }
}
