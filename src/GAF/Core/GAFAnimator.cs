/*
 * Extends the GAF animator so that, when settings.cacheStates is on, each object state carries
 * precomputed vertices. These are the object's initial vertices transformed by the state's a/b/c/d
 * matrix, with no translation applied. With caching off, the state's vertices are set to null.
 * reload initialises GAFCustomDelegateCreator before handing over to the base reload.
 */
using UnityEngine;
using System.Collections.Generic;
using GAF.Objects;
using GAFInternal.Core;
using GAFInternal.Data;
using GAFInternal.Objects;
namespace GAF.Core
{
	/// <summary>
	/// GAF MovieClip which along with GAF Object display list controller (which runs on the same game object). 
	/// </summary>
	[AddComponentMenu("GAF/GAFAnimator")]
	[RequireComponent(typeof(GAFObjectsManager))]
	[ExecuteInEditMode]
	public class GAFAnimator : GAFAnimatorInternal<GAFObjectsManager>
	{
		/// <summary>
		/// Restarts the animation
		/// </summary>
		public override void reload()
		{
            GAFCustomDelegateCreator.Init();
			base.reload ( );
		}

		/// <summary>
		/// Requires _State.id to be a key in _Objects. The vertices array has four slots, so the
		/// object may have at most four initial vertices.
		/// </summary>
		protected override void setState ( ref GAFObjectStateData _State, Dictionary<uint, IGAFObject> _Objects )
		{
			if (settings.cacheStates)
			{
				_State.vertices = new Vector3[ 4 ];

                float scaleK = settings.pixelsPerUnit / settings.scale;

                Matrix4x4 flashMatrix = Matrix4x4.identity;

                GAFInternal.Objects.IGAFObjectImpl obj = _Objects[_State.id].impl;
				
				// Unity indexes [row, column], so x' = a*x + c*y and y' = b*x + d*y. For example,
				// a=2, d=1, b=c=0 maps (1,1,0) to (2,1,0).
				flashMatrix [ 0, 0 ] = _State.a;
				flashMatrix [ 0, 1 ] = _State.c;
				
				flashMatrix [ 1, 0 ] = _State.b;
				flashMatrix [ 1, 1 ] = _State.d;
				
				for( int countVert = 0; countVert < obj.initialVertices.Length; countVert++ )
				{   
					_State.vertices [ countVert ] = flashMatrix.MultiplyPoint3x4 ( obj.initialVertices [ countVert ] );
				}
			}
			else
			{
				_State.vertices = null;			
			}
		}

	}
}
