/*
 * Defines serializable tutorial data: a named list of steps, and for each step its placement,
 * text, popup style and character expression.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TutorialInfo
{
	public string tutorialName = string.Empty;
	public List<TutorialStep> tutorialSteps = null;

	public TutorialInfo()
	{
		tutorialSteps = new List<TutorialStep> ();
	}
}

[Serializable]
public class TutorialStep
{
	public TutorialID id;
	public string position;
	public string header;
	public string description;
	public string popUpStyle;
	public string buttonText;
	public DialogueData.CharacterExpression expression;
	public string localizationKey;


	/// <summary>
	/// Parses position as "x,y" with the invariant culture, so "120.5,-40" gives (120.5, -40); a
	/// string without a comma throws.
	/// </summary>
	public Vector2 Position
	{
		get
		{
			string[] split = position.Split(new char[] {','});
			return new Vector2(float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
