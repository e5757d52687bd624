/*
 * Instantiates prefab once as a child of this object, either on the first enable or when
 * LoadImmediately is called; the instantiated field prevents a second copy.
 */
using UnityEngine;

public class LoadOnEnable : MonoBehaviour
{
    public GameObject prefab;
    private GameObject instantiated;

    void OnEnable()
    {

        if (prefab != null && instantiated == null)
        {
            GameObject go = (GameObject)Instantiate(prefab);
            // Parents the copy here without changing its world transform.
            go.transform.parent = transform;
            instantiated = go;
        }
    }

    public void LoadImmediately()
    {
        if (instantiated != null)
            return;
        if (prefab != null)
        {
            instantiated = (GameObject)Instantiate(prefab);
            instantiated.transform.parent = transform;
        }
    }
}
