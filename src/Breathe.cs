/*
 * Offsets a transform from its starting local position along an axis by amplitude times the sine
 * of accumulated time divided by period; Reset sets the time back to zero.
 */
using UnityEngine;
using System;

public class Breathe
{
	
	Transform targetTransform;
	
	float timer = 0f;
	Vector3 initialPos;
	
	public Breathe(Transform _targetTransform){
		targetTransform = _targetTransform;
		initialPos = targetTransform.localPosition;
	}
	
	bool CanMove(){
		return targetTransform ? true : false;
	}
	
	public void Move(Vector3 _targetAxis, Function _function){
		timer += Time.deltaTime;
		float dist = _function.GetDistance(timer);
		targetTransform.localPosition = initialPos + (_targetAxis * dist);
	}
	
	public void Reset(){
		timer = 0f;
	}
}

[Serializable]
public struct Function 
{
	public float amplitude;
	public float period;
	
	public float GetDistance(float _timer)
	{
		// One full cycle takes 2π times period seconds, so period 1 gives a cycle of about 6.28
		// seconds.
		float x = _timer / period;
		return amplitude * Mathf.Sin(x);
	}
}
