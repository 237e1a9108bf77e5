using UnityEngine;
using System.Collections.Generic;

// NOTES:
// * последовательно вылавливаем сабов - при нахождении AnimTarget добавляем в список
// * нам нужны только первые в иерархии AnimTarget объекты - ObserverManager будет транслировать эти параметры дальше

public class AnimSource : MonoBehaviour 
{
    public float SourceColorHue = 0;

	[Header("Target Settings")]	
	public string TargetIds;  // add separated by ';'
	
	[Header("Animation Properties")]
	public Vector3 SourcePosition = Vector3.zero;
	public Vector3 SourceRotation = Vector3.zero;
	public Vector3 SourceScale = Vector3.one;
	public float SourceColorAlpha = 1.0f;

	// override Saturation, Value (Hue always assigned at Start-Up)
	public float SourceColorSaturation = 1.0f;
	public float SourceColorValue = 1.0f;
	
	protected LinkedList<AnimTarget> mAnimTargets = new LinkedList<AnimTarget>();
	
	protected HashSet<string> mTargetIds = new HashSet<string>();

	// ===========================================================
	// 	<<MonoBehaviour>> INTERNALS .
	// ===========================================================
	private void Awake() 
	{
		// parse target ids by ';'
		string[] tIds = TargetIds.Split(new char[] {';'});
		// Empty pieces are dropped, so "a;;b;" yields a and b.
		foreach(string id in tIds)
		{
			if (string.IsNullOrEmpty(id) == true)
					continue;

			mTargetIds.Add(id);
		}

		// take all AnimTargets
		int targetIdsCount = mTargetIds.Count;
		// Includes this object and active children only, as Unity's default.
		AnimTarget[] targets = gameObject.GetComponentsInChildren<AnimTarget>();
		foreach(AnimTarget target in targets)
		{
			// With no ids, every AnimTarget is driven; otherwise only those whose TargetId is
			// listed.
			if (targetIdsCount > 0)
			{
				if (mTargetIds.Contains(target.TargetId) == true)
				{
					mAnimTargets.AddLast(target);
				}
			}
			else
			if (targetIdsCount < 1)
			{
				mAnimTargets.AddLast(target);
			}
		}

	}


	private void Start()
	{
	}


	// NOTE: apply parameters on AnimTargets after MOTION component (UTween) processing (Animate(ms))
	private void Update()
	{
		// Values are pushed every frame, overwriting whatever the targets held.
		foreach(AnimTarget target in mAnimTargets)
		{
			if (target.RecvPosition == true)
				target.ApplyPosition(SourcePosition);

			if (target.RecvRotation == true)
				target.ApplyRotation(SourceRotation);

			if (target.RecvScale == true)
				target.ApplyScale(SourceScale);

			// Color channels apply only when the target has the needed renderer or HSV setter.
			if (target.RecvColorAlpha == true && target.ActiveSR != null)
				target.ApplyColorAlpha(SourceColorAlpha);

			if (target.RecvColorHue == true && target.HSVSetter != null)
				target.ApplyColorHue(SourceColorHue);

			// override Saturation, Value (Hue always assigned at Start-Up)
			if (target.RecvColorSaturation == true && target.HSVSetter != null)
				target.ApplyColorSaturation(SourceColorSaturation);

			if (target.RecvColorValue == true && target.HSVSetter != null)
				target.ApplyColorValue(SourceColorValue);
		}
	}

}
