using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The map screen: the stages, the areas and their blockers, the head that moves from stage to stage, and the fog.
/// The scene object "Map3D" holds one object per area ("MapArea{i}"), with a point per stage of the area
/// ("Stage{n}", its sprite on the child "Point") and the area's blockers ("Blocker{k}"); an area ends at its
/// last blocker's stage, the last area at the last stage.
/// </summary>
public class MapController
{
    /// <summary>How the head is moving on the map.</summary>
    public enum MoveFlow
    {
        MapController,
        FlyBird,
    }

    static readonly float HeadMoveTime = 1f;
    static readonly float FogTime = 0.5f;

    public static MapController Instance;

    public float HeadXOffset;
    public float HeadYOffset;
    public float HeadZOffset;
    public MoveFlow HeadMoveFlow;
    /// <summary>Whether the head flies to a new area.</summary>
    public bool BirdFly;

    protected GameObject m_map3DObj;
    protected GameObject m_curMapAreaObj;
    protected int m_curMapIndex;
    protected List<Transform> m_mapStages = new List<Transform>();

    Transform m_head;
    int m_headStage;
    int m_targetStage;
    bool m_moving;
    float m_moveStartTime;
    Vector3 m_moveFrom;
    Action m_onArrive;
    int m_effectStage;

    public MapController()
    {
        m_map3DObj = GameObject.Find("Map3D");
        m_head = UIToolkits.FindChild(m_map3DObj.transform, "Head");
        m_headStage = OpenStage;
    }

    /// <summary>The last stage that the map shows open: a new stage opens once the head has moved to it.</summary>
    int OpenStage
    {
        get { return LocalUser.Current.StageAvailableCount - LocalUser.Current.NeedMoveHeadToNextStage; }
    }

    protected static GameObject Instantiate(GameObject original)
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public bool IsMoving()
    {
        return m_moving;
    }

    /// <summary>Brings the map out, the fog open, on the head's area.</summary>
    public void Show()
    {
        m_map3DObj.SetActive(true);
        OpenFog(true, true);
        ChangeMapArea(GetMapAreaIndex(m_headStage), true);
    }

    /// <summary>Puts the map away while another state (a level) runs.</summary>
    public void Hide()
    {
        m_map3DObj.SetActive(false);
    }

    /// <summary>The fog covers the map while it is closed; not immediately, it comes or goes after FogTime.</summary>
    public void OpenFog(bool open, bool immediately)
    {
        GameObject fog = m_map3DObj.transform.Find("Fog").gameObject;
        if (immediately)
        {
            fog.SetActive(!open);
        }
        else
        {
            Timer.AddDelayFunc(FogTime, () => fog.SetActive(!open));
        }
    }

    /// <summary>The head goes to the stage over HeadMoveTime (into the stage's area first); onArrive runs there.</summary>
    public void MoveToStage(int stage, Action onArrive = null)
    {
        int index = GetMapAreaIndex(stage);
        if (index != m_curMapIndex || m_curMapAreaObj == null)
        {
            ChangeMapArea(index, true);
        }
        SetStageHelp(false);
        m_targetStage = stage;
        m_onArrive = onArrive;
        m_moveFrom = m_head.position;
        m_moveStartTime = Timer.GetSysTimeSinceStartUp();
        m_moving = true;
    }

    /// <summary>Runs each map frame: the head's move, then the skin's frame work.</summary>
    public void Update()
    {
        if (m_moving)
        {
            float t = (Timer.GetSysTimeSinceStartUp() - m_moveStartTime) / HeadMoveTime;
            m_head.position = Vector3.Lerp(m_moveFrom, m_mapStages[GetIndexFromStageNum(m_targetStage)].position + HeadOffset, Mathf.Min(1f, t));
            if (t >= 1f)
            {
                m_moving = false;
                m_headStage = m_targetStage;
                PlaceHead();
                Action onArrive = m_onArrive;
                m_onArrive = null;
                if (onArrive != null)
                {
                    onArrive();
                }
            }
        }
        OnUpdate();
    }

