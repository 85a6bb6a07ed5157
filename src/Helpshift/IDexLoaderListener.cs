using System.ComponentModel;
using UnityEngine;

namespace Helpshift
{
    //
    // Reduced for Helpshift Unity Extension.
    //
    // Note:
    // * System.ComponentModel.Browsable must be set to false.
    // * interface must be renamed for C# such as "I..".
    //
    [Browsable(false)]
    public interface IDexLoaderListener
    {
        /// <summary>
        /// It takes no arguments, so listeners get no detail about the load.
        /// </summary>
        void onDexLoaded();
    };
}
