/*
 * Holds one line of dialogue: the speaker's code, a title, the text, an expression, a size and the
 * moment it plays.
 */
using System;

[Serializable]
public class DialogueData
    {
		public enum CharacterExpression
		{
			None,
			Normal,
			Angry,
			Sad,
			Excited,
			Smug,
			Happy,
			Annoyed
		};

		public enum DialogueTime
		{
			MapScreen,
			AfterDefeatUI,
			AfterVctoryUI,
			BattleStart,
			SelectSquadAfterDiceScreen,
			AfterBattleDefeat,
			AfterBattleVictory,
			HardModeTutorial,
            /// <summary>
            /// Set explicitly to 9; the members above run from 0 to 7, so the value 8 names no
            /// member.
            /// </summary>
            SelectSquad = 9,
		}

		public enum DialogueSize
		{
			/// <summary>
			/// Starts at 1, so an unset DialogueSize, whose default value is 0, matches no member.
			/// </summary>
			Medium = 1,
			Large,
			DiceLord
		}

		public string id;
		public string CharacterCode;
		public string Title;
		public string Description;
		public CharacterExpression characterExpression;
		public DialogueSize dialogueSize;
		public DialogueTime dialogueTime;
		public bool isTutorialDialogue;
        public string titleIndex;

        public DialogueData()
        {
        }

        public DialogueData Duplicate()
        {
            DialogueData info = new DialogueData();
            info.CharacterCode = CharacterCode;
            info.Description = Description;
            return info;
        }
}
