/*
 * Holds one string id; as a struct it is copied whenever it is assigned or passed.
 */
using UnityEngine;



public struct CombatArtifactInfo
{
	public string id;  
}
