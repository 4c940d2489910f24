/*
 * Keeps one festival's energy counter, which regains one unit per energyInterval seconds up to
 * maxEnergyCount. The count and both timestamps are stored through DB under keys suffixed with the
 * festival name, so each festival's values are kept apart. The constructor restores the
 * free-energy time, then LoadEnergy restores or initialises the count and calls RefreshEnergy to
 * credit the time that passed while away. A separate free-energy claim has a fixed 25-minute
 * cooldown that ignores the count.
 */
using System;
using System.Text;
using UnityEngine;

public class FestivalEnergy
{
    public const string Key_Energy_Count = "Key_Energy_Count";
    public const string Key_Energy_Change_Time = "Key_Energy_Change_Time";
    public const string Key_Get_Free_Energy_Time = "Key_Get_Free_Energy_Time";

    /// <summary>
    /// Called by AddEnergy after every add, including adds that the cap reduces to no change.
    /// </summary>
    public Action onAddEneryg;

    public const int freeEnergyInterval = 25;//minutes
    

    public string festivalName;
    public int maxEnergyCount;        //体力上限
    public int energyInterval;        //体力增长周期
    public int energyPrice;             //购买体力单价

    private int energyCount;            //当前体力值
    private DateTime lastChangeTime;    //最后改变时间
    private DateTime lastFreeEnergyTime;    //免费体力获得时间

    /// <summary>
    /// energyInterval is in seconds, as RefreshEnergy and GetEnergyCountDown use it.
    /// LastFreeEnergyTime defaults to DateTime.MinValue, so a fresh install can claim free energy
    /// at once.
    /// </summary>
    public FestivalEnergy(string festivalName,int maxEnergyCount,int energyInterval,int energyPrice)
    {
        this.festivalName = festivalName;
        this.maxEnergyCount = maxEnergyCount;
        this.energyInterval = energyInterval;
        this.energyPrice = energyPrice;
        LastFreeEnergyTime = DB.GetDateTime(Key_Get_Free_Energy_Time + festivalName, DateTime.MinValue);
        LoadEnergy();
    }

    public int EnergyCount
    {
        get
        {
            return energyCount;
        }
        set
        {
            // Each assignment writes to DB at once, so a clamp right after a write costs a second
            // write.
            energyCount = value;
            DB.SetInt(Key_Energy_Count + festivalName, energyCount);
        }
    }

    public DateTime LastChangeTime
    {
        get
        {
            return lastChangeTime;
        }
        set
        {
            lastChangeTime = value;
            DB.SetDateTime(Key_Energy_Change_Time + festivalName, lastChangeTime);
        }
    }

    public DateTime LastFreeEnergyTime
    {
        get
        {
            return lastFreeEnergyTime;
        }
        set
        {
            lastFreeEnergyTime = value;
            DB.SetDateTime(Key_Get_Free_Energy_Time + festivalName, LastFreeEnergyTime);
        }
    }

    //增加体力
    public void AddEnergy(int count)
    {
        // There is no lower bound, so a negative count can take the value below zero.
        EnergyCount += count;
        if(EnergyCount > maxEnergyCount)
        {
            EnergyCount = maxEnergyCount;
        }
        if(onAddEneryg != null)
        {
            onAddEneryg();
        }
        
    }

    /// <summary>
    /// No regeneration while full; UseEnergy restarts the clock when leaving full.
    /// </summary>
    public void RefreshEnergy()
    {
        if(EnergyCount < maxEnergyCount)
        {
            TimeSpan dValue = GlobalVars.TimeUtcNow - LastChangeTime;
            // Strictly greater, so exactly one interval elapsed adds nothing until the next call.
            if(dValue.TotalSeconds > energyInterval)
            {
                // Whole intervals only: with interval 300 and 750 s elapsed, 2 units are added.
                int iAddVal = (int)dValue.TotalSeconds / energyInterval;
                AddEnergy(iAddVal);
                // Advances by the credited intervals rather than to now, so the 150 s remainder in
                // that example carries into the next unit.
                LastChangeTime = LastChangeTime.AddSeconds(iAddVal*energyInterval);
            }
        }
    }

    public void LoadEnergy()
    {
        if(DB.HasKey(Key_Energy_Count + festivalName))
        {
            EnergyCount = DB.GetInt(Key_Energy_Count + festivalName, 0);
            // Clamps a saved count that exceeds a maxEnergyCount lowered in config.
            if(EnergyCount > maxEnergyCount)
            {
                EnergyCount = maxEnergyCount;
            }
            LastChangeTime = DB.GetDateTime(Key_Energy_Change_Time + festivalName, GlobalVars.TimeUtcNow);
        }
        else
        {
            // First run for this festival: start full and stamp the current time.
            EnergyCount = maxEnergyCount;
            LastChangeTime = GlobalVars.TimeUtcNow;
        }
        RefreshEnergy();
    }

    /**
    * 使用体力
    * return false 使用失败
    * return true  使用成功
    *
    */
    public bool UseEnergy()
    {
        if (EnergyCount <= 0)
        {
            return false;
        }
        // While full the timer sat idle, so it restarts now and the first unit regenerates a full
        // interval after this use.
        if (EnergyCount == maxEnergyCount)
        {
            LastChangeTime = GlobalVars.TimeUtcNow;
        }
        EnergyCount--;
        return true;
    }

    public bool CanGetFreeEnergy()//体力不为满和满的情况下可以获得免费体力
    {
        if ((GlobalVars.TimeUtcNow - LastFreeEnergyTime).TotalMinutes > freeEnergyInterval)
            return true;
        return false;
    }

    public TimeSpan GetFreeCountDown()
    {
        // Goes negative once the cooldown has passed.
        return new TimeSpan(0, freeEnergyInterval, 0) - (GlobalVars.TimeUtcNow - LastFreeEnergyTime);
    }

    public TimeSpan GetEnergyCountDown()
    {
        if (EnergyCount >= maxEnergyCount)
        {
            // TimeSpan.MinValue serves as the "full" marker for callers.
            return TimeSpan.MinValue;
        }
        // With interval 300 and 120 s since LastChangeTime, this gives 180 s; it can be negative
        // if RefreshEnergy has not run yet.
        return new TimeSpan(0, 0, energyInterval) - (GlobalVars.TimeUtcNow - LastChangeTime);
    }

   
}
