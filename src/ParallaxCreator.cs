/*
 * Builds parallax scene content under this object. CreateLayer adds a child named after an
 * EParallaxLayer value, and OpenObjectEditor lists the .png and .prefab files in a Resources
 * texture folder. CreateObjects turns the chosen file name into a sprite or prefab instance under
 * the matching layer child. The two flags record which mode is open, and Clear removes every
 * child.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using System;

public class ParallaxCreator : MonoBehaviour {

	public string folderName;
	public List<string> fileNameList = new List<string>();
	public bool isLayerEditor;
	public bool isObjectEditor;
	public EParallaxLayer layer;
	public string path = "Assets/Resources/";
	public float speedX;

	public string objectName;
	public int objectSortingOrderInLayer;
	public EParallaxLayer objectLayer;

	void Awake () {
		isLayerEditor = false;
		isObjectEditor = false;
	}

	public void OpenLayerCreation () {
		isLayerEditor = true;
		isObjectEditor = false;
	}

	public void CreateLayer (EParallaxLayer layer) {
		GameObject go = new GameObject ();
		go.transform.SetParent (transform, false);
		go.transform.name = layer.ToString ();
	}

	public void OpenObjectEditor () {

		// With no folder name, nothing is listed and both flags keep their values.
		if (string.IsNullOrEmpty (folderName)) {
			return;
		}

		// Files are read from disk under Application.dataPath. Png names come before prefab names,
		// and fileNameList is rebuilt on each call.
		DirectoryInfo dirInfo = new DirectoryInfo (Application.dataPath + "/Resources/Textures/" + folderName);
		FileInfo[] info = dirInfo.GetFiles ("*.png");
		FileInfo[] info2 = dirInfo.GetFiles ("*.prefab");

		List<FileInfo> fInfo = info.ToList ();
		foreach (FileInfo fi in info2) {
			fInfo.Add (fi);
		}

		fileNameList.Clear ();

		foreach (FileInfo f in fInfo) {
			fileNameList.Add (f.Name);
		}
		isObjectEditor = true;
		isLayerEditor = false;
	}

	public void CreateObjects () {
		GameObject go;

		//add png
		if (objectName.Contains (".png")) {
			go = new GameObject ();
			go.AddComponent<SpriteRenderer> ();
			// The text before the first dot is both the name and the Resources key, because
			// Resources.Load takes paths without extensions: tree.png loads Textures/folder/tree.
			go.name = objectName.Split (new char[] { '.' })[0];

			Sprite sp = Resources.Load<Sprite> ("Textures/" + folderName + "/" + objectName.Split (new char[] { '.' })[0]);

			if (sp != null) {
				go.transform.GetComponent<SpriteRenderer> ().sprite = sp;
			}

			go.transform.GetComponent<SpriteRenderer> ().sortingLayerName = objectLayer.ToString ();
			go.transform.GetComponent<SpriteRenderer> ().sortingOrder = objectSortingOrderInLayer;

			// If CreateLayer never ran for objectLayer, Find returns null and the object stays at
			// the scene root.
			go.transform.SetParent (transform.Find (objectLayer.ToString ()), false);

		}
		//add prefab
		else {
			go = Instantiate (Resources.Load ("Textures/" + folderName + "/" + objectName.Split (new char[] { '.' })[0])) as GameObject;
			go.name = objectName.Split (new char[] { '.' })[0];

			if (go.transform.GetComponent<SpriteRenderer> () != null) {
				go.transform.GetComponent<SpriteRenderer> ().sortingLayerName = objectLayer.ToString ();
				go.transform.GetComponent<SpriteRenderer> ().sortingOrder = objectSortingOrderInLayer;
			}

			go.transform.SetParent (transform.Find (objectLayer.ToString ()), false);
		}
	}

	public void Clear () {
		int count = transform.childCount;
		// Going backwards keeps the indices still to visit valid while children are destroyed.
		for (int i = count - 1; i >= 0; i--) {
			DestroyImmediate (transform.GetChild (i).gameObject);
		}
	}
}
