// Stand-in for Unity UI layout and canvases: Canvas, CanvasGroup, Horizontal/VerticalLayoutGroup, AspectRatioFitter, LayoutRebuilder (state only, no layout pass).
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;

        internal bool isRootCanvas
        {
            get { for (Transform t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() != null) return false; return true; }
        }

        // As Unity lays out a screen-space root canvas: a screen-sized rectangle whose world units are screen pixels.
        internal static void FitScreenCanvases()
        {
            foreach (Canvas c in FindObjectsOfType<Canvas>())
            {
                if (c.renderMode == RenderMode.WorldSpace || !c.isRootCanvas) continue;
                var rt = c.transform as RectTransform ?? c.gameObject.AddComponent<RectTransform>();
                rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one;
                rt.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        public TextAnchor childAlignment = TextAnchor.UpperLeft;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class AspectRatioFitter : EventSystems.UIBehaviour
    {
        public float aspectRatio = 1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty body: no layout is scheduled or run, unlike Unity, which rebuilds the rectangle's
        /// layout before the next render.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
