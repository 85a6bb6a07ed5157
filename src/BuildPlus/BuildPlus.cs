/*
 * Holds build data for the program in a ScriptableObject asset and writes it to XML. The first
 * entry in the versions list is treated as the current version.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;


public class BuildPlusSO : ScriptableObject {
	public BuildPlus.Build build;	
}


namespace BuildPlus {
[System.Serializable]
public class Build : XmlSerializableData<Build> {
	public int xmlVersion;
	public List<Version> versions = new List<Version>();
	[XmlIgnore]
	public string releaseNotes;

	/// <summary>
	/// Returns null when the list is empty, so callers need to check the result before using it.
	/// </summary>
	public Version CurrentVersion { get {
		if (versions.Count>0) return versions[0];
		else return null;
	}}

	public override void PreSerialize ()
	{
		base.PreSerialize ();

		foreach(Version v in versions)
			v.PreSerialize();
	}
}



}
