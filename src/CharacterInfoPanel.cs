/*
 * Shows a pop-up listing a wizard's abilities when a touch-and-hold gesture or a TouchController
 * character-info event names a wizard. Start subscribes to both event sources and hides the
 * pop-up, and OnDestroy unsubscribes from them. SetAbilityItems clears old rows, adds one
 * AbilityItem row per ability and places the pop-up beside the wizard. Close hides the pop-up and
 * drops the wizard reference; it runs on a mouse press while the pop-up is open, or when the shown
 * wizard dies.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoPanel : MonoBehaviour
{

    public Image CharacterImage;
    public GameObject AbilityPrefab;
    public GameObject ContentParent;
    public GameObject AbilityInfoPopUp;

    private GestureRecognizer gestureRecognizer;
    private WizardController wizard;

    private void Start()
    {
        TouchController.OnCharacterInfo += OnAttackInfoPopupEvent;

        gestureRecognizer = FindObjectOfType<GestureRecognizer>();
        // The gesture source is optional and is kept in a field so OnDestroy can unsubscribe from
        // the same instance.
        if (gestureRecognizer != null)
        {
            gestureRecognizer.OnGesture += OnAttackInfoPopupEvent;
        }
        AbilityInfoPopUp.SetActive(false);
    }

    private void OnDestroy()
    {
        if (gestureRecognizer != null)
        {
            gestureRecognizer.OnGesture -= OnAttackInfoPopupEvent;
        }
        TouchController.OnCharacterInfo -= OnAttackInfoPopupEvent;
    }

    private void Update()
    {
        // Any left mouse press while the pop-up is open closes it.
        if (AbilityInfoPopUp.activeSelf && Input.GetMouseButtonDown(0))
        {
            Close();
        }
    }

    public void SetAbilityItems(WizardController wizard)
    {
        this.wizard = wizard;
        ClearItems();

        // If the "ImpactChestFx" bone is missing or the wizard is not in base, the method returns
        // after clearing the rows and leaves the pop-up's visibility as it was.
        Spine.Bone bone = wizard.transform.GetComponent<Spine.Unity.SkeletonAnimator>().skeleton.FindBone("ImpactChestFx");
        Vector2 worldPos;
        if (bone != null && wizard.InBase)
        {
            worldPos = wizard.transform.TransformPoint(new Vector2(bone.x, bone.y));
        }
        else
        {
            return;
        }
      
        if (wizard != null)
        {                     
            CharacterImage.sprite = Resources.Load<Sprite>("UI/Icons/" + wizard.id + "_1");
            var characterInfo = GameDb.DB.GetCharacterById(wizard.id);         
            var abilities = characterInfo.GetRankAbilities(wizard.rank);
           
            foreach (var attackInfo in abilities)
            {
                var item = Instantiate(AbilityPrefab);
                item.transform.SetParent(ContentParent.transform, false);
                item.SetActive(true);
                item.GetComponent<AbilityItem>().Init(attackInfo, wizard);
            }

            if (wizard.team == WizardController.Team.Left)
            {
                foreach (var attack in characterInfo.baseAttackInfo)
                {
                    // Only attacks that unlock above the current rank are added, so left-team
                    // wizards also see abilities they have not yet unlocked.
                    if (characterInfo.GetAbilityUnlockRank(attack.id) > wizard.rank)
                    {
                        var item = Instantiate(AbilityPrefab);
                        item.transform.SetParent(ContentParent.transform, false);
                        item.SetActive(true);
                        item.GetComponent<AbilityItem>().Init(attack, wizard);
                    }

                }
            }

            // For a bone at (10, 2), the pop-up goes to (4.5, 3) for the Right team and to (11, 3)
            // otherwise.
            if (wizard.team == WizardController.Team.Right)
            {
                AbilityInfoPopUp.transform.position = new Vector3(worldPos.x - 5.5f, worldPos.y + 1, 0);
            }
            else
            {
                AbilityInfoPopUp.transform.position = new Vector3(worldPos.x + 1, worldPos.y + 1, 0);
            }
            AbilityInfoPopUp.SetActive(true);
        }
    }

    public void ClearItems()
    {
        foreach (Transform child in ContentParent.transform)
        {
            // Children named "AbilityInfo" are kept, and every other row is destroyed.
            if (child.name != "AbilityInfo")
            {
                Destroy(child.gameObject);
            }
        }
    }

    public void OnWizardDeath(WizardController wizard)
    {
        // Nothing happens unless the dying wizard is the one currently shown.
        if (this.wizard == wizard)
        {
            Close();
        }
    }

    public void Close()
    {
        AbilityInfoPopUp.SetActive(false);
        ClearItems();
        wizard = null;
    }

    private void OnAttackInfoPopupEvent(GestureRecognizer.GestureEvent gestureEvent)
    {
        // The panel shows the first wizard in the event.
        if (gestureEvent.type != GestureRecognizer.GestureType.TouchAndHold || gestureEvent.wizards.Length == 0)     
        {
            return;
        }

        SetAbilityItems(gestureEvent.wizards[0]);
    }

    private void OnAttackInfoPopupEvent(WizardController wizard)
    {
        if (wizard != null)
        {
            SetAbilityItems(wizard);
        }
    }
}
