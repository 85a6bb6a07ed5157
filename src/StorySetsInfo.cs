/*
 * Story set model holding dialogue entries, with a Duplicate that copies them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StorySetsInfo : ATBaseModel
{
	#region Properties
	/// <summary>
	/// The dialog infomation for the new Story Episode System
	/// </summary>
	public DialogueData[] dialogueInfo = new DialogueData[0];
	#endregion


	#region Public methods
	/// <summary>
	/// Each dialogue is copied through its own Duplicate, so the copy owns separate entries. Only
	/// id, categoryCode, description and groupName come over from the base fields.
	/// </summary>
	public override ATBaseModel Duplicate ()
	{
		StorySetsInfo sets = new StorySetsInfo();
		List<DialogueData> dialouges = new List<DialogueData>();

		Array.ForEach(dialogueInfo, (DialogueData r) => {
			dialouges.Add(r.Duplicate());
		});

		sets.dialogueInfo = dialouges.ToArray();
		sets.categoryCode = categoryCode;
		sets.id = id;
		sets.description = description;
		sets.groupName = groupName;
		return sets;
	}
	#endregion
}
