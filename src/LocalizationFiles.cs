/*
 * Holds an inspector-assigned array of text assets for other scripts to read.
 */
using UnityEngine;

public class LocalizationFiles : MonoBehaviour
{
	public TextAsset[] files;
}
