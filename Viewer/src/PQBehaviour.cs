using System.Collections.Generic;

/// <summary>
/// Base of the viewer's plain per-frame objects that are made with new rather than added as
/// components (ArrangeFileObjects, FileList, PQCameraSwitch, ProgressBar, BezierStoryBoard). Each
/// one lives from its construction until Finish, and gets Update once a frame meanwhile: the scene's
/// InitialScene (on Initial_All) calls UpdateAll from its own Update.
/// </summary>
public class PQBehaviour
{
    // Objects may be made on a worker thread (ProgressBar), so the list is locked.
    private static List<PQBehaviour> liveBehaviours = new List<PQBehaviour>();

    private bool isFinished = false;

    public PQBehaviour()
    {
        lock (liveBehaviours)
        {
            liveBehaviours.Add(this);
        }
    }

    public virtual void Update()
    {
    }

    public void Finish()
    {
        isFinished = true;
        lock (liveBehaviours)
        {
            liveBehaviours.Remove(this);
        }
    }

    /// <summary>
    /// Runs one frame of every live object. The list is copied first, so objects made during this
    /// frame start on the next one; one finished earlier in this frame is skipped.
    /// </summary>
    public static void UpdateAll()
    {
        PQBehaviour[] behaviours;
        lock (liveBehaviours)
        {
            behaviours = liveBehaviours.ToArray();
        }
        foreach (PQBehaviour behaviour in behaviours)
        {
            if (!behaviour.isFinished)
            {
                behaviour.Update();
            }
        }
    }
}
