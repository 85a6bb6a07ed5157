using UnityEngine;

/// <summary>
/// The argument is untyped, so each handler must cast arg to whatever type its sender passes.
/// </summary>
public delegate void Callback(object arg);

/// <summary>
/// Monos the parameter delegate.
/// </summary>
public delegate void MonoParameterDelegate(string message);

/// <summary>
/// Characters the Info.
/// </summary>
public delegate void OnCharacterInfo(WizardController wizard);

public delegate void MovementEndCallBack();
public delegate void HalfMovementDoneCallBack();

public delegate void OnBundleCached(string bundleName);
