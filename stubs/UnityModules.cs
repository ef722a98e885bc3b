// Stand-in for Unity's built-in components and assets (UnityEngine, UnityEngine.UI, UnityEngine.Tilemaps,
// UnityEngine.Events): 2D colliders and bodies, camera, audio, sprites, particles, curves, UI and
// tilemaps. Nothing is drawn or heard: each keeps the state that the game reads back.
// Written from the game's calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public abstract class Collider2D : Behaviour {
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        protected Vector3 Center => transform.position + Vector3.Scale(offset, transform.lossyScale);
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;

        public override Bounds bounds {
            get {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(Center, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y)));
            }
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius = 0.5f;

        public override Bounds bounds {
            get {
                var scale = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Bounds(Center, new Vector3(2 * r, 2 * r));
            }
        }
    }

    public enum ForceMode2D { Force, Impulse }

    /// <summary>No gravity or solver: the engine moves a body by its velocity each frame.</summary>
    public class Rigidbody2D : Behaviour {
        public Vector2 velocity;

        /// <summary>A body of unit mass.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) =>
            velocity += force * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);
    }

    public struct ContactPoint2D {
        public Vector2 point;
    }

    public class Collision2D {
        private readonly Collider2D self;

        internal Collision2D(Collider2D other, Collider2D self) {
            collider = other;
            this.self = self;
        }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;

        /// <summary>The middle of the two bounds' overlap.</summary>
        public ContactPoint2D GetContact(int index) {
            // The index argument is ignored, so every call gives the same single point, the centre
            // of the two bounds' overlap; Unity returns the actual contact points the solver
            // found.
            Bounds a = self.bounds, b = collider.bounds;
            return new ContactPoint2D {
                point = new Vector2((Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) / 2,
                    (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) / 2)
            };
        }
    }

    /// <summary>Orthographic only.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public float aspect = 1;

        /// <summary>
        /// The camera's rotation is ignored, so the result is only correct for an unrotated camera;
        /// Unity applies the camera's full transform.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 viewport) => transform.position + new Vector3(
            (viewport.x - 0.5f) * 2 * orthographicSize * aspect, (viewport.y - 0.5f) * 2 * orthographicSize, viewport.z);
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum FFTWindow { Rectangular, Blackman }

    /// <summary>A blank clip: its length in samples and their rate, and silence.</summary>
    public class AudioClip : Object {
        public int samples;
        public int frequency = 44100;
        public AudioDataLoadState loadState;

        public float length => (float) samples / frequency;

        /// <summary>
        /// Loading always succeeds at once here; in Unity loading can fail or run in the
        /// background, leaving loadState at Loading or Failed.
        /// </summary>
        public bool LoadAudioData() {
            loadState = AudioDataLoadState.Loaded;
            return true;
        }
    }

    /// <summary>While playing, the position advances by the unscaled time times the pitch.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;

        private float position;

        public bool isPlaying { get; private set; }
        public int timeSamples => (int) position;
        public float time => position / clip.frequency;

        public void Play() {
            position = 0;
            isPlaying = clip != null;
        }

        public void Stop() {
            position = 0;
            isPlaying = false;
        }

        /// <summary>
        /// The buffer is always filled with zeros, and the channel and window arguments are
        /// ignored; Unity fills it with the playing audio's frequency spectrum.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples);

        private void Update() {
            if (!isPlaying) return;
            position += Time.unscaledDeltaTime * pitch * clip.frequency;
            if (position >= clip.samples) Stop();
        }
    }

    public class Sprite : Object { }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size = Vector2.one;

        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public class ParticleSystem : Component {
        [SerializeField] private float startSpeed;
        [SerializeField] private Vector3 shapeScale = Vector3.one;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule {system = this};
        public ShapeModule shape => new ShapeModule {system = this};

        public void Play() => isPlaying = true;

        /// <summary>Like Unity's modules, a copy writes through to its system.</summary>
        public struct MainModule {
            internal ParticleSystem system;

            public MinMaxCurve startSpeed {
                get => new MinMaxCurve(system.startSpeed);
                set => system.startSpeed = value.constant;
            }
        }

        public struct ShapeModule {
            internal ParticleSystem system;

            public Vector3 scale {
                get => system.shapeScale;
                set => system.shapeScale = value;
            }
        }

        public struct MinMaxCurve {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }
        }
    }

    [Serializable]
    public struct Keyframe {
        public float time, value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between its keys, flat outside them.</summary>
    [Serializable]
    public class AnimationCurve {
        public Keyframe[] keys;

        /// <summary>
        /// Keys are joined by straight lines here; Unity interpolates between keys using their
        /// tangents, so values between keys can differ.
        /// </summary>
        public float Evaluate(float time) {
            if (keys == null || keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++) {
                if (time <= keys[i].time) {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class CanvasGroup : Behaviour {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    /// <summary>Runtime listeners only: a copy starts with none.</summary>
    [Serializable]
    public class UnityEvent {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.UI {
    public class LayoutElement : Behaviour {
        public float minHeight;
    }

    public class Text : Behaviour {
        public string text;
    }

    public class Image : Behaviour {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : Behaviour {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }
    }
}

namespace UnityEngine.Tilemaps {
    public abstract class TileBase : ScriptableObject { }

    public class Tile : TileBase { }

    /// <summary>Cells under a Grid parent: a cell spans grid.cellSize in the tilemap's local space.</summary>
    public class Tilemap : Component {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        private Vector3 CellSize => GetComponentInParent<Grid>().cellSize;

        public Vector3 CellToLocal(Vector3Int cell) => Vector3.Scale(cell, CellSize);
        public Vector3 CellToWorld(Vector3Int cell) => transform.position + Vector3.Scale(transform.lossyScale, CellToLocal(cell));

        /// <summary>
        /// The z of the result is always 0 and rotation is ignored; Unity also computes the z cell
        /// from the world point.
        /// </summary>
        public Vector3Int WorldToCell(Vector3 world) {
            Vector3 delta = world - transform.position, scale = Vector3.Scale(transform.lossyScale, CellSize);
            return new Vector3Int(Mathf.FloorToInt(delta.x / scale.x), Mathf.FloorToInt(delta.y / scale.y));
        }

        public TileBase GetTile(Vector3Int cell) => tiles.TryGetValue(cell, out var tile) ? tile : null;

        public void SetTile(Vector3Int cell, TileBase tile) {
            if (tile == null) tiles.Remove(cell);
            else tiles[cell] = tile;
        }

        /// <summary>Walks the block x first, then y, then z; null entries clear their cells.</summary>
        public void SetTilesBlock(BoundsInt block, TileBase[] blockTiles) {
            int i = 0;
            for (int z = block.min.z; z < block.max.z; z++)
                for (int y = block.min.y; y < block.max.y; y++)
                    for (int x = block.min.x; x < block.max.x; x++)
                        SetTile(new Vector3Int(x, y, z), blockTiles[i++]);
        }

        public void ClearAllTiles() => tiles.Clear();
    }
}

namespace UnityEngine {
    public class Grid : Component {
        public Vector3 cellSize = new Vector3(1, 1);
    }
}