    /// <summary>Opens the stage's info window; a stage not yet open is refused.</summary>
    public void ClickStage(int stage)
    {
        if (stage > OpenStage)
        {
            return;
        }
        SetStageHelp(false);
        GlobalVars.CurStageNum = stage;
        LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIStageInfo>());
    }

    public int GetMapAreaIndex(int stage)
    {
        for (int i = 0; i < CapsConfig.MapBlockers.Count - 1; i++)
        {
            if (stage <= AreaLastStage(i))
            {
                return i;
            }
        }
        return Math.Max(0, CapsConfig.MapBlockers.Count - 1);
    }

    /// <summary>Shows the area; with moveHead the head comes into it (to its nearest stage) when it stands elsewhere.</summary>
    public void ChangeMapArea(int index, bool moveHead)
    {
        if (m_curMapAreaObj != null)
        {
            m_curMapAreaObj.SetActive(false);
        }
        m_curMapIndex = index;
        m_curMapAreaObj = m_map3DObj.transform.Find("MapArea" + index).gameObject;
        m_curMapAreaObj.SetActive(true);
        m_mapStages.Clear();
        int first = AreaFirstStage(index);
        int last = AreaLastStage(index);
        for (int n = first; n <= last; n++)
        {
            int stage = n;
            Transform point = m_curMapAreaObj.transform.Find("Stage" + n);
            point.gameObject.AddChildComponentMouseClick(() => ClickStage(stage));
            m_mapStages.Add(point);
        }
        if (moveHead)
        {
            m_headStage = Mathf.Clamp(m_headStage, first, last);
        }
        OnChangeMapArea(index);
        PlaceHead();
    }

    /// <summary>Points the player at the stage to play next.</summary>
    public void StartMapFtue()
    {
        MoveToStage(OpenStage, () =>
        {
            SetStageHelp(true);
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIFTUENew>());
        });
    }

    /// <summary>Shows the area's blockers as they stand now, the one just reached included.</summary>
    public void RefreshBlocker()
    {
        RefreshBlockers(LocalUser.Current.StageAvailableCount);
    }

    /// <summary>After a won newest stage: the head goes on to the new stage, through the blocker's flash when one stands before it.</summary>
    public void MoveToNewStage()
    {
        if (LocalUser.Current.NeedMoveHeadToNextStage == 0)
        {
            return;
        }
        int won = LocalUser.Current.StageAvailableCount - 1;
        if (CapsConfig.MapBlockers.SelectMany(b => b).Any(b => b.Stage == won))
        {
            MapUI.Instance.SetBlockerHidePointStart();
        }
        else
        {
            SetNewStageMoveStart();
        }
    }

    /// <summary>The head moves to the new stage, flying when it lies in another area, whose story then shows.</summary>
    public void SetNewStageMoveStart()
    {
        int stage = LocalUser.Current.StageAvailableCount;
        LocalUser.Current.NeedMoveHeadToNextStage = 0;
        BirdFly = GetMapAreaIndex(stage) != m_curMapIndex;
        if (BirdFly)
        {
            HeadMoveFlow = MoveFlow.FlyBird;
            GlobalVars.NeedPlayArearTip = 1;
            DB.SetInt("NeedPlayArearTip", 1);
        }
        MoveToStage(stage, () =>
        {
            PlayStageDisplayEffect(stage);
            if (BirdFly)
            {
                HeadMoveFlow = MoveFlow.MapController;
                MapUI.Instance.ShowMapStory();
                BirdFly = false;
            }
        });
    }

    /// <summary>The chest and the key of the chasing event stand on their stages while they are to find.</summary>
    public void RefreshChasingIcon()
    {
        ChasingManager chasing = ChasingManager.Instance;
        bool active = chasing != null && chasing.isActive;
        PlaceIcon("ChasingBox", active && chasing.ShouldShowBox() ? chasing.GetBoxStageId() : 0);
        PlaceIcon("ChasingKey", active && chasing.ShouldShowKey() ? chasing.GetKeyStageId() : 0);
    }

    /// <summary>A stage not yet open shows its lock and takes no tap.</summary>
    public virtual void RefreshStageSprites(int stageNum, Transform stageTrans)
    {
        bool open = stageNum <= OpenStage;
        stageTrans.Find("Lock").gameObject.SetActive(!open);
        stageTrans.GetComponent<UIButton>().isEnabled = open;
    }

    /// <summary>Shows the new area's stages, blockers and chasing icons.</summary>
    public virtual void OnChangeMapArea(int index)
    {
        int first = AreaFirstStage(index);
        for (int i = 0; i < m_mapStages.Count; i++)
        {
            RefreshStageSprites(first + i, m_mapStages[i]);
        }
        RefreshBlockers(OpenStage);
        RefreshChasingIcon();
    }

    /// <summary>The blocker ahead shows open.</summary>
    public virtual void OpenBlock()
    {
        RefreshBlocker();
    }

    /// <summary>Marks the stage for its opening effect, which the next frame plays.</summary>
    public virtual void ShowStageEffect(int num)
    {
        m_effectStage = num;
    }

    protected virtual void PlayStageDisplayEffect(int stage)
    {
        ShowStageEffect(stage);
    }

    /// <summary>A passed blocker is gone from the map.</summary>
    protected virtual void RefreshCurrentBlocker(Transform blocktrans, int blockStage, BlockerState state)
    {
        blocktrans.gameObject.SetActive(state != BlockerState.Passed);
    }

    /// <summary>The skin's frame work; here the opening effect of a stage refreshes its point.</summary>
    protected virtual void OnUpdate()
    {
        if (m_effectStage > 0)
        {
            RefreshStage(m_effectStage);
            m_effectStage = 0;
        }
    }

    protected void RefreshStage(int stage)
    {
        RefreshStageSprites(stage, m_mapStages[GetIndexFromStageNum(stage)]);
    }

    /// <summary>The pointer over the head that asks for a tap on its stage.</summary>
    protected void SetStageHelp(bool show)
    {
        m_head.Find("Help").gameObject.SetActive(show);
    }

    protected int GetIndexFromStageNum(int stage)
    {
        return stage - AreaFirstStage(m_curMapIndex);
    }

    Vector3 HeadOffset
    {
        get { return new Vector3(HeadXOffset, HeadYOffset, HeadZOffset); }
    }

    int AreaFirstStage(int index)
    {
        return index == 0 ? 1 : AreaLastStage(index - 1) + 1;
    }

    int AreaLastStage(int index)
    {
        return index < CapsConfig.MapBlockers.Count - 1 ? CapsConfig.MapBlockers[index].Last().Stage : CapsConfig.TotalStageCount;
    }

    /// <summary>Blockers before openStage are passed, the next one is available, the others locked.</summary>
    void RefreshBlockers(int openStage)
    {
        if (m_curMapIndex >= CapsConfig.MapBlockers.Count)
        {
            return;
        }
        int next = CapsConfig.MapBlockers.SelectMany(b => b).Select(b => b.Stage).FirstOrDefault(s => s >= openStage);
        List<CapsConfig.BlockerData> blockers = CapsConfig.MapBlockers[m_curMapIndex];
        for (int i = 0; i < blockers.Count; i++)
        {
            int stage = blockers[i].Stage;
            BlockerState state = stage < openStage ? BlockerState.Passed : stage == next ? BlockerState.Available : BlockerState.Lock;
            RefreshCurrentBlocker(m_curMapAreaObj.transform.Find("Blocker" + (i + 1)), stage, state);
        }
    }

    /// <summary>The head stands on its stage when that stage is in the area shown, else it is out of sight.</summary>
    void PlaceHead()
    {
        int index = GetIndexFromStageNum(m_headStage);
        bool here = index >= 0 && index < m_mapStages.Count;
        m_head.gameObject.SetActive(here);
        if (here)
        {
            m_head.SetParent(m_mapStages[index], false);
            m_head.localPosition = HeadOffset;
        }
    }

    /// <summary>Puts the named icon on the stage, or hides it for stage 0 or a stage outside the area shown.</summary>
    void PlaceIcon(string name, int stage)
    {
        Transform icon = UIToolkits.FindChild(m_map3DObj.transform, name);
        int index = GetIndexFromStageNum(stage);
        bool here = stage > 0 && index >= 0 && index < m_mapStages.Count;
        icon.gameObject.SetActive(here);
        if (here)
        {
            icon.SetParent(m_mapStages[index], false);
        }
    }
}
