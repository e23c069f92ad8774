// Stand-in for the UI add-ons the game uses: LoopScrollRect's LoopVerticalScrollRect, and Unity UI
// Extensions' BetterToggleGroup and HorizontalScrollSnap. Called members only.
using System;

namespace UnityEngine.UI
{
    /// <summary>The cells are the pooled children of content: the first totalCount get ScrollCellIndex(i), the rest hide.</summary>
    public class LoopVerticalScrollRect : MonoBehaviour
    {
        public int totalCount;
        public Transform content;

        public void RefreshCells()
        {
            for (int i = 0; i < content.children.Count; ++i)
            {
                GameObject cell = content.children[i].gameObject;
                cell.SetActive(i < totalCount);
                if (i < totalCount)
                {
                    cell.SendMessage("ScrollCellIndex", i);
                }
            }
        }
    }

    public class BetterToggleGroup : MonoBehaviour
    {
        public event Action<Toggle> OnChange;
        Toggle current;

        internal void NotifyToggleOn(Toggle toggle)
        {
            if (current != null)
            {
                current.isOn = false;
            }
            current = toggle;
            if (OnChange != null)
            {
                OnChange(toggle);
            }
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public int CurrentPage;

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = screenIndex;
        }
    }
}
