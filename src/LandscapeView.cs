/*
 * Scrolls a parallax landscape of sprites and particle systems. Init centres the view on the
 * screen, splits the sprites into tiled ones and repeating simple ones, fits the particle systems
 * to the screen, and returns MoveAll through its out parameter for the caller to run on each
 * horizontal world move. Each move shifts every element by its own speed rate, then tops up or
 * trims the repeating sprites against the screen edges reported by the two callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class LandscapeView : MonoBehaviour {
    public List<LandscapeSprite> sprites;
    public List<LandscapeParticleSystem> particleSystems;

    private List<LandscapeElement> allElements;
    private List<LandscapeSprite> tiledSprites;
    /// <summary>
    /// One list per simple sprite: the serialized original, followed by the copies spawned to its
    /// right.
    /// </summary>
    private List<List<LandscapeSprite>> simpleSprites;

    private Func<float> GetLeftX;
    private Func<float> GetRightX;

    public void Init(Vector2 screenCenter, Vector2 screenSize, Func<float> GetLeftX, Func<float> GetRightX,
                     out Action<float> WorldMoveX) {
        allElements = new List<LandscapeElement>();
        allElements.AddRange(sprites);
        allElements.AddRange(particleSystems);
        transform.position = screenCenter;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        this.GetLeftX = GetLeftX;
        this.GetRightX = GetRightX;
        tiledSprites = sprites.Where(s => s.renderer.drawMode == SpriteDrawMode.Tiled).ToList();
        tiledSprites.ForEach(s => s.renderer.size = s.renderer.size.Y(s.renderer.size.x * 4));
        simpleSprites = sprites.Where(s => s.renderer.drawMode == SpriteDrawMode.Simple)
                               .Select(s => new List<LandscapeSprite> {s}).ToList();
        particleSystems.ForEach(s => {
            // Flagged systems move to the right screen edge and stretch their shape to the screen
            // size on the flagged axes.
            s.system.transform.position = new Vector3(s.needScreenPosRight ? GetRightX() : s.system.transform.position.x,
                                                      s.system.transform.position.y, s.system.transform.position.z);
            var shape = s.system.shape;
            shape.scale = new Vector3(s.needScreenShapeX ? screenSize.x : shape.scale.x,
                                      s.needScreenShapeY ? screenSize.y : shape.scale.y, shape.scale.z);
        });
        UpdateSprites();
        WorldMoveX = MoveAll;
    }

    private void MoveAll(float byX) {
        allElements.ForEach(e => e.MoveBy(byX));
        UpdateSprites();
    }

    private void UpdateSprites() {
        tiledSprites.ForEach(s => {
            if (s.renderer.bounds.max.x < GetRightX() + 1) {
                s.renderer.size = s.renderer.size.Y(s.renderer.size.x * 4);
            }
        });
        simpleSprites.ForEach(g => {
            int lastIndex = g.Count - 1;
            // Copies are added while the last sprite's left edge plus its interval is still left
            // of the screen's right edge; an intervalX of 0 or less turns repeating off. New
            // copies also join allElements so that MoveAll moves them.
            while (g[lastIndex].intervalX > 0 && g[lastIndex].renderer.bounds.min.x + g[lastIndex].intervalX <
                   GetRightX()) {
                LandscapeSprite newSprite = LandscapeSprite.CreateCopyAtInterval(g[lastIndex]);
                g.Add(newSprite);
                allElements.Add(newSprite);
                lastIndex++;
            }

            // At most one sprite per call is dropped once it lies fully left of the screen, and
            // the last remaining sprite is always kept as the template for copies.
            if (g.Count > 1) {
                if (g[0].renderer.bounds.max.x < GetLeftX()) {
                    Object.Destroy(g[0].renderer.gameObject);
                    g.RemoveAt(0);
                }
            }
        });
    }

    public abstract class LandscapeElement {
        /// <summary>
        /// Multiplies each move, so an element with a smaller rate scrolls more slowly, giving
        /// parallax.
        /// </summary>
        [SerializeField] protected float speedRate;

        public abstract void MoveBy(float x);
    }

    [Serializable]
    public class LandscapeSprite : LandscapeElement {
        public SpriteRenderer renderer;
        public float intervalX;

        public static LandscapeSprite CreateCopyAtInterval(LandscapeSprite other) {
            var newSprite = new LandscapeSprite {speedRate = other.speedRate, intervalX = other.intervalX};

            if (other.renderer != null) {
                newSprite.renderer = Instantiate(other.renderer.gameObject, other.renderer.transform.parent)
                                         .GetComponent<SpriteRenderer>();
                newSprite.renderer.transform.position =
                    other.renderer.transform.position + Vector3.right * newSprite.intervalX;
            }

            return newSprite;
        }

        public override void MoveBy(float x) {
            // A destroyed renderer compares equal to null in Unity. This matters because
            // UpdateSprites destroys sprites without removing them from allElements.
            if (renderer != null) {
                renderer.transform.position += Vector3.left * x * speedRate;
            }
        }
    }

    [Serializable]
    public class LandscapeParticleSystem : LandscapeElement {
        public ParticleSystem system;
        public bool needScreenShapeX, needScreenShapeY, needScreenPosRight;

        public override void MoveBy(float x) {
            if (system != null) {
                var main = system.main;
                // Turns the per-frame distance into a per-second particle speed: 0.1 units at rate
                // 0.5 over a 0.02 s frame gives 2.5.
                main.startSpeed = new ParticleSystem.MinMaxCurve(x * speedRate / Time.deltaTime);
                if (!system.isPlaying) {
                    system.Play();
                }
            }
        }
    }
}
