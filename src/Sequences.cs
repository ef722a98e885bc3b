/*
 * Plays one sequence on target: it rises while turning, then flattens, while sliding right across
 * both steps, yoyoed four times.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
    public Transform target;

	// Use this for initialization
	void Start () {
		
		var mySequence = DOTween.Sequence();

        
		mySequence.Append(target.DOMoveY(2, 1));
		mySequence.Join(target.DORotate(new Vector3(0f, 135f, 0f), 1));
		mySequence.Append(target.DOScaleY(0.2f, 1));
		// Duration() is 2 here, because the joined rotation adds no time to the two 1-second
		// steps.
		mySequence.Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative());
      
		mySequence.SetLoops(4, LoopType.Yoyo);
    }
}
