/*
 * Queues dialogue entries and shows them one at a time in a DialogueView built from a prefab.
 * ShowDialogue takes the next entry, and CreateDialogue either keeps the current view when the
 * speaker is unchanged or destroys it and builds a new one whose size alternates. Once the queue
 * is empty, RemoveDialogue resets all state, destroys the view and raises LastDialogueRemoved if
 * something had been shown. The episode and battle pair is kept only to be compared in
 * IsDialogueAvailable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogueController
{
    public Action LastDialogueRemoved;
    private DialogueData _currentData;
    private DialogueData _previousData;
	public DialogueView dialogueView;
    private Queue<DialogueData> _dialogueDataQueue;
    private string episodeCode;
    private string battleCode;

	public DialogueController()
    {
        _dialogueDataQueue = new Queue<DialogueData>();
    }
   public  void CurrentDialogueBattle(string episodeCode, string battleCode)
    {
        this.episodeCode = episodeCode;
        this.battleCode = battleCode;
    }
    public bool IsDialogueAvailable(string episodeCode, string battleCode)
    {
        // Both codes start null, so before CurrentDialogueBattle is called, a null/null query
        // returns true.
        return (this.episodeCode == episodeCode && this.battleCode == battleCode) ;
    }

    public void AddDialougedata(DialogueData data)
    {
        if (data != null)
        {
            _dialogueDataQueue.Enqueue(data);
        }
    }

    /// <summary>
    /// Like the single-item overload, null entries inside the list are skipped.
    /// </summary>
    public void AddDialougedata(List<DialogueData> data)
    {
        if (data != null)
        {
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i] != null)
                {
                    _dialogueDataQueue.Enqueue(data[i]);
                }
            }
        }
    }

    public void ShowDialogue()
    {
        if (_dialogueDataQueue.Count > 0)
        {
            _previousData = _currentData;
            _currentData = _dialogueDataQueue.Dequeue();
            CreateDialogue(_currentData);
            // SetView runs after CreateDialogue because CreateDialogue may replace dialogueView
            // with a new instance.
            dialogueView.SetView(_currentData);
            }
        else
        {
            RemoveDialogue();
        }
    }

    /// <summary>
    /// Counts views created since the last RemoveDialogue and picks the alternating size.
    /// </summary>
    int dialoguecounter;
    private void CreateDialogue(DialogueData data)
    {

        // When the speaker matches the previous entry, the existing view is kept and its animator
        // reset instead of being rebuilt.
        if (_previousData != null && _currentData.CharacterCode == _previousData.CharacterCode)
        {
            if (dialogueView._animator != null)
            {
                dialogueView._animator.SetTrigger("reset");
            }
            return;
        }
        DestroyDialogue();

        // After a reset, the first new view is Medium, the second Large and the third Medium
        // again; tutorial entries always use DiceLord.
        if (dialoguecounter % 2 == 0)
        {
            data.dialogueSize = DialogueData.DialogueSize.Medium;
        }
        else
        {
            data.dialogueSize = DialogueData.DialogueSize.Large;
        }
        if (data.isTutorialDialogue)
        {
            data.dialogueSize = DialogueData.DialogueSize.DiceLord;
        }
        // The prefab name ends in the integer value of the size enum, so renumbering DialogueSize
        // changes which prefab is loaded.
        dialogueView = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Dialogue/DialogueView-" + (int)data.dialogueSize))).GetComponent<DialogueView>();
        if (UIManager.Instance.HudControllerInstance != null)
        {
            dialogueView.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
        }
        else if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            var levelObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            dialogueView.transform.SetParent(levelObj.transform, false);
            levelObj.transform.SetAsLastSibling();

        }
        else
        {
            dialogueView.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }

        dialogueView.transform.SetAsLastSibling();
        dialoguecounter++;
    }
    private void DestroyDialogue()
    {
        if (dialogueView != null)
        {
            if (dialogueView._animator == null)
            {
                Animator _animator = dialogueView.GetComponent<Animator>();
                if (_animator != null)
                {
                    _animator.SetTrigger("Destroy");
                }
            }
            else
            {
                dialogueView._animator.SetTrigger("Destroy");
            }
            // The old view is removed after 1 second, giving the Destroy trigger that time, while
            // the reference is cleared at once so a new view can be created meanwhile.
            GameObject.Destroy(dialogueView.gameObject, 1f);
            dialogueView = null;
        }
        dialogueView = null;
    }

    public void RemoveDialogue()
    {
        // Fires only when a dialogue has been shown since the last reset, so calling this twice in
        // a row raises the event once.
        if (_currentData != null && LastDialogueRemoved != null)
        {
            LastDialogueRemoved();
        }
        _currentData = null;
        _previousData = null;
        dialoguecounter = 0;
        _dialogueDataQueue.Clear();
        DestroyDialogue();
    }
	
}
