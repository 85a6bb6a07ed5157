/*
 * A project asset, creatable from the editor's asset menu, that stores a serialized list of
 * entries each pairing a WeponName string with a WeponCode string.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Data", menuName = "WeponList", order = 1)]
public class Weponlookup : ScriptableObject
{

    public List<WeponData> weponList;

    void Start()
    {

    }

    void Update()
    {

    }

    [System.Serializable]
    public class WeponData
    {
        public string WeponName;
        public string WeponCode;
    }
}
