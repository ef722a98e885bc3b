using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Tilemaps;

public class PlatformManager : MonoBehaviour
{
	public class PlatformOperator
	{
		public Func<IEnumerable<BoundsInt>> ActivePlatformBounds { get; private set; }
		public Action<Vector3Int, Vector3Int> DrawPlatformAtCells { get; private set; }
		public Func<Vector3, Vector3Int> WorldToCell { get; private set; }
		public Func<Vector3Int, Vector3> CellToWorld { get; private set; }
		public Func<float> OneBeatDistance { get; private set; }

		public Action<BoundsInt, GameObject> RegisterObject { get; private set; }


		public PlatformOperator(Tilemap tilemap,
			Func<IEnumerable<BoundsInt>> BoundsGetter,
			Action<Vector3Int, Vector3Int> Drawer,
			Func<float> OneBeatDistance,
			Action<BoundsInt, GameObject> ObjectLinker)
		{
			ActivePlatformBounds = BoundsGetter;
			DrawPlatformAtCells = Drawer;
			WorldToCell = tilemap.WorldToCell;
			CellToWorld = tilemap.CellToWorld;
			this.OneBeatDistance = OneBeatDistance;
			this.RegisterObject = ObjectLinker;
		}
	}

	[Header("Platform Space")]
	public Grid grid;
	public Tilemap tilemap;
	public Transform colliders;

	public float platformLengthMin;
	public float platformLengthMax;

	[Header("World Size Settings")]
	public float cellSize = 0.1f; //world scale, also world is i*0.1f with i - cell index, if grid.cellSize is 1


	Queue< (BoundsInt, Collider2D) > platforms;
	Dictionary< BoundsInt, List<GameObject> > linkedObjects;





	public PlatformOperator GetPlatformOperator(Func<float> OneBeatDistance)
	{
		return new PlatformOperator(tilemap,
			() => {
				return platforms.Select(p => p.Item1);
			},
			(left, right) => {
				// Platforms drawn through the operator are never queued, so EraseLeft never
				// removes them or their tiles.
				DrawPlatformAtCells(left, right, false);
			},
			OneBeatDistance,
			(bounds, @object) =>
			{
				// Objects are keyed by exact bounds; they are destroyed only if a queued platform
				// has equal bounds.
				if(linkedObjects.ContainsKey(bounds)) {
					linkedObjects[bounds].Add(@object);
				}
				else {
					linkedObjects.Add(bounds, new List<GameObject> { @object });
				}
			});
	}

	
	public void ResetMap()
	{
		// Scales the grid so one grid cell spans cellSize world units whatever grid.cellSize is.
		grid.transform.localScale = new Vector3( cellSize/grid.cellSize.x, cellSize/grid.cellSize.y );

		tilemap.ClearAllTiles();
		platforms = new Queue< (BoundsInt, Collider2D) >();
		linkedObjects = new Dictionary<BoundsInt, List<GameObject>>();
	}


	public void DrawZeroPlatform( float height, float leftX, float beatX, out float topY )
	{
		float semiWidth = UnityEngine.Random.Range( platformLengthMin, platformLengthMax ) / 2;

		// Only the cell's y is used, with x kept at zero by Y(), unlike the right cell.
		var left = tilemap.WorldToCell( new Vector3( leftX, height ) ).Y();
		var right = tilemap.WorldToCell( new Vector3( beatX + semiWidth, height ) );

		DrawPlatformAtCells( left, right );
		
		// The top is one cell above the bottom of the left cell's row.
		topY = tilemap.CellToWorld( left ).y + cellSize;
	}

	public void DrawNextPlatform( float height, float beatX )
	{
		float semiWidth = UnityEngine.Random.Range( platformLengthMin, platformLengthMax ) / 2;

		var left = tilemap.WorldToCell( new Vector3( beatX - semiWidth, height ) );
		var right = tilemap.WorldToCell( new Vector3( beatX + semiWidth, height ) );

		DrawPlatformAtCells( left, right );
	}

