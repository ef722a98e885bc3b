/*
 * Base type for obstacles, with a static pass that decides where obstacles appear. SpawnAll walks
 * consecutive pairs of active platforms and lets the level's obstacle configs rate each pair by
 * its relative position along the level. It picks at most one config per pair, instantiates that
 * config's prefab and has the prefab position itself through Spawn. TestHit reports a hit only
 * outside the tutorial state, and subclasses can narrow it further.
 */
using static LevelConfig;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using static PlatformManager;

public abstract class Obstacle : MonoBehaviour
{
    public const float LOWEST_FLY_LEVEL = 5, HIGHEST_FLY_LEVEL = 8.5F, CEILING_LEVEL = 10;
    protected abstract void Spawn(Transform parent, PlatformOperator platformOperator,
        (BoundsInt, BoundsInt) platform);
    public virtual bool TestHit(float? jumpEccentricity)
        => GameState.Current != GameState.State.Tutorial;
    public static void SpawnAll(Transform parent, PlatformOperator platformOperator)
    {
        var configs = LevelsData.CurrentConfig.obstacleConfigs;
        if (configs.Count == 0)
            return;
        // The first active platform is skipped. Obstacles are placed only between the remaining
        // platforms.
        var platforms = platformOperator.ActivePlatformBounds().Skip(1);
        int firstPlatformX = platforms.First().xMin;
        int lastPlatformX = platforms.Last().xMax;
        // Pairs each platform with the one after it, so n platforms give n-1 pairs.
        var groups = platforms.Take(platforms.Count() - 1).Zip(platforms.Skip(1), (current, next) => (current, next));
        foreach ((BoundsInt current, BoundsInt next) in groups)
        {
            // x is the platform's centre as a 0..1 fraction of the span from the first platform to
            // the last. For example, with a span of 0 to 100 and a platform from 20 to 30, X0 is
            // 0.2, X1 is 0.3 and x is 0.25.
            float
                X0 = Mathf.Clamp01((float)(current.xMin - firstPlatformX) / (lastPlatformX - firstPlatformX)),
                X1 = Mathf.Clamp01((float)(current.xMax - firstPlatformX) / (lastPlatformX - firstPlatformX)),
                x = Mathf.Lerp(X0, X1, 0.5F);
            // Each config's SpawnP must be evaluated for this x before it is read below.
            configs.ForEach(c => c.EvaluateSpawnP(x));
            float maxP = configs.Max(c => c.SpawnP);
            ObstacleConfig whatToSpawn = null;
            // The chance of spawning anything equals the highest SpawnP. A weighted roulette then
            // picks one config. For example, with SpawnPs of 0.2 and 0.6 there is a 0.6 chance to
            // spawn, and the first config is chosen a quarter of the time.
            if (UnityEngine.Random.value < maxP)
            {
                float totalP = configs.Sum(c => c.SpawnP);
                float rand = UnityEngine.Random.value * totalP;
                float blend = 0;
                foreach (var config in configs)
                {
                    blend += config.SpawnP;
                    if (rand < blend)
                    {
                        whatToSpawn = config;
                        break;
                    }
                }
            }
            foreach (var config in configs)
            {
                if (config == whatToSpawn)
                {
                    // The prefab is registered with the next platform of the pair.
                    var spawned = Instantiate(config.RandomPrefab);
                    spawned.GetComponent<Obstacle>().Spawn(parent, platformOperator, (current, next));
                    platformOperator.RegisterObject(next, spawned);
                }
                // Tick runs for the chosen config and for any config reporting IsOnCooldown.
                if (config == whatToSpawn || config.IsOnCooldown)
                    config.Tick();
            }
        }
    }
}
