/*
 * Shows a single bottle's model under modelRoot and tints it white when GameData reports the
 * bottle unlocked, or black while it is locked. Init rebuilds the model only on the first call or
 * when the bottle type changes, and re-tints it on every call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopBottleVipItemView : MonoBehaviour
{
	[SerializeField]
	private Image borderImage;

	[SerializeField]
	private Image vipIconImage;
	
	[SerializeField]
	private Transform modelRoot;
	
	[SerializeField] 
	private BottlesSettings bottlesSettings;

	private EBottleType bottleType;
	
	private GameObject modelObj;
	private Material modelMat;
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

    public void Init(EBottleType bottleType)
    {
	    // The type comparison runs before this.bottleType is updated, so it compares against the
	    // previously shown bottle.
	    if (modelObj == null || this.bottleType != bottleType)
	    {
		    CreateModel(bottleType);
	    }
	    
	    this.bottleType = bottleType;

	    // Dark while the bottle is locked, lit once it is unlocked.
	    if(!GameData.Instance.IsBottleUnlocked(bottleType))
	    {
		    SetIsBlockedBottle(true);
	    }
	    else
	    {
		    SetIsBlockedBottle(false);
	    }
    }
    
    public void OnBtnClick()
    {
    }

    /// <summary>
    /// Unlike the shop item view, this takes a material copy for every bottle type, including the
    /// default one, so the tint in SetIsBlockedBottle applies to any bottle with settings data.
    /// </summary>
    private void CreateModel(EBottleType bottleType)
    {
	    if (modelObj != null)
	    {
		    Destroy(modelObj);
		    Destroy(modelMat);
		    modelObj = null;
		    modelMat = null;
	    }
	    
	    var bottleData = bottlesSettings.GetBottleData(bottleType);
	    if (bottleData == null)
	    {
		    return;
	    }

	    modelObj = Instantiate(bottleData.bottlePrefab, modelRoot, false);
	    modelObj.transform.SetParent(modelRoot);
	    modelObj.transform.localPosition = Vector3.zero;

	    var renderer = modelObj.GetComponent<Renderer>();
	    modelMat = renderer.material;

	    SetLayerRecursively(modelObj, LayerMask.NameToLayer("UI"));
    }
    
    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
	    if (go == null)
		    return;
	    go.layer = layerNumber;
	    // GetComponentsInChildren with true also visits the root and inactive children, so the
	    // entire model moves to the given layer.
	    foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
	    {
		    trans.gameObject.layer = layerNumber;
	    }
    }

    private void SetIsBlockedBottle(bool isBlocked)
    {
	    if (isBlocked)
	    {
		    modelMat.color = Color.black;
	    }
	    else
	    {
		    modelMat.color = Color.white;
	    }
    }
}
