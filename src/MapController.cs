using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map screen: the stages, the areas and their blockers, the head that moves from stage to stage, and the fog.
/// </summary>
public class MapController
{
    /// <summary>How the head is moving on the map.</summary>
    public enum MoveFlow
    {
        MapController,
        FlyBird,
    }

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

    protected static GameObject Instantiate(GameObject original)
    {
        return UnityEngine.Object.Instantiate(original);
    }

    public bool IsMoving()
    {
        throw new System.NotImplementedException();
    }

    public void Show()
    {
        throw new System.NotImplementedException();
    }

    public void OpenFog(bool open, bool immediately)
    {
        throw new System.NotImplementedException();
    }

    public void MoveToStage(int stage, Action onArrive = null)
    {
        throw new System.NotImplementedException();
    }

    public void ClickStage(int stage)
    {
        throw new System.NotImplementedException();
    }

    public int GetMapAreaIndex(int stage)
    {
        throw new System.NotImplementedException();
    }

    public void ChangeMapArea(int index, bool moveHead)
    {
        throw new System.NotImplementedException();
    }

    public void StartMapFtue()
    {
        throw new System.NotImplementedException();
    }

    public void RefreshBlocker()
    {
        throw new System.NotImplementedException();
    }

    public void SetNewStageMoveStart()
    {
        throw new System.NotImplementedException();
    }

    public void RefreshChasingIcon()
    {
        throw new System.NotImplementedException();
    }

    public virtual void RefreshStageSprites(int stageNum, Transform stageTrans)
    {
        throw new System.NotImplementedException();
    }

    public virtual void OnChangeMapArea(int index)
    {
        throw new System.NotImplementedException();
    }

    public virtual void OpenBlock()
    {
        throw new System.NotImplementedException();
    }

    public virtual void ShowStageEffect(int num)
    {
        throw new System.NotImplementedException();
    }

    protected virtual void PlayStageDisplayEffect(int stage)
    {
        throw new System.NotImplementedException();
    }

    protected virtual void RefreshCurrentBlocker(Transform blocktrans, int blockStage, BlockerState state)
    {
        throw new System.NotImplementedException();
    }

    protected virtual void OnUpdate()
    {
        throw new System.NotImplementedException();
    }

    protected void RefreshStage(int stage)
    {
        throw new System.NotImplementedException();
    }

    protected void SetStageHelp(bool show)
    {
        throw new System.NotImplementedException();
    }

    protected int GetIndexFromStageNum(int stage)
    {
        throw new System.NotImplementedException();
    }
}
