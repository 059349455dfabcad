// Stand-in for the pooling system (APS): copies of the prefabs the scene lists are handed out by name and taken back (deactivated) for reuse; an unknown name (missing art, such as a particle effect) gets a blank object that goes back to the pool after a second.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolingSystem : MonoBehaviour
{
	static PoolingSystem instance;

	// Set by the scene, as in the editor: the prefabs handed out by their names.
	public List<GameObject> prefabs = new List<GameObject>();

	readonly List<GameObject> pooled = new List<GameObject>();

	public static PoolingSystem Instance {
		get {
			if (instance == null) {
				instance = (PoolingSystem)FindObjectOfType(typeof(PoolingSystem));
				if (instance == null)
					instance = new GameObject("PoolingSystem").AddComponent<PoolingSystem>();
			}
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public GameObject InstantiateAPS(string name)
	{
		GameObject prefab = prefabs.Find(p => p != null && p.name == name);
		return prefab != null ? InstantiateAPS(name, prefab.transform.position, Quaternion.identity) : InstantiateAPS(name, Vector3.zero, Quaternion.identity);
	}

	public GameObject InstantiateAPS(string name, Vector3 position, Quaternion rotation)
	{
		pooled.RemoveAll(g => g == null);
		GameObject prefab = prefabs.Find(p => p != null && p.name == name);
		GameObject go = pooled.Find(g => g.name == name);
		if (go != null) {
			pooled.Remove(go);
			go.transform.position = position;
			go.SetActive(true);
		} else if (prefab != null) {
			go = (GameObject)Instantiate(prefab, position, rotation);
			go.name = name;
		} else {
			go = new GameObject(name);
			go.transform.position = position;
		}
		if (prefab == null)
			StartCoroutine(ReturnLater(go));
		return go;
	}

	IEnumerator ReturnLater(GameObject go)
	{
		yield return new WaitForSeconds(1);
		if (go != null)
			go.DestroyAPS();
	}

	internal void Return(GameObject go)
	{
		go.SetActive(false);
		if (!pooled.Contains(go))
			pooled.Add(go);
	}
}

public static class PoolingSystemExtensions
{
	// Back to the pool (deactivated) instead of destroyed.
	public static void DestroyAPS(this GameObject go)
	{
		PoolingSystem.Instance.Return(go);
	}
}
