/// <summary>
/// Serializable record of one hero entry: an index, a status flag and an id.
/// </summary>
[System.Serializable]
public class SelectedHeroesInfo
{
    public int index;
    public bool status;
    public string id;
}
