/*
 * Runs a side-scrolling level. While moving, each frame asks the ball how far to advance at the
 * music's speed, then shifts the shared screen frame, the dynamic group and the landscape by that
 * amount, and erases platforms past the left edge. InitLevel must run before StartLevel: it builds
 * the Space frame from the camera and the reference canvas, picks a random landscape, draws the
 * zero platform, wires the ball and music callbacks, and spawns obstacles and coins. Space keeps
 * named screen points and x levels that MoveAll keeps in step with the scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldDispatcher : MonoBehaviour
{
	[Header("Screen Space")]
	public RectTransform refCanvasRect; // because there is no way to get actual screen size itself
	public Camera gameCamera;
	
	[Header("Dynamic World")]
	public Transform background;
	public Transform staticGroup;
	public Transform dynamicGroup;
	public Transform obstaclesGroup;
	public Transform coinsGroup;

	[Header("Coin Spawn")]
	public GameObject coinPrefab;
	/// <summary>
	/// Added to the world y of a platform's top edge when placing coins on that platform.
	/// </summary>
	public float coinPlatformYOffset;
	
	[Header("Landscapes")]
	public GameObject[] landscapePrefabs;
	
	[Header("Sub Systems")]
	public PlatformManager platformManager;
	public BallController ball;
	public GameMusic gameMusic;
	
	private bool isMoving;
	/// <summary>
	/// Holds the previous close-platforms report, so slow motion fires only on the first true in a
	/// run of true reports; a false report re-arms it.
	/// </summary>
	private bool isSlowMoForbidden;

	private float targetMoveSpeed;
	private float moveSpeed;
	/// <summary>
	/// Set on the first positive world move of a level, so the jumper and the start tutorial start
	/// once; InitLevel clears it.
	/// </summary>
	private bool worldMoved;

	/// <summary>
	/// Filled by LandscapeView.Init through an out parameter; it may be null, hence the
	/// null-conditional call.
	/// </summary>
	private Action<float> MoveLandscape;

	private Space space;
	
	private void Update()
	{
		if (isMoving)
		{
			targetMoveSpeed = gameMusic.Speed;
			// No smoothing: the speed copies the music speed every frame.
			moveSpeed = targetMoveSpeed;
		
			float stabMoveX = gameMusic.StabilizationRate * moveSpeed * Time.deltaTime;
			// The ball turns the stabilised step into worldMoveX, the distance the world must
			// shift this frame.
			ball.MoveX(stabMoveX, space.ZeroPlatformBeatX, out float worldMoveX);
			gameMusic.CheckWorldDelta(worldMoveX);
			
			// A zero or negative shift leaves the world, the landscape and the platforms
			// untouched.
			if (worldMoveX > 0)
			{
				space.MoveAll(worldMoveX);
				
				dynamicGroup.position += Vector3.right * worldMoveX;
				// Runs after MoveAll, so the erase edge is the already shifted left screen x.
				platformManager.EraseLeft(space.LeftScreenPositionX);
				
				MoveLandscape?.Invoke(worldMoveX);

				if (!worldMoved)
				{
					worldMoved = true;
					BallController.Jumper.Enable();
					CallStartTutorial();
				}
			}

			// Ticks every moving frame, even when the world did not shift.
			BallController.Jumper.Update();
		}
		else moveSpeed = 0;
	}

	public void InitLevel()
	{
		// Rebuilt per level, so screen points start again from the camera view.
		space = Space.Init(refCanvasRect.rect, gameCamera);

		// ToList takes a snapshot, so destroying children does not alter the sequence being
		// walked.
		background.Cast<Transform>().ToList().ForEach(child => Destroy(child.gameObject));
		// The edges are passed as lambdas, so the landscape always reads the current shifted
		// edges.
		Instantiate(landscapePrefabs[UnityEngine.Random.Range(0, landscapePrefabs.Length)], background)
			.GetComponent<LandscapeView>()
			.Init(space.ScreenCenter, space.ScreenSize, 
				() => space.ScreenLeftX, () => space.ScreenRightX, out MoveLandscape);
		
		platformManager.ResetMap();
		
		staticGroup.position = new Vector3(space.ZeroPlatformStartX, 0f);
		
		platformManager.DrawZeroPlatform(
			space.GetPlatformLevel(0f), space.ZeroPlatformStartX, space.ZeroPlatformBeatX,
			out float firstLevelHeight);
		
		// Ball collisions go to the platform manager together with the music's current beat
		// distance.
		ball.Init(new Vector3(space.BallStartX, firstLevelHeight),
			(pos, nextBottomPos, col) => platformManager.TestBall(pos, nextBottomPos, col, gameMusic.OneBeatDistance),
			 () => targetMoveSpeed,
			() => gameMusic.TimeLeft,
			CallFallTutorial,
			areThereClosePlatforms =>
			{
				if (areThereClosePlatforms)
				{
					CallAutoJumpTutorial();
					// Slow motion needs both the level flag and a previous report that was not
					// also true.
					if (!isSlowMoForbidden && LevelsData.CurrentConfig.needAutoJumpSlow)
						gameMusic.SlowMo(0.5f, 0.25f, DG.Tweening.Ease.OutQuad, 0.75f, DG.Tweening.Ease.InQuad);
				}

				isSlowMoForbidden = areThereClosePlatforms;
			},
			OnGoodJump,
			isWin =>
			{
				// Stopping first means Update does no more moving once game over is reported.
				isMoving = false;
				OnGameOver(isWin);
			});
		
		// For each beat x the music reports, a platform is drawn at a random height between the
		// low and high levels.
		gameMusic.InitLevel(space.ZeroPlatformBeatX, beatX => 
			platformManager.DrawNextPlatform(space.GetPlatformLevelRandom(), beatX));

		PlatformManager.PlatformOperator platformOperator = platformManager.GetPlatformOperator(() => gameMusic.OneBeatDistance);
		obstaclesGroup.Cast<Transform>().ToList().ForEach(child => Destroy(child.gameObject));

		Obstacle.SpawnAll(obstaclesGroup, platformOperator);
		
		SpawnCoins(platformOperator);
		
		// The level stays frozen until StartLevel sets isMoving.
		isMoving = false;
		worldMoved = false;
	}

	/// <summary>
	/// Clears old coins and splits a random total between platform tops and gaps. Coins go to
	/// distinct random platforms, and the rest go to gaps, weighted toward the widest. Each coin is
	/// registered with a platform through the operator.
	/// </summary>
	private void SpawnCoins(PlatformManager.PlatformOperator platformOperator)
	{
		coinsGroup.Cast<Transform>().ToList().ForEach(child => Destroy(child.gameObject));
        
		LevelConfig.CoinsConfig coinsConfig = LevelsData.CurrentConfig.coinsConfig;
		
		// Platforms
		List<BoundsInt> platforms = platformOperator.ActivePlatformBounds().Skip(1).ToList();
		int platformsAmount = platforms.Count; // number of platforms
		
		// Space between platforms
		IEnumerable<(BoundsInt current, BoundsInt next)> spaceBetweenPlatforms = platforms.Take(platforms.Count() - 1).Zip(
			platforms.Skip(1), (current, next) => (current, next)); // collection of pairs: current platform and next one
		
		// Total amount of coins
		int amountTotal = coinsConfig.RandomAmount;

		// Amount of coins on the platforms
		int amountOnPT = Mathf.Min((int) (amountTotal * (coinsConfig.percentOnPlatforms / 100f)), platformsAmount);
		
		// Amount of coins between the platforms
		int amountOnBT = amountTotal - amountOnPT;

		// Random-ordered indexes of platform that may get coins on it
		int[] platformsAvailable = platforms.Select((_, i) => i).OrderBy(x => UnityEngine.Random.value).Take(amountOnPT).ToArray();

		// What platforms have the most distance between them? Let's spawn more coins between them
		List<(float delta, int index)> mostSpaceBetweenPlatforms = spaceBetweenPlatforms.Select((pair, i) => (delta: pair.next.center.x 
			- pair.current.center.x, i)).OrderByDescending(x => x.delta).ToList(); // the bigger delta, the more coins will spawn between them
		
		// Coins amount between different platforms
		int[] amountBetweenPlatforms = new int[platformsAmount];

		// Each coin goes to the widest gap, and that gap's delta is then halved. Example: gaps 8
		// and 3 with 3 coins give 8→4 (gap 0), 4→2 (gap 0), 3→1.5 (gap 1), so gap 0 gets 2 and gap
		// 1 gets 1.
		for (int i = 0; i < amountOnBT; i++)
		{
			mostSpaceBetweenPlatforms[0] = (mostSpaceBetweenPlatforms[0].delta / 2, mostSpaceBetweenPlatforms[0].index);
			// Gap index i lies between platforms i and i+1.
			amountBetweenPlatforms[mostSpaceBetweenPlatforms[0].index]++;

			mostSpaceBetweenPlatforms = mostSpaceBetweenPlatforms.OrderByDescending(x => x.delta).ToList();
		}
		
		for (int i = 0; i < amountOnPT; i++) // i is an index of platforms in array "platforms"
		{
			GameObject coinGameObj = Instantiate(coinPrefab, coinsGroup);
			
			BoundsInt platform = platforms[platformsAvailable[i]];
			
			Vector3 platT_PointL = platformOperator.CellToWorld(new Vector3Int(platform.min.x,
				platform.max.y, 0));
			Vector3 platT_PointR = platformOperator.CellToWorld(new Vector3Int(platform.max.x,
				platform.max.y, 0));
			// Midpoint of the platform's top edge.
			float posX = Mathf.Lerp(platT_PointL.x, platT_PointR.x, 0.5f);
			float posY = platT_PointL.y + coinPlatformYOffset;
			
			coinGameObj.transform.position = new Vector3(posX, posY);
			platformOperator.RegisterObject(platform, coinGameObj);
		}
		
		for (int i = 0; i < (platformsAmount - 1); i++) // current platform
		{
			for (int j = 0; j < amountBetweenPlatforms[i]; j++)
			{
				GameObject coinGameObj = Instantiate(coinPrefab, coinsGroup);
				
				BoundsInt platformCurrent = platforms[i];
				BoundsInt platformNext = platforms[i + 1];			

				// Only x is used, so cell y is 0.
				Vector3 platT_PointL = platformOperator.CellToWorld(new Vector3Int(platformCurrent.max.x, 
					0, 0));
				Vector3 platT_PointR = platformOperator.CellToWorld(new Vector3Int(platformNext.min.x,
					0, 0));
				// Spaces coins evenly inside the gap; for 3 coins coeffX is 0.25, 0.5 and 0.75,
				// never touching either platform.
				float coeffX = (float) (j + 1) / (amountBetweenPlatforms[i] + 1);
				float posX = Mathf.Lerp(platT_PointL.x, platT_PointR.x, coeffX);
				
				float posY0 = Mathf.Lerp(Obstacle.LOWEST_FLY_LEVEL, Obstacle.HIGHEST_FLY_LEVEL, 0.35f);
				float posY1 = Mathf.Lerp(Obstacle.LOWEST_FLY_LEVEL, Obstacle.HIGHEST_FLY_LEVEL, 1f);
				// Height rises across the gap, from 35 percent of the fly band to its top.
				float posY = Mathf.Lerp(posY0, posY1, coeffX);
				coinGameObj.transform.position = new Vector3(posX, posY);
				
				// Gap coins belong to the platform after the gap.
				platformOperator.RegisterObject(platformNext, coinGameObj);
			}
		}
	}

	public void StartLevel()
	{
		// Call after InitLevel; Update moves nothing before that.
		isMoving = true;
	}

	/// <summary>
	/// Hooks set by the owner; the ball invokes the fall, good jump and game over ones through
	/// InitLevel's wiring.
	/// </summary>
	public Action CallStartTutorial;
	public Action CallFallTutorial;
	public Action CallAutoJumpTutorial;
	public Action OnGoodJump;
	public Action<bool> OnGameOver;

	/// <summary>
	/// Keys of Space's x levels, all shifted by MoveAll.
	/// </summary>
	private enum LevelsX
	{
		ZeroPlatformStart,
		ZeroPlatformBeat,
		BallStart
	}

	/// <summary>
	/// Keys of the platform height range; these do not scroll.
	/// </summary>
	private enum LevelsY
	{
		PlatformLow,
		PlatformHigh
	}

	private enum PointAlias
	{
		LeftTop,
		LeftBottom,
		LeftCenter,
		
		RightTop,
		RightBottom,
		RightCenter,

		MiddleCenter
	}

	
	
	// Coordinator (Space) ====================================================
	private class Space
	{
		/// <summary>
		/// Named world points of the visible screen; MoveAll shifts them right as the world
		/// scrolls.
		/// </summary>
		private Dictionary<PointAlias, Vector3> points;
		private List<PointAlias> pointKeys;

		private Dictionary<LevelsX, float> x;
		private List<LevelsX> xKeys;

		private Dictionary<LevelsY, float> y;

		/// <summary>
		/// Width comes from the camera's world height times the canvas aspect; for example, height
		/// 10 on a 1080×1920 canvas gives DeltaX = 10 / 1920 × 1080 = 5.625. Left points are the
		/// right edge minus DeltaX.
		/// </summary>
		public static Space Init(Rect rect, Camera camera)
		{
			Vector3 rightTop = camera.ViewportToWorldPoint(new Vector3(1f, 1f)).XY();
			Vector3 rightBottom = camera.ViewportToWorldPoint(new Vector3(1f, 0f)).XY();
			
			Space space = new Space();

			float DeltaY = rightTop.y - rightBottom.y;
			float DeltaX = DeltaY / rect.height * rect.width;
			
			space.points = new Dictionary<PointAlias, Vector3>()
			{
				{PointAlias.LeftTop, rightTop + new Vector3(-DeltaX, 0)},
				{PointAlias.LeftBottom, rightTop + new Vector3(-DeltaX, -DeltaY)},
				{PointAlias.LeftCenter, rightTop + new Vector3(-DeltaX, -DeltaY / 2)},
				
				{PointAlias.RightTop, rightTop},
				{PointAlias.RightBottom, rightBottom},
				{PointAlias.RightCenter, rightTop + new Vector3(0, -DeltaY / 2)},
				
				{PointAlias.MiddleCenter, rightTop + new Vector3(-DeltaX / 2, -DeltaY / 2)}
			};
			// Iterating this list lets MoveAll update dictionary values without enumerating the
			// dictionary itself.
			space.pointKeys = space.points.Keys.ToList();
			
			// Fractions of screen width from the left edge: zero platform at 5%, ball at 15%,
			// zero-platform beat at 35%.
			space.x = new Dictionary<LevelsX, float>()
			{
				{LevelsX.ZeroPlatformStart, space.points[PointAlias.LeftCenter].x + 0.05f * DeltaX},
				{LevelsX.ZeroPlatformBeat, space.points[PointAlias.LeftCenter].x + 0.35f * DeltaX},
				{LevelsX.BallStart, space.points[PointAlias.LeftCenter].x + 0.15f * DeltaX}
			};
			space.xKeys = space.x.Keys.ToList();
			
			// Platform heights range from 25% to 35% of screen height above the bottom.
			space.y = new Dictionary<LevelsY, float>()
			{
				{LevelsY.PlatformLow, space.points[PointAlias.LeftBottom].y + 0.25f * DeltaY},
				{LevelsY.PlatformHigh, space.points[PointAlias.LeftBottom].y + 0.35f * DeltaY}
			};

			camera.transform.position = camera.transform.position.Z(space.points[PointAlias.MiddleCenter]);
			
			return space;
		}

		public IEnumerable<(string, Vector3)> GizmoPoints => points.Select(p => (p.Key.ToString(), p.Value));
		public IEnumerable<float> GizmoLevelsX => x.Values;
		public IEnumerable<float> GizmoLevelsY => y.Values;

		public float LeftScreenPositionX => points[PointAlias.LeftCenter].x;

		public Vector2 ScreenCenter => points[PointAlias.MiddleCenter];
		public Vector2 ScreenSize => new Vector2(
			points[PointAlias.RightCenter].x - points[PointAlias.LeftCenter].x,
			points[PointAlias.RightTop].y - points[PointAlias.RightBottom].y);
		
		public float ScreenLeftX => points[PointAlias.LeftCenter].x;
		public float ScreenRightX => points[PointAlias.RightCenter].x;

		public float ZeroPlatformStartX => x[LevelsX.ZeroPlatformStart];
		public float ZeroPlatformBeatX => x[LevelsX.ZeroPlatformBeat];
		public float BallStartX => x[LevelsX.BallStart];
		
		/// <summary>
		/// Example: 0 gives the low level, 1 the high level, and 0.5 the midpoint.
		/// </summary>
		public float GetPlatformLevel(float height01) => Mathf.Lerp(y[LevelsY.PlatformLow], 
			y[LevelsY.PlatformHigh], height01);
		public float GetPlatformLevelRandom() => GetPlatformLevel(UnityEngine.Random.value);

		/// <summary>
		/// Only x values move; y levels stay fixed because the world scrolls horizontally.
		/// </summary>
		public void MoveAll(float byX)
		{
			foreach (PointAlias pointKey in pointKeys)
				points[pointKey] += Vector3.right * byX;
			foreach (LevelsX xKey in xKeys) 
				x[xKey] += byX;
		}
	}
}
