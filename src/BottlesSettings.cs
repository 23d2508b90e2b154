/*
 * Holds the bottle catalogue as an editor-created asset, split into a regular and a premium list,
 * and answers lookups by bottle type. GetBottleData searches the regular list first and then the
 * premium one. The group lookup and the unlock check read only the regular list, and the check
 * tests each currency-group bottle against GameData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BottleData {
    public EBottleType bottleType;
    public GameObject bottlePrefab;
    public EBottleGroupType groupType;
    public bool isInstagram;
}


[CreateAssetMenu (fileName = "BottlesSettings", menuName = "Create bottles settings")]
public class BottlesSettings : ScriptableObject {
    public List<BottleData> bottleList;
    public List<BottleData> premiumBottleList;
    public BottleData GetBottleData (EBottleType type) {
        var tmp = bottleList.Find (x => x.bottleType == type);
        if (null == tmp) tmp = premiumBottleList.Find (x => x.bottleType == type);
        return tmp;
    }

    public EBottleGroupType GetBottleGroupType (EBottleType type) {
        var tmp = bottleList.Find (x => x.bottleType == type);
        if (tmp != null) {
            return tmp.groupType;
        }
        // This is also the result for types that are only in the premium list.
        return EBottleGroupType.Unknown;
    }

    public bool IsAllBottleForMoneyUnlocked () {
        var g = bottleList.FindAll (x => x.groupType == EBottleGroupType.ForCurrency);
        foreach (var b in g) {
            if (!GameData.Instance.IsBottleUnlocked (b.bottleType)) return false;
        }
        // Also true when no regular bottle is in the currency group.
        return true;
    }
}
