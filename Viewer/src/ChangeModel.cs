using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// On Initial_All: loads a model as "Showed_Model" in Model_Group, from Model_N.assetbundle in the
/// data folder (Application.dataPath/Data) or, for "USBModelFile", from the USB drive's file
/// (CommonVariables.USBModelFilePath), then lets taps go on. Asset bundles are art, which is not
/// drawn here: a blank placeholder object stands in for the loaded model.
/// </summary>
public class ChangeModel : MonoBehaviour
{
    public IEnumerator LoadMainGameObject(string modelName)
    {
        string modelPath;
        if (modelName == "USBModelFile")
        {
            modelPath = CommonVariables.USBModelFilePath;
        }
        else
        {
            modelPath = Application.dataPath + "/Data/" + modelName;
        }
        // The bundle loads over a frame.
        yield return null;
        if (File.Exists(modelPath))
        {
            GameObject model = new GameObject("Showed_Model");
            model.transform.parent = GetComponent<InitialScene>().Model_Group.transform;
            model.transform.localPosition = Vector3.zero;
        }
        else
        {
            Debug.Log("model not found: " + modelPath);
        }
        CommonVariables.canContinueTap = true;
    }
}
