/*
 * Stores the transform position as a pivot on Awake and draws a unit cube there while selected.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GafPivotSetter : MonoBehaviour 
{
  
  public Vector3 pivotPosition;

  void Awake ()
  {
     pivotPosition = this.transform.position;
  }
     
  void OnDrawGizmosSelected()
  {
      Gizmos.DrawCube(pivotPosition, new Vector3(1, 1, 1));
  } 
}
