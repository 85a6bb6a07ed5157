/*
 * Extends the partial ArenaManager with a private coroutine that produces no player data and
 * changes no state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using QueueData = SocketSimViewData.SimQueueData;
using EffectData = SocketSimViewData.SimEffectData;
using ConsequenceData = SocketSimViewData.SimConsequenceData;
using Facebook.Unity;
using NewWizardsTailDetection;
using SocketSimViewData;
using Firebase.RemoteConfig;
using GameGlobal = Data.Globals;

/// <summary>
/// The whole battle is managed by this class
/// </summary>
public partial class ArenaManager : MonoBehaviour
{
    /// <summary>
    /// Yields null once, so a coroutine run resumes next frame and then ends.
    /// </summary>
    private IEnumerator GetPlayerDataCoroutine() {
       yield return null;
   }
}
