// Stand-in for the grid asset's TGS.TerrainGridSystem: a plain holder of the highlight settings
// that GameManager sets; no grid is drawn.
using UnityEngine;

namespace TGS
{
    public enum HighlightMode { None, Territories }

    public class TerrainGridSystem : MonoBehaviour
    {
        public static TerrainGridSystem instance;
        public HighlightMode highlightMode = HighlightMode.Territories;
        public Color territoryHighlightColor = new Color(1f, 1f, 1f, 1f);
        /// <summary>Whether territories are shown highlighted, until ClearHighlights.</summary>
        public bool highlighted = true;

        void Awake() => instance = this;
        public void ClearHighlights() => highlighted = false;
    }
}
