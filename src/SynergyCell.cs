/*
 * Shows one synergy row. Init stores the info, calls setUI and then applies per-language spacing,
 * size range and fonts. setUI takes icons, name and description from the given info, but takes XP,
 * level and effect value from the session's entry for the same id when one exists, falling back to
 * the given info otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
public class SynergyCell : MonoBehaviour 
{
	public Text synergyNameText;
	public Text levelText;
	public Text descriptionText;
	public Text effectValueText;
	public Text xpText;
	public Image synergyIcon;
	public Image effectIcon;
	public GameObject bg;
	public RectTransform barRect;

	private SynergyInfo synergyInfo;
	
	public void Init(SynergyInfo info,int indexCount)
	{
		synergyInfo = info;
		setUI ();
		// Integer division: indexes 0 and 1 keep the background, and 2 and above hide it.
		if (indexCount / 2 != 0) {
			bg.SetActive (false);
		}

		// These settings override the spacing setUI already applied; only Korean and Japanese also
		// align by geometry.
		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
			descriptionText.lineSpacing = 0.7f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" ||LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			descriptionText.lineSpacing = 1;
			descriptionText.alignByGeometry = true;
		} 
		else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			descriptionText.lineSpacing = 0.7f;
		}
		else 
		{
			descriptionText.lineSpacing = 0.6f;
		}

		//new Text autoAdjust size.
		if(LocalizationManager.Instance.GetCurrentLanguage () == "ja")
		{
			descriptionText.resizeTextMinSize = 90;
			descriptionText.resizeTextMaxSize = 110;
		}
		else
		{
			descriptionText.resizeTextMinSize = 0;
			descriptionText.resizeTextMaxSize = 110;
		}

		if (Utility.GetFont() != null)
		{

			descriptionText.font = Utility.GetFont();
			synergyNameText.font = Utility.GetFont ();
			levelText.font = Utility.GetFont ();
		}
	}
	
	public void setUI()
	{
		synergyIcon.sprite = Resources.Load<Sprite>("Images/UI/" + synergyInfo.id +"_1");
		// Only the first effect picks the icon, so synergyEffects needs at least one entry.
		int effectType=(int)(synergyInfo.synergyEffects[0]);
		effectIcon.sprite = Resources.Load<Sprite>("Images/UI/SynergyEffects_"+effectType);
		effectIcon.SetNativeSize();
		synergyNameText.text = synergyInfo.name;
		descriptionText.text= synergyInfo.description;

		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
			descriptionText.lineSpacing = 0.7f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			descriptionText.lineSpacing = 1;
		} 
		else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			descriptionText.lineSpacing = 0.7f;
		}
		else 
		{
			descriptionText.lineSpacing = 0.6f;
		}

		if (Utility.GetFont() != null)
		{
			
			descriptionText.font = Utility.GetFont();

		}

		SynergyInfo synInfo = SessionDb.DB.GetSynergiestById (synergyInfo.id);
		if (synInfo != null) {
			xpText.text = synInfo.currentXP + "/" + synInfo.NextLevelXP;
			levelText.text = LocalizationManager.Instance.GetText ("level") + " " + synInfo.level;
			effectValueText.text= synInfo.EffectValue + " %";
			float per = 0;
			if (synInfo.currentXP != 0) {
				// The fill ratio uses the session's NextLevelXP, matching the shown XP text.
				per = (float)synInfo.currentXP/ (float)synInfo.NextLevelXP;
			}
			// The bar slides left by 425 times the unfilled share, e.g. 30 of 120 XP gives -425 +
			// 106.25 = -318.75; at zero XP it sits at -425, and at or above full it sits at 0.
			float x = 0;
			if(per >= 1){
				x = 0;
			}
			else{
				x = -425 + 425 * ((float)synInfo.currentXP/ (float)synInfo.NextLevelXP);
			}
			barRect.localPosition = new Vector3 (x, 0, 0);
		} else {
			xpText.text = synergyInfo.currentXP + "/" + synergyInfo.NextLevelXP;
			levelText.text = LocalizationManager.Instance.GetText ("level") + " " + synergyInfo.level;
			effectValueText.text = synergyInfo.EffectValue + " %";
			float per = 0;
			if (synergyInfo.currentXP != 0) {
				per = (float)synergyInfo.currentXP/ (float)synergyInfo.NextLevelXP;
			}
			// Same mapping as above, read from the given info.
			float x = 0;
			if(per >= 1){
				x = 0;
			}
			else{
				x = -425 + 425 * ((float)synergyInfo.currentXP/ (float)synergyInfo.NextLevelXP);
			}
			barRect.localPosition = new Vector3 (x, 0, 0);
		}

	}
}
