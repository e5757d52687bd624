/*
 * On Awake, fills in missing main textures on the materials of this object's renderers and their
 * children. Each texture is looked up by path plus the material name, with Unity's " (Instance)"
 * and "(Clone)" suffixes removed. LoadFromCache tries Resources first, then the main asset bundle
 * by the last path segment, then two "assetBund"-prefixed Resources folders, logging an error and
 * returning null if all fail.
 */
using UnityEngine;

public class GroupTextureLoader : MonoBehaviour
{
    public string path = string.Empty;

    public void Awake()
    {
        Renderer[] renders = GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renders)
        {
            LoadFromCache(render);
        }
    }

    string LastWord(string path)
    {
        // E.g. "a/b/tex" gives "tex"; a path with no '/' is returned whole.
        string[] parts = path.Split('/');

        return parts[parts.Length - 1];
    }

    public Object LoadFromCache(string resource, System.Type t)
    {
        Object ret = Resources.Load(resource);
        if (ret == null && SmartFoxManager.wwwMainAssetBundle != null)
        {
            if (t == null)
            {
                ret = SmartFoxManager.wwwMainAssetBundle.Load(LastWord(resource));
            }
            else
            {
                ret = SmartFoxManager.wwwMainAssetBundle.Load(LastWord(resource), t);
            }
        }
        if (ret == null)
        {
            ret = Resources.Load("assetBund/" + resource);
        }
        if (ret == null)
        {
            ret = Resources.Load("assetBund/assetBund/" + resource);
        }

        if (ret == null)
        {
            SmartFoxManager.LogError("resource loading failed:" + resource);
        }
        return ret;
    }

    private void LoadFromCache(Renderer r)
    {
        if (Application.isEditor)
        {
            // In the editor it uses materials, which Unity instantiates per renderer. In a build
            // it writes sharedMaterials, so a texture set there shows on every renderer sharing
            // that material.
            for (int index = 0; index < r.materials.Length; index++)
            {
                if (r.materials[index].mainTexture == null)
                {
                    // E.g. "Wing (Instance)" becomes "Wing" before path is prepended; a null load
                    // leaves the texture empty.
                    r.materials[index].mainTexture = (Texture2D)LoadFromCache(path + r.materials[index].name.Replace(" (Instance)", string.Empty).Replace("(Clone)", string.Empty), typeof(Texture2D));
                }
            }
        }
        else
        {
            for (int index = 0; index < r.sharedMaterials.Length; index++)
            {
                if (r.sharedMaterials[index].mainTexture == null)
                {
                    r.sharedMaterials[index].mainTexture = (Texture2D)LoadFromCache(path + r.sharedMaterials[index].name.Replace(" (Instance)", string.Empty).Replace("(Clone)", string.Empty), typeof(Texture2D));
                }
            }
        }
    }
}
