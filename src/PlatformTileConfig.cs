/*
 * An asset that holds a platform colour and three tiles, and hands back the left, middle or right
 * tile for the alignment asked.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "PlatformConfig", menuName = "Scriptables/Platform Config")]
public class PlatformTileConfig : ScriptableObject {
    public Color majorColor;

    [SerializeField] private TileBase tileLeft;
    [SerializeField] private TileBase tileMiddle;
    [SerializeField] private TileBase tileRight;

    public TileBase GetTile(PlatformTileAlignment alignment) {
        switch (alignment) {
        case PlatformTileAlignment.Left: return tileLeft;
        case PlatformTileAlignment.Middle: return tileMiddle;
        case PlatformTileAlignment.Right: return tileRight;
        // Reached only for a value outside the three named members, such as a cast integer.
        default: return null;
        }
    }

    public enum PlatformTileAlignment {
        Left,
        Middle,
        Right
    }
}
