using UnityEngine;

/// <summary>
/// The upload's progress in the scene. It is made and fed on the upload's threads, so those only
/// set its state; its Update, on the main thread, shows it as the object Upload_Progress_Bar whose
/// x scale is the progress (0..1). After stopProgress it removes the bar and takes down the black
/// loading plane that the upload's caller put up.
/// </summary>
public class ProgressBar : PQBehaviour
{
    private volatile bool isStarted = false;
    private volatile bool isStopped = false;
    private float progressValue = 0f;
    private GameObject barObject;

    public float ProgressValue
    {
        get { return progressValue; }
        set { progressValue = value; }
    }

    public void startProgress()
    {
        isStarted = true;
    }

    public void stopProgress()
    {
        isStopped = true;
    }

    public override void Update()
    {
        if (isStopped)
        {
            if (barObject != null)
            {
                Object.Destroy(barObject);
                barObject = null;
            }
            PQUtility.ToggleRenderers(GameObject.Find("black_loading_plane"), false);
            Finish();
            return;
        }
        if (isStarted)
        {
            if (barObject == null)
            {
                barObject = new GameObject("Upload_Progress_Bar");
            }
            barObject.transform.localScale = new Vector3(progressValue, 1f, 1f);
        }
    }
}
