/*
 * Holds player progress as a lazily created singleton, stored as one JSON string in PlayerPrefs
 * under a key built from the type name and version. The first read of Instance runs LoadOrCreate,
 * which deserializes the string and adds any missing per-bottle entries. When nothing is stored or
 * parsing throws, it falls back to a new, saved object. Gem and daily-activity methods save at
 * once, while property setters and bottle methods change only memory until Save runs. The VIP
 * methods lock or unlock the three premium bottles and raise change events.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class BottleStateData
{
    public EBottleType bottleType;
    public bool isUnlocked;
    public int adsShowed;

    /// <summary>
    /// A new entry starts locked; callers unlock the default skin themselves.
    /// </summary>
    public BottleStateData()
    {
        isUnlocked = false;
        adsShowed = 0;
    }
}

public class GameData
{
    /// <summary>
    /// Field initializers run before JSON values are applied on load, so values absent from the
    /// stored string keep these defaults.
    /// </summary>
    public DateTime LastDailyActivity = DateTime.Now;
    public bool isDailyUpdateNeeded = true;
    public int OfflineLevel = 1;
    public int Gems;
    public int CurrentLevel;
    public int GamesPlayed;
    public bool FirstTimePurchased;
    public int LastMaxReward;
    public bool PremiumMode;
    public bool ConsentDialogShown;
    public bool AnalyticsConsent;
    public bool AdvertisingConsent;
    public event Action OnCurrentBottleChanged;
    private EBottleType currentBottle;
    public List<BottleStateData> bottlesStates;


    private static string version = "001";
    /// <summary>
    /// Changing version changes the PlayerPrefs key, so a string saved under the old key is no
    /// longer read and LoadOrCreate starts fresh.
    /// </summary>
    private static string blockName = typeof(GameData).FullName + "_save_v" + version;
    private static GameData _instance;

    private bool soundIsOn = true;
    private bool vipModeEnabled;
    public bool vibroIsOn = true;
    public event Action OnSoundStateChanged;

    protected GameData() { }

    public bool SoundIsOn
    {
        get => soundIsOn;
        set
        {
            soundIsOn = value;
            OnSoundStateChanged?.Invoke();
        }
    }

    public EBottleType CurrentBottle
    {
        get => currentBottle;
        set
        {
            currentBottle = value;
            OnCurrentBottleChanged?.Invoke();
        }
    }

    /// <summary>
    /// Reset swaps in a new object, so references taken from Instance before a Reset still point to
    /// the old data.
    /// </summary>
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = LoadOrCreate();
            }

            return _instance;
        }
    }

    public bool IsSubscriptionPaid
    {
        get;
        set;
    }

    public bool NoAds
    {
        get;
        set;
    }

    public bool IsVip
    {
        get;
        set;
    }

    public bool IsNeedShowShopVip
    {
        get;
        set;
    }

    public bool VipModeEnabled
    {
        get => vipModeEnabled;
        set
        {
            vipModeEnabled = value;
            OnVipModeChanged?.Invoke(vipModeEnabled);
        }
    }

    public event Action OnDisableAds;
    public event Action<int> OnAddGems;
    public event Action<int> OnDeductGems;
    public event Action<int> OnChangeGems;
    public event Action<bool> OnChangeVip;
    public event Action<bool> OnVipModeChanged;

    private void Init()
    {
        Gems = 0;
        LastDailyActivity = DateTime.Now;
        isDailyUpdateNeeded = true;
        OfflineLevel = 1;
        InitBottlesStates();
    }

    private void InitBottlesStates()
    {
        bottlesStates = new List<BottleStateData>();
        
        // Builds one entry per enum value, and only BottleDefault starts unlocked.
        foreach (EBottleType bottleType in Enum.GetValues(typeof(EBottleType)))
        {
            BottleStateData bs = new BottleStateData();
            bs.bottleType = bottleType;
            
            if (bs.bottleType == EBottleType.BottleDefault)
            {
                bs.isUnlocked = true;
            }
            
            bottlesStates.Add(bs);
        }
    }

    /// <summary>
    /// Adds entries for enum values absent from a loaded list, for example values added to
    /// EBottleType after the save. Existing entries are left untouched.
    /// </summary>
    private void CheckBottlesStates()
    {
        if (bottlesStates == null)
        {
            return;
        }

        foreach (EBottleType bottleType in Enum.GetValues(typeof(EBottleType)))
        {
            var bottleTypeFound = bottlesStates.Find(x =>
            {
                return x.bottleType == bottleType;
            });
            if (bottleTypeFound == null)
            {
                BottleStateData bs = new BottleStateData();
                bs.bottleType = bottleType;
            
                if (bs.bottleType == EBottleType.BottleDefault)
                {
                    bs.isUnlocked = true;
                }
            
                bottlesStates.Add(bs);
            }
        }
    }

    public void Reset()
    {
        // Replaces the singleton instead of clearing this object, so the new data starts with no
        // event subscribers.
        _instance = new GameData();
        _instance.Init();
        _instance.Save();
    }

    public void Save()
    {
        string data = JsonConvert.SerializeObject(this);
        PlayerPrefs.SetString(blockName, data);
    }

    private static void ProcessData(GameData data) { }

    private static GameData LoadOrCreate()
    {
        // A missing key returns the null default, which skips straight to building a fresh object.
        string data = PlayerPrefs.GetString(blockName, null);

        if (data != null)
        {
            try
            {
                var gameData = JsonConvert.DeserializeObject<GameData>(data);
                // A stored literal null deserializes to null, so an initialized object is saved in
                // its place.
                if (gameData == null)
                {
                    gameData = new GameData();
                    gameData.Init();
                    gameData.Save();
                }

                if (gameData.bottlesStates == null)
                {
                    gameData.InitBottlesStates();
                }
                else
                {
                    gameData.CheckBottlesStates();
                }

                ProcessData(gameData);
                return gameData;
            }
            catch (Exception exc)
            {
                Debug.LogException(exc);
            }
        }

        // This path does not call Init, so values come from the field initializers, such as Gems 0
        // and OfflineLevel 1.
        var newGameData = new GameData();
        if (newGameData.bottlesStates == null)
        {
            newGameData.InitBottlesStates();
        }

        newGameData.Save();
        return newGameData;
    }

    public BottleStateData GetBottleStateData(EBottleType bottleType)
    {
        // Returns null when the list has no entry for the type.
        return bottlesStates.Find(x =>
        {
            return x.bottleType == bottleType;
        });
    }

    public bool IsBottleUnlocked(EBottleType bottleType)
    {
        var data = bottlesStates.Find(x =>
        {
            return x.bottleType == bottleType;
        });
        
        if (data != null)
        {
            return data.isUnlocked;
        }

        return false;
    }
    
    /// <summary>
    /// Creates an entry when none exists. A newly created BottleDefault entry is forced unlocked,
    /// but an existing one can still be locked.
    /// </summary>
    public void SetIsUnlockedBottle(EBottleType bottleType, bool isUnlocked)
    {
        var data = bottlesStates.Find(x =>
        {
            return x.bottleType == bottleType;
        });
        if (data != null)
        {
            data.isUnlocked = isUnlocked;
        }
        else
        {
            BottleStateData bs = new BottleStateData();
            bs.bottleType = bottleType;
            bs.isUnlocked = isUnlocked;
            
            if (bs.bottleType == EBottleType.BottleDefault)
            {
                bs.isUnlocked = true;
            }
        
            bottlesStates.Add(bs);
        }
    }

    /// <summary>
    /// Applies to every entry, BottleDefault included, and does not save.
    /// </summary>
    public void AllUnlockedBottle(bool isUnlocked)
    {
        foreach (BottleStateData bottleState in bottlesStates)
        {
            bottleState.isUnlocked = isUnlocked;
        }
    }
    
    /// <summary>
    /// Returns the new count, for example 2 after the second call for a type. A result of 0 means
    /// no entry exists for that type.
    /// </summary>
    public int IncreaseShowedAdsBottle(EBottleType bottleType)
    {
        var data = bottlesStates.Find(x =>
        {
            return x.bottleType == bottleType;
        });
        if (data != null)
        {
            data.adsShowed++;
            return data.adsShowed;
        }
        
        return 0;
    }

    public void DisableAds()
    {
        NoAds = true;
        OnDisableAds?.Invoke();
    }

    /// <summary>
    /// Returns at once when already VIP. Raises OnDisableAds without setting NoAds.
    /// </summary>
    public void EnableVip()
    {
        if (IsVip)
        {
            return;
        }
        
        IsVip = true;
        
        SetIsUnlockedBottle(EBottleType.BottlePremium1, true);
        SetIsUnlockedBottle(EBottleType.BottlePremium2, true);
        SetIsUnlockedBottle(EBottleType.BottlePremium3, true);
        OnChangeVip?.Invoke(IsVip);
        
        OnDisableAds?.Invoke();
    }

    /// <summary>
    /// With a paid subscription the premium bottles stay unlocked and NoAds is set. Otherwise they
    /// are locked, and a premium current bottle falls back to BottleDefault. Setting VipModeEnabled
    /// raises OnVipModeChanged before OnChangeVip, and the banner is shown in both cases.
    /// </summary>
    public void DisableVip()
    {
        if (IsVip == false)
        {
            return;
        }
        
        IsVip = false;
        VipModeEnabled = false;

        if (IsSubscriptionPaid)
        {
            NoAds = true;
        }
        else
        {
            SetIsUnlockedBottle(EBottleType.BottlePremium1, false);
            SetIsUnlockedBottle(EBottleType.BottlePremium2, false);
            SetIsUnlockedBottle(EBottleType.BottlePremium3, false);
            
            if (IsCurrentBottlePremium())
            {
                CurrentBottle = EBottleType.BottleDefault;
            }
        }
        
        AdsController.Instance.ShowBanner();
        OnChangeVip?.Invoke(IsVip);
    }

    public void AddGems(int amountToAdd)
    {
        // Zero or negative amounts are ignored: nothing is saved and no event fires.
        if (amountToAdd > 0)
        {
            Gems += amountToAdd;
            Save();

            OnAddGems?.Invoke(amountToAdd);
            OnChangeGems?.Invoke(Gems);
        }
    }

    /// <summary>
    /// The amount is taken away. There is no balance check, and the method always returns true.
    /// </summary>
    public bool DeductGems(int amountToDeduct)
    {
        // The balance can go below zero, for example 10 minus 15 leaves -5.
        Gems -= amountToDeduct;
        Save();

        OnDeductGems?.Invoke(amountToDeduct);
        OnChangeGems?.Invoke(Gems);

        return true;
    }

    private bool IsCurrentBottlePremium()
    {
        return currentBottle == EBottleType.BottlePremium1 || currentBottle == EBottleType.BottlePremium2 || currentBottle == EBottleType.BottlePremium3;
    }
    
    public void UpdateLastActivityTime()
    {
        // Records the time once, until IsDailyUpdateNeeded(true) sets the flag again. Calls in
        // between do nothing and save nothing.
        if (isDailyUpdateNeeded)
        {
            LastDailyActivity = DateTime.Now;
            isDailyUpdateNeeded = false;
            Save();
        }
    }
    public void IsDailyUpdateNeeded(bool isNeeded)
    {
        isDailyUpdateNeeded = isNeeded;
        Save();
    }
}
