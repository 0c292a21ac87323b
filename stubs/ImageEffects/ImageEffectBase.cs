// Stand-in for Standard Assets' ImageEffectBase, written from the viewer's two image effects: it gives them a
// material made from the effect's shader. Nothing is rendered here, so OnRenderImage is never called.
using UnityEngine;

public class ImageEffectBase : MonoBehaviour
{
    public Shader shader;
    Material m_Material;

    protected Material material
    {
        get
        {
            if (m_Material == null) m_Material = new Material(shader);
            return m_Material;
        }
    }

    protected virtual void OnDisable()
    {
        if (m_Material) DestroyImmediate(m_Material);
    }
}