	void DrawPlatformAtCells( Vector3Int leftCell, Vector3Int rightCell, bool isTruePlatform = true )
	{
		var tileGroup = LevelsData.CurrentConfig.platformTiles;

		int leftX = leftCell.x;
		int rightX = rightCell.x;
		int y = leftCell.y;

		tilemap.SetTile( leftCell, tileGroup.GetTile( PlatformTileConfig.PlatformTileAlignment.Left ) );
		tilemap.SetTile( rightCell, tileGroup.GetTile( PlatformTileConfig.PlatformTileAlignment.Right ) );

		for(int x = leftX + 1; x < rightX; x++) {
			tilemap.SetTile( new Vector3Int( x, y, 0 ), tileGroup.GetTile( PlatformTileConfig.PlatformTileAlignment.Middle ) );
		}

		var box = new GameObject( "Platform Box", new Type[] { typeof(BoxCollider2D) } ).GetComponent< BoxCollider2D >();
		box.transform.SetParent( colliders );
		box.gameObject.layer = colliders.gameObject.layer;
		box.transform.localPosition = Vector3.zero;
		box.transform.localRotation = Quaternion.identity;
		box.transform.localScale = Vector3.one;

		var extent = tilemap.CellToLocal( rightCell + Vector3Int.right ) - tilemap.CellToLocal( leftCell );

		// Offset and size are in the colliders' local space, scaled by the grid's x scale; the box
		// sits one cell lower and is four cells taller than a single tile row, so its top is three
		// cells above the tile row's top.
		box.offset = (tilemap.CellToLocal( leftCell ) + extent/2) * grid.transform.localScale.x + (Vector3.down * cellSize);
		box.size = extent * grid.transform.localScale.x + (Vector3.up * 4 * cellSize);

		if(isTruePlatform) {
			// Bounds cover leftX through rightX inclusive with height one; EraseLeft and linked
			// objects use these bounds as the key.
			platforms.Enqueue( (new BoundsInt( new Vector3Int( leftX, y, 0 ), new Vector3Int( rightX - leftX + 1, 1, 1 ) ), box) );
		}
	}





	/// <summary>
	/// Убирает самую левую платформу, если её правый край вышел за левую границу. Левая граница задаётся координатой. Объекты, связанные с убранной платформой, тоже уничтожаются.
	/// </summary>
	public void EraseLeft( float eraseX )
	{
		var xLimitCell = tilemap.WorldToCell( new Vector3( eraseX, 0f ) ).x;

		if(platforms.Count > 0) {
			var left = platforms.Peek();
			// Only one platform is removed per call, and only the oldest; later ones wait for
			// further calls.
			if(left.Item1.xMax < xLimitCell) {
				var dequeued = platforms.Dequeue();

				// An array of nulls clears every tile in the block.
				tilemap.SetTilesBlock( dequeued.Item1, new Tile[dequeued.Item1.size.x*dequeued.Item1.size.y] );
				Destroy( dequeued.Item2.gameObject );

				if(linkedObjects.ContainsKey(dequeued.Item1)) {
					foreach(GameObject @object in linkedObjects[dequeued.Item1]) {
						Destroy(@object);
					}

					linkedObjects.Remove( dequeued.Item1 );
				}
			}
		}
	}





