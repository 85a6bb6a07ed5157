/// <summary>
/// The player's stock of tricks and artifacts: won items are added, items put on a hero are taken out and put back.
/// </summary>
public class CollectibleManager
{
	static CollectibleManager instance;

	public static CollectibleManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CollectibleManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Adds count (negative: takes) of the item at that level; other categories are not stocked here.
	/// </summary>
	public void UpdateReward(string categoryCode, string id, int level, int count)
	{
		switch (categoryCode)
		{
		case Constants.Trick_category:
			SessionDb.DB.AddTrick(id, level, count);
			break;
		case Constants.Artifact_category:
			SessionDb.DB.AddArtifact(id, level, count);
			break;
		}
	}
}
