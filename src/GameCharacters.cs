/*
 * Serializable container for a list of character records, initially empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GameCharacters
{
    public List<CharacterInfo> characters = new List<CharacterInfo>();
}
