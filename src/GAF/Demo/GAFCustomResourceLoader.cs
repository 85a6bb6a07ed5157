/*
 * Two example ways to look up texture resources by name: a component that searches a serialized
 * list of preloaded resources, and a static loader that asserts and returns null.
 */
using UnityEngine;

using GAFInternal.Assets;


using System.Collections.Generic;

namespace GAF.Demo
{
    [AddComponentMenu( "GAF/Demo/GAFCustomResourceLoader" )]
    public class GAFCustomResourceLoader : MonoBehaviour
    {   
        [SerializeField]
        private List<GAFTexturesResourceInternal> PreloadedResources = new List<GAFTexturesResourceInternal>( );
        
        public GAFTexturesResourceInternal getResource(string _ResourceName)
        {           
            // Returns the first resource whose name matches exactly, or null if none does. With
            // duplicate names, the earlier list entry wins.
            return PreloadedResources.Find(( GAFTexturesResourceInternal resource ) => { return resource.name == _ResourceName; });
        }
    }

    public static class GAFCustomStaticResourceLoader
    {
        public static GAFTexturesResourceInternal getResource(string _ResourceName)
        {
            GAFTexturesResourceInternal resource = null;           
            GAFInternal.Utils.GAFUtils.Assert(false, "[GAF] GAFCustomStaticResourceLoader::getResource - is supposed to work only in editor and as example.\n Extend it if you want it to work in final builds!");
       
            return resource;
        }
    }
}
