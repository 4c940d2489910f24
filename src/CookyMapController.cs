/*
 * Extends the base map controller with star-rated stage points, blocker markers and an egg
 * particle, and the constructor registers the instance as MapController.Instance. OnChangeMapArea
 * builds a hidden egg particle under the 3D map. ShowStageEffect moves that particle onto a stage
 * and raises m_isShowStageOpenEffect, and the next OnUpdate shows it for three seconds. A map area
 * must therefore be loaded before a stage effect is requested, or OnUpdate only logs an error.
 */
using UnityEngine;
using System.Linq;
public class CookyMapController : MapController
{
    GameObject m_stageBrokeEffect;
    GameObject m_eggParticle;
    bool m_isShowStageOpenEffect;

    public CookyMapController()
    {
        MapController.Instance = this;

        HeadYOffset = 6f;
        HeadZOffset = 4f;
        HeadXOffset = 0;
    }

    public override void RefreshStageSprites(int stageNum, Transform stageTrans)
    {
        base.RefreshStageSprites(stageNum, stageTrans);

        MeshAtlas mapPoint = UIToolkits.FindComponent<MeshAtlas>(stageTrans, "Point");

        // StageStars is indexed from zero while stage numbers start at one.
        int stars = LocalUser.Current.StageStars[stageNum - 1];
     
        // Stage 3 with 2 stars gets MapPointStar2_hard if it is listed as a hard stage, and
        // MapPointStar2 otherwise.
        if (CapsConfig.HardStages.Count(p => p.StageNum == stageNum) > 0)
        {
            mapPoint.spriteName = "MapPointStar" + stars + "_hard";
        }
        else
        {
            mapPoint.spriteName = "MapPointStar" + stars;
        }
    }

    protected override void PlayStageDisplayEffect(int stage)
    {
        base.PlayStageDisplayEffect(stage);

        // Waits half a second after the base effect before the sound, the stage refresh and the
        // stage help.
        Timer.AddDelayFunc(0.5f, () =>
        {
            AudioController.Play("BoardOut");
            RefreshStage(stage);
            SetStageHelp(true);
        });
    }

    public override void OnChangeMapArea(int index)
    {
        base.OnChangeMapArea(index);

        GameObject eggEffect =  Resources.Load("Effects/EggEffect") as GameObject;
        // Each call replaces the particle reference with a new hidden instance, so later stage
        // effects use the one for the latest area.
        m_eggParticle = Instantiate(eggEffect);
        m_eggParticle.transform.parent = m_map3DObj.transform;
        m_eggParticle.transform.localScale = Vector3.one;
        m_eggParticle.transform.localPosition = Vector3.zero;
        m_eggParticle.SetActive(false);
    }

    public override void OpenBlock()
    {
        base.OpenBlock();
        // 关闭开启地图窗口
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true,false);

        // 打开背景闪耀动画
        UIWindow flashWindow = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFlash", UIWindowManager.Anchor.Center, false, true);
        flashWindow.ShowWindow();
    }

    protected override void RefreshCurrentBlocker(Transform blocktrans, int blockStage, BlockerState state)
    {
        base.RefreshCurrentBlocker(blocktrans, blockStage, state);

        var lockTrans = UIToolkits.FindComponent<Transform>(blocktrans, "Point");
        // FindIndex counts from zero but the scene objects are numbered from one, so the area's
        // first blocker pairs with Blocker1Passed.
        var blockIndex = CapsConfig.MapBlockers[m_curMapIndex].FindIndex(p => p.Stage == blockStage) + 1;
        var passedTrans = UIToolkits.FindComponent<Transform>(m_curMapAreaObj.transform, "Blocker" + blockIndex + "Passed");

        // Any state other than these three leaves the lock point, the passed marker and the
        // blocker untouched.
        if (state == BlockerState.Lock)
        {
            lockTrans.gameObject.SetActive(false);
            passedTrans.gameObject.SetActive(false);
        }
        else if (state == BlockerState.Passed)
        {
            lockTrans.gameObject.SetActive(false);
            passedTrans.gameObject.SetActive(true);
            blocktrans.gameObject.SetActive(false);
        }
        else if (state == BlockerState.Available)
        {
            passedTrans.gameObject.SetActive(false);
            lockTrans.gameObject.SetActive(true);
        }
    }

    public override void ShowStageEffect(int num)
    {
        // Showing the particle waits for the next OnUpdate, and the flag is set even when no
        // particle exists.
        m_isShowStageOpenEffect = true;
        int index = GetIndexFromStageNum(num);

        if(m_eggParticle != null)
        {
            m_eggParticle.transform.position = m_mapStages[index].position;
        }
    }

    protected override void OnUpdate()
    {
        if(m_isShowStageOpenEffect)
        {
            if(m_eggParticle != null)
            {
                m_eggParticle.gameObject.SetActive(true);

                Timer.AddDelayFunc(3f, () =>
                {
                    m_eggParticle.gameObject.SetActive(false);
                });
            }
            else
            {
                Debug.LogError("EggParticle is Null");
            }
            // Clearing the flag makes each request show the particle once, with one hide scheduled
            // three seconds later.
            m_isShowStageOpenEffect = false ;
        }
    }
}
