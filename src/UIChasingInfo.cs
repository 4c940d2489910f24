/*
 * Shows the chasing event's state as text chosen by ChasingManager's state, the box and key
 * creation marks, and a key countdown refreshed by OnUpdate. OnShow clears the manager's two show
 * flags after reading them, so each mark appears only on the first show after it is set.
 */
using System;

/// <summary>
/// The chasing event's window: the chest, the key and the time left.
/// </summary>
public class UIChasingInfo : UIWindow
{
    UILabel m_keyTime;

    public override void OnCreate()
    {
        m_keyTime = GetChildComponent<UILabel>("LabelKeyTime");
        AddChildComponentMouseClick("CloseBtn", delegate
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
    }

    public override void OnShow()
    {
        ChasingManager manager = ChasingManager.Instance;
        string text;
        switch (manager.State)
        {
            case ChasingManager.ChasingState.UnStart:
                // Before the chase starts, a held box picks the Chasing_KeyLost text with the
                // stages still needed: KeyActiveNeedStage 5 and NewStageInChasing 2 give 3.
                text = manager.IsHadBox ? string.Format(Localization.Get("Chasing_KeyLost"), ChasingManager.KeyActiveNeedStage - manager.NewStageInChasing) : Localization.Get("Chasing_Start");
                break;
            case ChasingManager.ChasingState.StartChasing:
                text = string.Format(Localization.Get("Chasing_Box"), manager.GetBoxStageId());
                break;
            case ChasingManager.ChasingState.GetBox:
                text = string.Format(Localization.Get("Chasing_Key"), manager.GetKeyStageId());
                break;
            default:
                // Any other state reads the text keyed by "Chasing_" plus the state's enum name.
                text = Localization.Get("Chasing_" + manager.State);
                break;
        }
        GetChildComponent<UILabel>("LabelState").text = text;
        GetChildComponent<UISprite>("BoxCreate").gameObject.SetActive(manager.showBoxCreate);
        GetChildComponent<UISprite>("KeyCreate").gameObject.SetActive(manager.showKeyCreate);
        manager.showBoxCreate = false;
        manager.showKeyCreate = false;
        // Fills the countdown now instead of waiting for the next update.
        OnUpdate();
    }

    public override void OnUpdate()
    {
        TimeSpan left = ChasingManager.Instance.GetKeyActiveCountDown();
        // Visible only in GetBox with time left; the text is set even while hidden.
        m_keyTime.gameObject.SetActive(ChasingManager.Instance.State == ChasingManager.ChasingState.GetBox && left > TimeSpan.Zero);
        m_keyTime.text = StringHelper.GetTimeCountDownString(left);
    }
}
