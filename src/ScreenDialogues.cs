using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Shows the campaign lines of a warlord's next story one at a time; after the last one the story
/// advances, the dialogue closes and the callback runs.
/// </summary>
public class ScreenDialogues : MonoBehaviour
{
    public UILabel oText;
    public UISprite oPortrait;

    private string _warlord = null;
    private List<Campaign.CampaignInfo> _lines = new List<Campaign.CampaignInfo>();
    private int _line = -1;
    private Action _callback = null;

    /// <summary>
    /// The next story is the one after the warlord's story progress (stories count from 1).
    /// </summary>
    public void SetStoryLine(string warlord)
    {
        _warlord = warlord;
        int story = GameState.GetInstance().GetStoryProgress(warlord) + 1;

        foreach (Campaign.CampaignInfo info in Campaign.Load().List.Values)
        {
            if (info.Warlord == warlord && info.Story == story)
            {
                _lines.Add(info);
            }
        }
        _lines.Sort((a, b) => a.Step.CompareTo(b.Step));
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    void Start()
    {
        ActionNext();
    }

    private void ActionNext()
    {
        _line++;
        if (_line < _lines.Count)
        {
            oText.text = Localization.Get(_lines[_line].Dialogue);
            oPortrait.spriteName = _lines[_line].Portrait;
        }
        else
        {
            GameState.GetInstance().AdvanceStory(_warlord);
            UIController.GetInstance().UnloadDialogue();
            if (null != _callback)
            {
                _callback();
            }
        }
    }
}
