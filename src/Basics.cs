using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour
{
    public Transform cubeA, cubeB;
    
    void Start()
    {
        // Recycling off and safe mode on; only errors are logged, so tween warnings stay silent.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Transform shortcut
        // Translates this transform animating its values,
        // and then loops it back and forth endlessly
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

        // Long hand version
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2,2,0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }
}
