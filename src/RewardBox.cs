using System;
using UnityEngine;

/// <summary>
/// Coin and SP items that pop out around a rack when a sale starts; each tap collects one item,
/// and the box goes once all are collected.
/// </summary>
public class RewardBox : MonoBehaviour
{
    [SerializeField]
    private Button _coinPrefab;
    [SerializeField]
    private Button _spPrefab;
    /// <summary>
    /// Items are scattered up to this far from the box on each axis.
    /// </summary>
    [SerializeField]
    private float _spread = 100f;

    /// <summary>
    /// Raised with the number of boxes on screen whenever a box appears or goes.
    /// </summary>
    public static event Action<int> onRewardBoxCountChanged;

    private static int _count;

    public event Action<RewardType> onItemClick;

    private int _itemsLeft;

    public void Init(int cashCount, int spCount)
    {
        for (int i = 0; i < cashCount; i++)
        {
            SpawnItem(_coinPrefab, RewardType.Coin);
        }
        for (int i = 0; i < spCount; i++)
        {
            SpawnItem(_spPrefab, RewardType.SP);
        }
        _itemsLeft = cashCount + spCount;

        ChangeCount(1);
        // Listeners may take the buttons around off screen; the items stay clickable.
        Button.SetChildrenOnScreen(gameObject);
    }

    private void SpawnItem(Button prefab, RewardType type)
    {
        Button item = Spawner.Instantiate(prefab, transform);
        item.transform.localPosition = new Vector3(UnityEngine.Random.Range(-_spread, _spread), UnityEngine.Random.Range(-_spread, _spread), 0);
        item.Tag = type;
        item.onClick += Item_Click;
    }

    private void Item_Click(Button item)
    {
        item.Destroy();
        if (onItemClick != null)
        {
            onItemClick((RewardType)item.Tag);
        }
        _itemsLeft--;
        if (_itemsLeft == 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        ChangeCount(-1);
    }

    private static void ChangeCount(int delta)
    {
        _count += delta;
        if (onRewardBoxCountChanged != null)
        {
            onRewardBoxCountChanged(_count);
        }
    }
}
