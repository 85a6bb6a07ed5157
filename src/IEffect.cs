/*
 * Contract for a timed effect between a wizard and an opponent, with start and end positions, a
 * start angle, lifecycle events and speed controls.
 */
using UnityEngine;
using System;

public interface IEffect
{
	event System.Action OnEffectStart;
	event System.Action OnEffectLoopBegin;
	event System.Action OnEffectLoopEnd;
	/// <summary>
	/// The end and hit events pass the effect itself, so one handler can serve several effects.
	/// </summary>
	event System.Action< IEffect > OnEffectEnd;
	event System.Action< IEffect > OnEffectHitsTarget;
	 
	void StartEffect();
	void EndEffect();
	string EffectId { get;}

	float Duration{ get; set;}
	float StartAngle{ get; set;}
	Vector2 StartPos{ get; set;}
	Vector2 EndPos{ get; set;}

	WizardController Wizard{ get; set;}
	WizardController Opponent{ get; set;}
	void DefaultSpeedUpAnimation();
	void DoubleSpeedUpAnimation();
	void TrippleSpeedUpAnimation();
	
}
