/*
 * Extends ScrollRect with page snapping. Each child of content is a target, and UpdateTargets
 * gives each a snap point. When snapable, LateUpdate skips the base behaviour and, while not
 * dragging, pulls content toward currentTarget, or toward the nearest target if there is none,
 * using a damped spring capped at maxSpeed. Drag events smooth the pointer delta into
 * swipeVelocity. At drag end, a swipe beyond the DPI-scaled threshold picks the next or previous
 * target.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectCustom : ScrollRect 
{
	[SerializeField] private bool snapable;
	public bool Snapable{ set{snapable = value;} get{return snapable;} }
	[SerializeField] private float swipeThreashold;
	/// <summary>
	/// Scaled from a 96 dpi baseline: swipeThreashold 20 on a 192 dpi screen gives 40.
	/// </summary>
	private float swipeThreasholdDPI;

	protected bool dragging = false;
	
	private TargetItem currentTarget;
	private TargetItem[] targets;
	private Vector2 snapSpeed;

	[SerializeField] private float distanceFactor=0.1f;
	[SerializeField] private float verocityFactor=0.2f;
	[SerializeField] private float maxSpeed=50;

	public Vector2 swipeVelocity = Vector2.zero;

	protected override void Start()
	{
		base.Start();

		SetSwipeThreshold();
	}

	private void SetSwipeThreshold(){

		swipeThreasholdDPI = swipeThreashold * ( Screen.dpi / 96 );
	}
	
	public override void OnBeginDrag(PointerEventData eventData){
		base.OnBeginDrag(eventData);

		dragging = true;
		swipeVelocity = Vector2.zero;
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
		
		// Exponential average; deltas of 10 then 20 after a reset give 5 then 12.5.
		swipeVelocity = ( swipeVelocity * 0.5f ) + ( eventData.delta * 0.5f );
	}
	
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);

		dragging = false;
		CheckSwipe( eventData );
	}

	class TargetItem
	{
		public RectTransform rect;
		public Vector2 point;
	}
	/// <summary>
	/// One buffer reused by GetLocalCorners on each refresh.
	/// </summary>
	private readonly Vector3[] containerCorners = new Vector3[4];

	
	public override void Rebuild(CanvasUpdate executing)
	{
		base.Rebuild(executing);
		// Targets are rebuilt here and in OnEnable so a changed child count gets new snap points.
		Initialize();
	}
	protected override void OnEnable()
	{
		base.OnEnable();
		Initialize();
	}
	protected override void LateUpdate() {
		if(!snapable){
			base.LateUpdate();
		} else {
			CustomLateUpdate();
		}
	}
	protected virtual void CustomLateUpdate()
	{
		if (!Application.isPlaying)
			return;

		if (!content)
			return;
		UpdateTargets();
		
		// Snap points are refreshed even while dragging, but no snapping force is applied until
		// the drag ends.
		if (!Snapable || dragging)
			return;
		
		if (horizontal)
			UpdateHorizontal();
		if (vertical)
			UpdateVertical();
	}
	
	private void Initialize()
	{
		targets = new TargetItem[content.childCount];
		for (var i = 0; i < targets.Length; i++)
		{
			targets[i] = new TargetItem();
			targets[i].rect = content.GetChild(i) as RectTransform;
		}
		UpdateTargets();
	}

	private void UpdateTargets()
	{
		content.GetLocalCorners(containerCorners);
		
		var currPoint = new Vector2();
		// The start point comes from the view size and content anchors, truncated to whole units,
		// and is then offset by the content's bottom-left corner.
		currPoint.x = (int)( -1 * viewRect.rect.width * content.anchorMin.x );
		currPoint.y = (int)( -1 * viewRect.rect.height * (1-content.anchorMax.y));
		var currPosition = currPoint - (Vector2)containerCorners[0];
		
		for (var i = 0; i < targets.Length; i++)
		{
			targets[i].point = currPosition;
			// Each later child lies one child size further negative on both axes; widths of 100
			// give x offsets 0, -100, -200.
			currPosition.x -= targets[i].rect.rect.width;
			currPosition.y -= targets[i].rect.rect.height;
		}
	}
	
	private void UpdateHorizontal()
	{
		// Only each target's x is used; y stays at the content's current y, so the distance search
		// below is in effect one-dimensional.
		var targetPoints = targets.Select(x => new Vector2(x.point.x, content.anchoredPosition.y)).ToArray();
		UpdatePosition( targetPoints, 0 );
	}
	private void UpdateVertical()
	{
		var targetPoints = targets.Select(x => new Vector2(content.anchoredPosition.x, x.point.y)).ToArray();
		UpdatePosition( targetPoints, 1 );
	}
	private void UpdatePosition( Vector2[] axisTargets, int axis ){
		var targetPosition = content.anchoredPosition;
		
		if (currentTarget != null)
		{
			// With a chosen target only this axis moves toward it; otherwise the nearest point
			// wins, keeping the first on ties.
			targetPosition[ axis ] = currentTarget.point[ axis ];
		}
		else
		{
			var minDistance = float.MaxValue;
			foreach (var target in axisTargets)
			{
				var distance = Vector2.Distance(target, content.anchoredPosition);
				if (distance < minDistance)
				{
					targetPosition = target;
					minDistance = distance;
				}
			}
		}

		var distanceValue = content.anchoredPosition[ axis ] - targetPosition[ axis ];
		var prevSpeed = snapSpeed[ axis ];
		// Spring step: d = 100 with speed 0 gives -10 (distanceFactor 0.1), and verocityFactor
		// damps the next step. The result is clamped to plus or minus maxSpeed.
		snapSpeed[axis] += ( -distanceFactor * distanceValue) - ( verocityFactor * prevSpeed );
		snapSpeed[axis] = Mathf.Clamp( snapSpeed[axis], -maxSpeed, maxSpeed );
		// The whole snapSpeed vector is applied, scaled so one unit of speed moves about one unit
		// per frame at 60 fps.
		content.anchoredPosition += snapSpeed * 60 * Time.deltaTime;
		
		if (Vector2.Distance(targetPosition, content.anchoredPosition) < 1)
		{
			// Clearing the target within 1 unit returns control to nearest-point snapping.
			currentTarget = null;
		}
	}
	private void CheckSwipe( PointerEventData eventData ){

		Debug.Log("CheckSwipe : "+swipeVelocity.ToString() + " threashold:" + swipeThreasholdDPI);
		if ( horizontal ){
			// A negative smoothed velocity selects NextTarget and a positive one PrevTarget;
			// values within the threshold leave currentTarget as it is.
			if( swipeVelocity[0] < -swipeThreasholdDPI ){
				NextTarget(0);
			} else 
			if( swipeVelocity[0] > swipeThreasholdDPI ){
				PrevTarget(0);
			}
		}
		if ( vertical ){
			
			if( swipeVelocity[1] < -swipeThreasholdDPI ){
				NextTarget(1);
			} else
			if( swipeVelocity[1] > swipeThreasholdDPI ){
				PrevTarget(1);
			}
		}
	}

	public void NextTarget( int axis ){
		
		float minDistance = float.MaxValue;
		foreach (var target in targets)
		{
			// Only points at or below the current position count, and those within 1 unit (the
			// current page) are skipped; if none remain, currentTarget is unchanged.
			if( target.point[ axis ] > content.anchoredPosition[ axis ]) continue;

			Vector2 testTargetPosition = content.anchoredPosition;
			testTargetPosition[ axis ] = target.point[ axis ];
			float distance = Vector2.Distance(testTargetPosition, content.anchoredPosition);
			if ( distance < 1 ) continue;
			if (distance < minDistance)
			{
				currentTarget = target;
				minDistance = distance;
			}
		}
	}
	public void PrevTarget( int axis ){
		
		float minDistance = float.MaxValue;
		foreach (var target in targets)
		{
			// Mirror of NextTarget: only points at or above the current position count.
			if( target.point[ axis ] < content.anchoredPosition[ axis ]) continue;
			
			Vector2 testTargetPosition = content.anchoredPosition;
			testTargetPosition[ axis ] = target.point[ axis ];
			float distance = Vector2.Distance(testTargetPosition, content.anchoredPosition);
			if ( distance < 1 ) continue;
			if (distance < minDistance)
			{
				currentTarget = target;
				minDistance = distance;
			}
		}
	}
	
	public void SetPage( int page, int axis ){

		var tempTargetPosition = content.anchoredPosition;
		// Jumps at once, with no spring; page must be a valid index into targets.
		tempTargetPosition[ axis ] = targets[ page ].point[ axis ];
		content.anchoredPosition = tempTargetPosition;
	}
	
	public int GetCurrentPageIndex( int axis ){

		var returnPageIndex = 0;
		var minDistance = float.MaxValue;
		// Picks the nearest point on the axis, keeping the lower index on ties; with no children
		// it returns 0.
		for ( var i=0;i<targets.Length;i++) {
			var target = targets[i];
			
			var tempTargetPosition = content.anchoredPosition;
			tempTargetPosition[ axis ] = target.point[ axis ];

			float distance = Vector2.Distance(tempTargetPosition, content.anchoredPosition);
			if (distance < minDistance)
			{
				returnPageIndex = i;
				minDistance = distance;
			}
		}

		return returnPageIndex;
	}
}
