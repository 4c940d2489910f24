/*
 * Collects rewards granted elsewhere into up to eight item slots and shows them in a popup before
 * they fly into the HUD. The static Append methods create the window on first use through the
 * m_instance singleton, give each of gold, pet points and every distinct item a slot in order of
 * first append, and take granted gold and pet points back off the displayed counters. ShowItems
 * reveals the used slots and opens the popup; OnBack plays the fly effects, gives the counters
 * back and closes it. OnHide clears the batch and runs the callback passed to ShowItems.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using UnityEngine;

public class UINewItem : UIWindow
{
    /// <summary>
    /// Eight slots, Item1 to Item8; slots are taken in order through m_freeIndex.
    /// </summary>
    private List<Transform> m_items = new List<Transform>();
    /// <summary>
    /// Slots of distinct items, in the order they were first appended; these are the start points
    /// passed to PlayFlyItems.
    /// </summary>
    private List<Transform> m_froms = new List<Transform>();
    private Transform m_goldFrom;
    private Transform m_petFrom;
    /// <summary>
    /// Maps each item to its total count and each item to its slot index; a repeated item adds to
    /// its count and keeps its slot.
    /// </summary>
    private Dictionary<PurchasedItem, int> m_getItemMap = new Dictionary<PurchasedItem, int>();
    private Dictionary<PurchasedItem, int> m_itemIndexMap = new Dictionary<PurchasedItem, int>();
    private static UINewItem m_instance = null;
    private int m_addGold = 0;
    private int m_addPetPoint = 0;
    /// <summary>
    /// Next unused slot, which is also the number of slots ShowItems makes visible. E.g. gold, then
    /// item A, then A again uses slots 0 and 1, leaving it at 2.
    /// </summary>
    private int m_freeIndex = 0;
    private int m_goldIndex;
    private int m_petPointIndex;
    private System.Action m_callback;
    private UIButton m_okBtn;
    public UINewItem()
        : base()
    {
    }

    public override void OnCreate()
    {

        m_instance = this;
        base.OnCreate();

        m_okBtn = GetChildComponent<UIButton>("OKBtn");
        AddChildComponentMouseClick("OKBtn", OnBack);
        for (int i = 0; i < 8; ++i)
        {
            m_items.Add(GetChildComponent<Transform>("Item" + (i + 1)));
        }
    }

    /// <summary>
    /// Disables OK until the next ShowItems, then flies items, gold and pet points to the HUD. With
    /// items, the popup closes 0.3 seconds after the item flight ends; without items, it closes
    /// after 1 second.
    /// </summary>
    public void OnBack()
    {
        m_okBtn.isEnabled = false;
        // The totals are copied now so the delayed add below uses this batch even if OnHide has
        // zeroed the fields by then.
        int tempGold = m_addGold;
        int tempPet = m_addPetPoint;
        bool fly = m_getItemMap.Count > 0;
        if (m_getItemMap.Count > 0)
        {
            HudManager.Instance.PlayFlyItems(m_getItemMap.Keys.ToList(), m_froms, m_getItemMap.Values.ToList(), () =>
            {
                Timer.AddDelayFunc(0.3f, () =>
                {
                    Match3Application.Singleton.mCurGameState.ClosePopUpWindow();

                });
            });
        }
        HudManager.Instance.PlayFlyEffect(HudFlyEffect.Gold, m_goldFrom, m_addGold);
        HudManager.Instance.PlayFlyEffect(HudFlyEffect.PetPoint, m_petFrom, m_addPetPoint);
        Timer.AddDelayFunc(0.5f, () =>
        {

            // Gives back what AppendGold and AppendPetPoint took off the displayed counters.
            LocalUser.Current.Coins += tempGold;
            LocalUser.Current.PetPoint += tempPet;

        });
        if (!fly)
        {
            Timer.AddDelayFunc(1, () =>
            {
                Match3Application.Singleton.mCurGameState.ClosePopUpWindow();
            });
        }
    }

    public static void AppendGold(int goldNum)
    {
        if (m_instance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UINewItem>();
        }
        // The gold is granted (and saved) already: the counter shows the saved coins less this
        // batch's gold until OK gives it back.
        LocalUser.Current.Coins = DB.GetInt("Coins") - (m_instance.m_addGold + goldNum);
        // The first positive gold append takes the next free slot and later ones add to it, e.g.
        // 50 then 30 shows x80.
        if (m_instance.m_addGold == 0 && goldNum > 0)
        {
            m_instance.m_goldIndex = m_instance.m_freeIndex;
            m_instance.m_goldFrom = m_instance.m_items[m_instance.m_goldIndex];
            m_instance.m_freeIndex++;
        }
        m_instance.m_addGold += goldNum;

        UISprite sprite = m_instance.m_items[m_instance.m_goldIndex].GetComponent<UISprite>();
        UILabel buff = UIToolkits.FindComponent<UILabel>(sprite.transform, "BuffTime");
        UILabel num = UIToolkits.FindComponent<UILabel>(sprite.transform, "ItemNum");
        if (buff != null)
        {
            buff.gameObject.SetActive(false);
        }
        sprite.spriteName = "BoxGold";
        num.text = "x" + m_instance.m_addGold;
    }

    public static void AppendPetPoint(int petPointNum)
    {
        if (m_instance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UINewItem>();
        }
        // Granted pet points are taken off the displayed counter here and added back in OnBack.
        LocalUser.Current.PetPoint -= petPointNum;
        if (m_instance.m_addPetPoint == 0 && petPointNum > 0)
        {
            m_instance.m_petPointIndex = m_instance.m_freeIndex;
            m_instance.m_petFrom = m_instance.m_items[m_instance.m_petPointIndex];
            m_instance.m_freeIndex++;
        }
        m_instance.m_addPetPoint += petPointNum;
        UISprite sprite = m_instance.m_items[m_instance.m_petPointIndex].GetComponent<UISprite>();
        UILabel num = UIToolkits.FindComponent<UILabel>(sprite.transform, "ItemNum");
        UILabel buff = UIToolkits.FindComponent<UILabel>(sprite.transform, "BuffTime");
        if (buff != null)
        {
            buff.gameObject.SetActive(false);
        }
        sprite.spriteName = "BoxPetPoint";
        num.text = "x" + m_instance.m_addPetPoint;
    }

    /// <summary>
    /// The item count is shown as x plus the running total; an infinite heart gets its hours on the
    /// BuffTime label, or appended as (Nh) when the slot has no such label, e.g. x1(24h).
    /// </summary>
    public static void AppendItem(PurchasedItem item, int num, int timelimit = 0)
    {
        if (m_instance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UINewItem>();
        }

        if (m_instance.m_getItemMap.ContainsKey(item))
        {
            m_instance.m_getItemMap[item] += num;
        }
        else
        {
            m_instance.m_getItemMap.Add(item, num);
            m_instance.m_itemIndexMap.Add(item, m_instance.m_freeIndex);
            m_instance.m_froms.Add(m_instance.m_items[m_instance.m_freeIndex]);
            m_instance.m_freeIndex++;
        }

        UISprite sprite = m_instance.m_items[m_instance.m_itemIndexMap[item]].GetComponent<UISprite>();
        UILabel buff = UIToolkits.FindComponent<UILabel>(sprite.transform, "BuffTime");
        UILabel numLabel = UIToolkits.FindComponent<UILabel>(sprite.transform, "ItemNum");
        if (buff != null)
        {
            buff.gameObject.SetActive(false);
        }
        string unit = string.Empty;
        if (item == PurchasedItem.Item_InfiniteHeart)
        {
            if (buff != null)
            {
                buff.gameObject.SetActive(true);
                buff.text = timelimit + "h";
            }
            else
            {
                unit = "(" + timelimit + "h)";
            }
            sprite.spriteName = "Item_InfiniteHeart_3";
            
        }
        else
        {
            sprite.spriteName = item.ToString();
        }

        numLabel.text = "x" + m_instance.m_getItemMap[item] + unit;

    }

    /// <summary>
    /// Clears the whole batch so the next Append calls start again from slot 0.
    /// </summary>
    public override void OnHide()
    { 
        base.OnHide();
        m_instance.m_froms.Clear();
        m_instance.m_goldFrom = null;
        m_instance.m_itemIndexMap.Clear();
        m_instance.m_addGold = 0;
        m_instance.m_addPetPoint = 0;
        m_instance.m_freeIndex = 0;
        m_instance.m_getItemMap.Clear();
        // Cleared before it runs, so a callback that calls ShowItems keeps its new callback.
        System.Action callback = m_callback;
        m_callback = null;
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Stores the callback for OnHide, shows only the slots taken so far, re-enables OK and pops
    /// the window up.
    /// </summary>
    public static void ShowItems(System.Action callback)
    {
        if (m_instance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UINewItem>();
        }

        m_instance.m_callback = callback;

        for (int i = 0; i < 8; ++i)
		{
            m_instance.m_items[i].gameObject.SetActive(i < m_instance.m_freeIndex);
		}

        m_instance.m_okBtn.isEnabled = true;
        
        Match3Application.Singleton.mCurGameState.PopUpWindow(m_instance);
    }

}
