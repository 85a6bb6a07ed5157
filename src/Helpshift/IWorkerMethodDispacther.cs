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
	public interface IWorkerMethodDispacther
	{
		/// <summary>
		/// The arguments arrive untyped, so each implementation must cast them for the named api.
		/// </summary>
		void resolveAndCallApi(string methodIdentifier, string api, object[] args); 
	}
}
