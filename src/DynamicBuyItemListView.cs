/*
 * Shows one bottle's 3D model inside a scroller cell, tinted black while blocked and white
 * otherwise. UpdateByData stores the data, and RefreshCellView rebuilds the model from the bottle
 * settings and then tints its material. A bottle type with no settings entry leaves the cell
 * empty.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

public class DynamicBuyItemListView : EnhancedScrollerCellView
{
    [SerializeField] private Transform modelRoot;
    [SerializeField] private BottlesSettings bottlesSettings;

    private DynamicBuyItemListData listItemData;
    private GameObject modelObj;
    private Material modelMat;

    private void Start() { }

	private void Update() { }

	public virtual void UpdateByData(DynamicBuyItemListData data)
    {
        listItemData = data;
		RefreshCellView();
	}

    public override void RefreshCellView()
    {
		if (listItemData == null) {
            return;
        }

        CreateModel(listItemData.BottleData.bottleType);
        SetIsBlockedBottle(listItemData.IsBlocked);
    }
    
    private void CreateModel(EBottleType bottleType)
    {
        // Drops the previous model and its material copy so a recycled cell holds only one.
        if (modelObj != null) {
            Destroy(modelObj);
            Destroy(modelMat);
            modelObj = null;
            modelMat = null;
        }

        var bottleData = bottlesSettings.GetBottleData(bottleType);
        if (bottleData == null) {
            return;
        }
        
		modelObj = Instantiate(bottleData.bottlePrefab, modelRoot, false);
		modelObj.transform.SetParent(modelRoot);
        modelObj.transform.localPosition = Vector3.zero;
        // Reading Renderer.material gives this model its own material instance, which is why
        // CreateModel destroys modelMat along with the object.
        modelMat = modelObj.GetComponent<Renderer>().material;
        
        // Moves the model and all its children to the layer named UI.
        SetLayerRecursively(modelObj, LayerMask.NameToLayer("UI"));
    }

    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
        if (go == null) return;
        go.layer = layerNumber;
        // The result includes go's own transform, and passing true also takes inactive children.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true)) {
            trans.gameObject.layer = layerNumber;
        }
    }

    private void SetIsBlockedBottle(bool isBlocked)
    {
        // An unknown bottle type leaves the cell empty, with nothing to tint.
        if (modelMat == null) {
            return;
        }

        if(isBlocked) {
            modelMat.color = Color.black;
        } else {
            modelMat.color = Color.white;
        }
    }
}
