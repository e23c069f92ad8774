using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The fidget shop's lists. A list named 20+n shows Define.fidgetGroups[n], one named 10+n
/// Define.purchasedFidgetGroups[n], as FidgetItem reads them.
/// </summary>
public class CategoryHandler : MonoBehaviour
{
    public LoopVerticalScrollRect[] lists;

    void Awake()
    {
        Define.cateHandler = this;
    }

    void Start()
    {
        RefreshItem();
    }

    public void RefreshItem()
    {
        for (int i = 0; i < lists.Length; ++i)
        {
            int type = int.Parse(lists[i].name);
            lists[i].totalCount = type >= 20 ? Define.fidgetGroups[type - 20].Count : Define.purchasedFidgetGroups[type - 10].Count;
            lists[i].RefreshCells();
        }
    }
}
