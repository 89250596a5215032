// Stand-in for LoopVerticalScrollRect (the LoopScrollRect UI package): RefillCells rebuilds one cell
// per index under content from prefabSource and tells each cell its index through
// SendMessage("ScrollCellIndex", idx). No scrolling or cell recycling.
using UnityEngine;

namespace UnityEngine.UI
{
    public class LoopVerticalScrollRect : MonoBehaviour
    {
        public GameObject prefabSource;
        public RectTransform content;
        public int totalCount;

        public void RefillCells()
        {
            Transform parent = content != null ? (Transform)content : transform;
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                GameObject old = parent.GetChild(i).gameObject;
                old.transform.SetParent(null, false); // off the list now, even if destroying waits
                Object.Destroy(old);
            }
            if (prefabSource == null)
                return;
            for (int idx = 0; idx < totalCount; idx++)
            {
                GameObject cell = Object.Instantiate(prefabSource);
                cell.transform.SetParent(parent, false);
                cell.SetActive(true);
                cell.SendMessage("ScrollCellIndex", idx);
            }
        }
    }
}
