/*
 * Keeps the camera's x on a tracked object minus an offset, moving it only forward unless VIP mode
 * is on.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	[SerializeField]
	private Transform trackingObject;

	[SerializeField]
	private Vector2 sourceAspect;
	[SerializeField]
	private Vector3 offset;
	[SerializeField]
	private bool offsetByAspect;

	public static CameraFollow Instance {get; private set;}

	void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		Instance = this;
		Align();
	}

	private void Start()
	{ 
		if(offsetByAspect)
		{
			float currentAspect = (float)Screen.height / Screen.width;
			// For example, source 9:16 against a 1080×2340 screen gives 1.778 / 2.167 ≈ 0.82,
			// shrinking the offset on taller screens.
			float offsetCoef = sourceAspect.y / sourceAspect.x / currentAspect;
			offset = offset * offsetCoef;
		}
		
	 Debug.Log(offset);
	}
		
	private void LateUpdate()
	{
		var idealPos = trackingObject.position - offset;
		var cameraPos = transform.position;
		// Moves only when the target pulls ahead in x; VIP mode follows both ways.
		if(cameraPos.x < idealPos.x || GameManager.Instance.VipModeEnabled)
		{
			cameraPos.x = idealPos.x;
		}

		transform.position = cameraPos;
	}

	public void Align()
	{
		var idealPos = trackingObject.position;
		var cameraPos = transform.position;

		cameraPos.x = idealPos.x;

		transform.position = cameraPos;
	}
}
