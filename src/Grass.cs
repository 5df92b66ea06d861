using UnityEngine;
using Utils;

/// <summary>
/// One patch: grows while the game is in Growing, and shows a face from its owner that fits the state.
/// </summary>
public class Grass : MonoBehaviour
{
    public GrassManager owner;
    public float scale;
    public float maxGrassSize;
    public float growthRate = 0.1f;

    private Systems.GameManager.GrassState shownState;

    void Start()
    {
        ShowExpression();
    }

    void Update()
    {
        if (SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState != shownState)
        {
            ShowExpression();
        }
        if (SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState == Systems.GameManager.GrassState.Growing)
        {
            scale = Mathf.Min(maxGrassSize, scale + SingletonBehaviour<Systems.GameManager>.Instance.growthFactor * growthRate * Time.deltaTime);
            transform.localScale = scale * Vector3.one;
        }
    }

    void ShowExpression()
    {
        shownState = SingletonBehaviour<Systems.GameManager>.Instance.CurrentGrassState;
        GetComponent<SpriteRenderer>().sprite = owner.GetExpression();
    }
}
