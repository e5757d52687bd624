// Working replacement of EZ GUI's UIManager, UIPanelManager and UIScrollList, written from the game's calls.
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
	public static readonly UIManager instance = new UIManager();
	IUIObject focus;
	// A text field that gets the focus runs its focus delegates (its keyboard opens).
	public IUIObject FocusObject
	{
		get { return focus; }
		set { if (value == focus) return; focus = value; if (value is UITextField) ((UITextField)value).GotFocus(); }
	}
	public List<Camera> uiCameras = new List<Camera>();
	public void AddCamera(Camera cam) { uiCameras.Add(cam); }
	public void RemoveCamera(int index) { if (index < uiCameras.Count) uiCameras.RemoveAt(index); }
}

// Its panels are its direct children.
public class UIPanelManager : MonoBehaviour
{
	public Transform CurrentPanel { get; private set; }

	public void BringIn(string panelName)
	{
		Transform next = transform.Find(panelName);
		if (next == null) { Debug.Log("UIPanelManager: no panel " + panelName); return; }
		for (int i = 0; i < transform.childCount; i++)
			if (transform.GetChild(i) != next) transform.GetChild(i).gameObject.SetActive(false);
		CurrentPanel = next;
		next.gameObject.SetActiveRecursively(true); // a panel comes in whole, as EZ GUI panels that deactivate all on dismiss do
	}
}

public class UIListItem : MonoBehaviour, IUIListObject
{
	public object Data { get; set; }
}

public class UIScrollList : MonoBehaviour
{
	List<IUIListObject> items = new List<IUIListObject>();
	public int Count { get { return items.Count; } }

	// Clones the prefab as a child; its list object is its IUIListObject component (a UIListItem if it has none).
	public IUIListObject CreateItem(GameObject prefab, int position = -1, bool doEase = false)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		go.SetActive(true);
		IUIListObject item = null;
		foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			if (item == null) item = b as IUIListObject;
		if (item == null) item = go.AddComponent<UIListItem>();
		items.Insert(position < 0 || position > items.Count ? items.Count : position, item);
		return item;
	}

	public void ClearList(bool destroy)
	{
		if (destroy) foreach (IUIListObject i in items) Destroy(i.gameObject);
		items.Clear();
	}

	/// <summary>
	/// Empty here, so items stay where they were placed, unlike EZ GUI's list, which lays its items
	/// out again.
	/// </summary>
	public void RepositionItems() { }
}
