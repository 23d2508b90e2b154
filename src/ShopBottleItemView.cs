/*
 * Shows one shop bottle: a 3D model under modelRoot plus VIP, Instagram, remaining-ads and
 * selected-border markers, all read from GameData on each refresh. Init stores the data and
 * rebuilds the model only when the bottle type changes. UpdateView then sets the markers and tints
 * the model's material white when the bottle is usable or black when it is locked. Clicks pass the
 * stored BottleData to onClick.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopBottleItemView : MonoBehaviour, IPointerClickHandler
{
	[SerializeField] 
	private Image bgImage;

	[SerializeField]
	private Image borderImage;
	
	[SerializeField]
	private Image instaIconImage;

	[SerializeField]
	private Image vipIconImage;
	
	[SerializeField]
	private GameObject adsCountRoot;
	
	[SerializeField]
	private Text adsCountText;
	
	[SerializeField]
	private Transform modelRoot;
	
	[SerializeField] 
	private BottlesSettings bottlesSettings;

	public System.Action<BottleData> onClick;
	
	private BottleData bottleData;
	
	private GameObject modelObj;
	private Material modelMat;
	
	public BottleData BottleData
	{
		get { return this.bottleData; }
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

    public void Init(BottleData bottleData)
    {
	    bool createModel = false;
	    // The null check comes first, so on the first Init the previous bottleData, still null, is
	    // never read.
	    if (modelObj == null || this.bottleData.bottleType != bottleData.bottleType)
	    {
		    createModel = true;
	    }

	    this.bottleData = bottleData;
	    UpdateView(createModel);
    }
    
    public void UpdateView(bool createModel)
    {
	    if (bottleData == null)
	    {
		    return;
	    }
	    
	    if (createModel)
	    {
		    CreateModel(bottleData.bottleType);
	    }
	    
	    vipIconImage.gameObject.SetActive(bottleData.groupType == EBottleGroupType.Premium);

	    bool isUnlocked = GameData.Instance.IsBottleUnlocked(bottleData.bottleType);
	    if (bottleData.groupType == EBottleGroupType.ForAds)
	    {
		    adsCountRoot.SetActive(!isUnlocked);
		    var bottleStateData = GameData.Instance.GetBottleStateData(bottleData.bottleType);
		    // Shows how many ads are still needed: with a required count of 3 and one ad watched,
		    // the text reads x2.
		    adsCountText.text = string.Format("x{0}", Constants.SHP_ADS_COUNT_FOR_UNLOCK - bottleStateData.adsShowed);
	    }
	    else
	    {
		    adsCountRoot.SetActive(false);
	    }

	    borderImage.gameObject.SetActive(bottleData.bottleType == GameData.Instance.CurrentBottle);
	    instaIconImage.gameObject.SetActive(bottleData.isInstagram && !isUnlocked);
	    
	    SetIsUnlocked(isUnlocked);
    }

    private void CreateModel(EBottleType bottleType)
    {
	    // The old model and its material are torn down first; Renderer.material returns a
	    // per-renderer copy, so the material has to be destroyed as well.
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

	    // The default bottle gets no material copy, which is why SetIsUnlocked returns early for
	    // it.
	    if (bottleType != EBottleType.BottleDefault)
	    {
		    var renderer = modelObj.GetComponent<Renderer>();
		    modelMat = renderer.material;
	    }
  
	    SetLayerRecursively(modelObj, LayerMask.NameToLayer("UI"));
    }
    
    private void SetLayerRecursively(GameObject go, int layerNumber)
    {
	    if (go == null)
		    return;
	    go.layer = layerNumber;
	    // GetComponentsInChildren includes the root and, with true, inactive children, so the
	    // whole hierarchy ends up on the given layer.
	    foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
	    {
		    trans.gameObject.layer = layerNumber;
	    }
    }

    private void SetIsUnlocked(bool isUnlocked)
    {
	    if (bottleData.bottleType == EBottleType.BottleDefault)
	    {
		    return;
	    }
	    
	    // Premium bottles are always drawn lit, whether locked or not; other locked bottles appear
	    // as black silhouettes.
	    if (isUnlocked || bottleData.groupType == EBottleGroupType.Premium)
	    {
		    modelMat.color = Color.white;
	    }
	    else
	    {
		    modelMat.color = Color.black;
	    }
    }
    
    #region IPointerClickHandler

    public void OnPointerClick(PointerEventData eventData)
    {
	    if (onClick != null)
	    {
		    onClick(bottleData);
	    }
    }

    #endregion
}
