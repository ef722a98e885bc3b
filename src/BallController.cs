using System;
using UnityEngine;

/// <summary>
/// The ball falls, lands and jumps on its own; the world moves it along x. Its position is its
/// lowest point, the one that touches the platforms.
/// </summary>
public class BallController : MonoBehaviour
{
    /// <summary>
    /// What PlatformManager.TestBall finds around the ball.
    /// </summary>
    public class PlatformTest
    {
        public bool isCrashing;
        public float closestSurfacePoint;
        public float contactEccentricity;
        public bool isGroundBelow;
        public float? jumpTargetDistance;
        public float? reviveTargetDistance;
        public float? holdJumpTargetDistance;
        public float? forwardSurfacePoint;
    }

    public float gravity = 20f;

    private Func<Vector3, Vector3, CircleCollider2D, PlatformTest> test;
    private Func<float> speed;
    private Func<float> timeLeft;
    private Action onFall;
    private Action<bool> onClosePlatforms;
    private Action onGoodJump;
    private Action<bool> onGameOver;

    private CircleCollider2D circle;
    private BallTrigger trigger;
    private PlatformTest lastTest;
    private float velocityY;
    private bool isGrounded;
    private float? leavingSurface;
    private bool isAlive;
    private bool isStuck;
    private bool wasMusicPlaying;

    public void Init(Vector3 start,
        Func<Vector3, Vector3, CircleCollider2D, PlatformTest> test,
        Func<float> speed,
        Func<float> timeLeft,
        Action onFall,
        Action<bool> onClosePlatforms,
        Action onGoodJump,
        Action<bool> onGameOver)
    {
        this.test = test;
        this.speed = speed;
        this.timeLeft = timeLeft;
        this.onFall = onFall;
        this.onClosePlatforms = onClosePlatforms;
        this.onGoodJump = onGoodJump;
        this.onGameOver = onGameOver;

        circle = GetComponent<CircleCollider2D>();
        trigger = GetComponent<BallTrigger>();
        transform.position = start;
        lastTest = null;
        velocityY = 0;
        isGrounded = true;
        isAlive = true;
        isStuck = false;
        wasMusicPlaying = false;

        trigger.OnTriggerGameOver = OnTriggerGameOver;
        trigger.Active = false;
        Jumper.Reset(this);
    }

    /// <summary>
    /// worldX is how far the ball would pass limitX: negative until it gets there. Past the limit
    /// the ball stays at it, and the caller moves the world, the ball with it, by worldX.
    /// </summary>
    public void MoveX(float byX, float limitX, out float worldX)
    {
        float x = transform.position.x + byX;
        worldX = x - limitX;
        transform.position = transform.position.YZ(Mathf.Min(x, limitX));
    }

    private void Update()
    {
        if (test == null || isStuck)
            return;

        float deltaTime = Time.deltaTime;
        Vector3 position = transform.position;
        velocityY -= gravity * deltaTime;

        if (isAlive)
        {
            if (timeLeft() > 0)
                wasMusicPlaying = true;
            else if (wasMusicPlaying)
            {
                isAlive = false;
                onGameOver(true);
                return;
            }

            lastTest = test(position, position + Vector3.up * velocityY * deltaTime, circle);
            if (!lastTest.isGroundBelow)
                leavingSurface = null;
            // A grounded ball rolls on at the top below it, as platforms a beat apart can leave no gap.
            // A jump to a lower platform can come down before it is off the platform it left: it
            // lands anywhere but there.
            if (lastTest.isGroundBelow && (isGrounded || lastTest.isCrashing && lastTest.closestSurfacePoint != leavingSurface))
            {
                transform.position = new Vector3(position.x, lastTest.closestSurfacePoint, position.z);
                velocityY = 0;
                isGrounded = true;
                return;
            }
            if (isGrounded)
            {
                // Ran off its platform: a platform one beat ahead is reached by itself.
                isGrounded = false;
                bool areThereClosePlatforms = lastTest.holdJumpTargetDistance.HasValue;
                onClosePlatforms(areThereClosePlatforms);
                if (areThereClosePlatforms)
                {
                    Jump(lastTest, null);
                    return;
                }
                onFall?.Invoke();
            }
        }

        transform.position = position + Vector3.up * velocityY * deltaTime;
    }

    /// <summary>
    /// The flight covers the distance at the current speed and comes down at the forward
    /// platform's surface, or at the same height.
    /// </summary>
    private void Jump(PlatformTest platformTest, float? eccentricity)
    {
        float? distance = platformTest.holdJumpTargetDistance ?? platformTest.jumpTargetDistance;
        if (!distance.HasValue)
            return;

        float flightTime = distance.Value / speed();
        float height = (platformTest.forwardSurfacePoint ?? transform.position.y) - transform.position.y;
        velocityY = height / flightTime + gravity * flightTime / 2;
        isGrounded = false;
        leavingSurface = platformTest.isGroundBelow && height < 0 ? platformTest.closestSurfacePoint : null;

        Jumper.LastJumpEccentricity = eccentricity;
        if (eccentricity?.InBetween(-0.3f, 0.3f) ?? false)
            onGoodJump?.Invoke();
    }

    /// <summary>
    /// A sticky hit (false) also holds the ball where it is.
    /// </summary>
    private void OnTriggerGameOver(bool isPlainGameOver)
    {
        if (!isAlive)
            return;

        isAlive = false;
        isStuck = !isPlainGameOver;
        onGameOver(false);
    }

    /// <summary>
    /// Taps, off until the world first moves.
    /// </summary>
    public static class Jumper
    {
        private static BallController ball;
        private static bool isEnabled;

        /// <summary>
        /// The contact eccentricity of the last tap jump; null after an automatic jump.
        /// </summary>
        public static float? LastJumpEccentricity { get; internal set; }

        internal static void Reset(BallController ballController)
        {
            ball = ballController;
            isEnabled = false;
            LastJumpEccentricity = null;
        }

        /// <summary>
        /// Turns on the taps and the ball's obstacle trigger.
        /// </summary>
        public static void Enable()
        {
            isEnabled = true;
            ball.trigger.Active = true;
        }

        public static void Update()
        {
            if (isEnabled && ball.isAlive && ball.isGrounded && ball.lastTest != null && Input.GetMouseButtonDown(0))
                ball.Jump(ball.lastTest, ball.lastTest.contactEccentricity);
        }
    }
}