	/// <summary>
	/// Returns info about any contact between the circle collider and the platform. Uses approximate measurements. What returns:
	/// 1. isCrashing: some part of collider is under surface - true, else false;
	/// 2. closestSurfacePoint: ball lands in case it's true;
	/// 3. contactEccentricity: [-1; +1], where -1 and +1 are edges and 0 - middle;
	/// 4. isGroundBelow: something is beneath ball - true, else false.
	/// 5. jumpTargetDistance: distance to a platform under which there's no ground. Will be some (meaning is really further), if can't reach platform beneath, otherwise - null (actual distance close to null doesn't really defines actual distance - that's a magic number.
	/// </summary>
	public BallController.PlatformTest TestBall( Vector3 position, Vector3 nextBottomPosition, CircleCollider2D collider, float oneBeatDistance )
	{
		var result = new BallController.PlatformTest();
		// With no platforms, the default test result is returned.
		if(platforms == null || platforms.Count == 0) return result;

		var cell = tilemap.WorldToCell( position );

		var closestPlatform = (platforms.Peek(), Int32.MaxValue);

		// Only the three oldest queued platforms are compared; the queue is ordered by drawing, so
		// these are the ones nearest the left.
		var lookAtPlatforms = 3;
		foreach(var pp in platforms) {
			// Distance in cells to the nearer end of the platform; a cell inside the platform
			// still measures to an edge, not zero.
			int range = Mathf.Min( Mathf.Abs( cell.x - pp.Item1.xMin ), Mathf.Abs( cell.x - pp.Item1.xMax ) );
			if(range < closestPlatform.Item2) {
				closestPlatform.Item1 = pp;
				closestPlatform.Item2 = range;
			}

			lookAtPlatforms--;
			if(lookAtPlatforms == 0) break;
		}
		
		var current = closestPlatform.Item1;
		
		(BoundsInt, Collider2D)? forward = null;
		(BoundsInt, Collider2D)? far = null;
		(BoundsInt, Collider2D)? beyond = null;

		lookAtPlatforms = 2;
		// Collects up to two platforms starting right of current as forward and far, and the third
		// as beyond.
		foreach(var pp in platforms) {
			if(pp.Item1.xMin > current.Item1.xMin) {
				if(lookAtPlatforms == 0) {
					beyond = pp;
					break;
				}
				else {
					if(!forward.HasValue) forward = pp;
					far = pp;
					lookAtPlatforms--;
				}
			}
		}


		float currentLeft = tilemap.CellToWorld( current.Item1.min ).x;
		// max is already one past the right cell, so this is the right cell's right edge.
		float currentRight = tilemap.CellToWorld( current.Item1.max ).x;

		result.closestSurfacePoint = current.Item2.bounds.max.y;

		result.isCrashing = nextBottomPosition.y < current.Item2.bounds.max.y;
		result.isGroundBelow = currentLeft <= position.x && position.x <= currentRight;

		// Maps currentLeft to -1, the middle to 0 and currentRight to +1; for a platform from 0 to
		// 4, x = 3 gives 0.5.
		float eccentricity = (position.x - currentLeft) / ((currentRight - currentLeft)/2) - 1;
		result.contactEccentricity = Mathf.Clamp( eccentricity, -1, 1 );


		// lookAtPlatforms now counts how many of the two platforms after current were not found: 0
		// means both exist, 1 means only one does, 2 means none.
		switch( lookAtPlatforms ) {
			case 0:
				// The jump target is the far platform's left edge, capped at the forward
				// platform's right end plus twice the longest platform length.
				result.jumpTargetDistance = Mathf.Min( tilemap.CellToWorld( far.Value.Item1.min ).x, tilemap.CellToWorld( forward.Value.Item1.max ).x + 2*platformLengthMax ) - position.x;
				result.reviveTargetDistance = beyond.HasValue ? Mathf.Min( tilemap.CellToWorld( beyond.Value.Item1.min ).x, tilemap.CellToWorld( far.Value.Item1.max ).x + 2*platformLengthMax ) - position.x : null;
				break;
			case 1:
				// With only one platform ahead, far equals forward, and the distance is taken past
				// its max cell plus twice the longest platform length.
				result.jumpTargetDistance = tilemap.CellToWorld( far.Value.Item1.max ).x + 2*platformLengthMax - position.x;
				result.reviveTargetDistance = null;
				break;
			default:
				result.jumpTargetDistance = null;
				result.reviveTargetDistance = null;
				break;
		}

		



		if(forward.HasValue) {
			// Treats a gap as one beat when its ratio to the beat distance is nearer 1 than 2.5;
			// for a beat of 2, a gap of 3.4 (ratio 1.7) counts, 3.6 (ratio 1.8) does not.
			Func< float, float, bool > isOneBeat = (a, b) => Mathf.Abs( a/b - 1 ) <= Mathf.Abs( a/b - 2.5f );

			float currentForwardDistance = forward.Value.Item2.bounds.center.x - current.Item2.bounds.center.x;
			if(isOneBeat( currentForwardDistance, oneBeatDistance )) {
				result.holdJumpTargetDistance = forward.Value.Item2.bounds.center.x - position.x;
				result.forwardSurfacePoint = forward.Value.Item2.bounds.max.y;
			}
		}



		return result;
	}
}
