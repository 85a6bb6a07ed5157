/// <summary>
/// Plain data for DisplayCharacterDetails; health and cooldown are compared as current over total.
/// </summary>
public class CharacterDetails
{
    public float currentHealth;
    public float currentCoolDown;
    public WizardController.CharacterType characterType;
    public string id;
    public float totalInitialHealth;
    public float totalCoolDown;
    public int level;
    public int rank;
}
