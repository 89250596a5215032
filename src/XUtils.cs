/*
 * Small static helpers: a tolerance float compare, a race-clock formatter, and three prefab clones
 * that differ in how the clone is placed under its parent.
 */
using UnityEngine;

namespace XUtils
{
	public static class Tools
	{
		public static bool FloatEqual(float a, float b, float eps)
		{
			// The test is strict, so a difference of exactly eps counts as unequal, and eps 0
			// never matches.
			return Mathf.Abs(a - b) < eps;
		}

		/// <summary>A race-clock text "mm:ss:cc" from hundredths of a second, e.g. 6543 gives "01:05:43".</summary>
		public static string convertToMinuteTime(int hundredths)
		{
			// Minutes do not wrap: 600000 hundredths gives "100:00:00".
			return string.Format("{0:00}:{1:00}:{2:00}", hundredths / 6000, hundredths / 100 % 60, hundredths % 100);
		}

		public static GameObject Instantiate(Object prefab, Transform parent, Vector3 position)
		{
			GameObject go = (GameObject)Object.Instantiate(prefab);
			// Setting parent this way keeps the clone's world pose, so the world position set next
			// is the one that holds.
			go.transform.parent = parent;
			go.transform.position = position;
			return go;
		}

		public static GameObject instantiateUI(Object prefab, Transform parent, Vector3 localPosition)
		{
			GameObject go = (GameObject)Object.Instantiate(prefab);
			// With false, the prefab's local layout is kept relative to the new parent.
			go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		public static RectTransform InstantiateRectTransform(RectTransform src, Transform parent, Vector2 anchoredPosition, Vector3 scale)
		{
			RectTransform rt = Object.Instantiate(src);
			rt.SetParent(parent, false);
			rt.anchoredPosition = anchoredPosition;
			rt.localScale = scale;
			return rt;
		}
	}
}
