/*
 * Outside the first scene, builds a character record for each entry in the game database's
 * character lookup and adds it to the database. Each record takes its id and name from the entry,
 * damage 5 and health 180. Then every stored character's rank is set to 1.
 */
using UnityEngine;

public class LocalGameDataHandler : MonoBehaviour
{
    private GameDb gameDb;

    private const int BASE_HEALTH = 100;
    private const int BASE_DAMAGE = 5;

    void Awake()
    {
        gameDb = FindObjectOfType<GameDb>();

        if(!GameManager.Instance.isFirstScene)
        {
            var characterLookup = gameDb.CharacterLookupData;

            if(characterLookup != null)
                characterLookup.charactersList.ForEach( c => {
                    var info = new CharacterInfo();
                    info.id = c.characterCode;
                    info.name = c.characterName;
                    info.baseDamage = BASE_DAMAGE;
                    // Health is the base of 100 plus 80, giving 180.
                    info.baseHealth = BASE_HEALTH + 80;                    
                    gameDb.AddCharacter(info);
                } );

            if(gameDb != null)
            {
                var characters = gameDb.GetAllCharacters();

                System.Array.ForEach(characters, c => {
                    c.rank = 1;
                });
            }
        }
    }
}
