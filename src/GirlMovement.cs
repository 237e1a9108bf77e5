/*
 * Moves the object along a list of waypoints in straight stretches. InitMove supplies the points
 * and a mode and starts movement; Update then moves the transform every frame, and LateUpdate
 * re-aims the direction from the actual position at the current target every quarter second. On
 * coming within MIN_DISTANCE of a target, OnWaypointChange gets the new index; after the last
 * point OnMoveComplete fires and movement stops until InitMove is called again. The first stretch
 * starts at the current position, each later one at the previous waypoint.
 */
using UnityEngine;
public class GirlMovement : MonoBehaviour
{
	public delegate void MoveCompleteHandler();
	public delegate void WaypointChangeHandler(int number);
	public MoveCompleteHandler OnMoveComplete;
	public WaypointChangeHandler OnWaypointChange;	
	public float Speed = 3f;
	/// <summary>
	/// Seconds each stretch takes in MOVE_BY_TIME mode.
	/// </summary>
	public float Duration = 5f;
	#region Private fields
	private const int ZERO = 0;
	private const float TIME_TO_CHANGE_DIR = 0.25f;
	/// <summary>
	/// Arrival radius: closer than this to a target counts as reaching it.
	/// </summary>
	private const float MIN_DISTANCE = 0.09f;
	private const float TIME_UP_SPEED = 1f;
	private const float TIME_DOWN_SPEED = 2f;
	private Vector3[] waypoints;
	/// <summary>
	/// Тип перемещения
	/// </summary>
	private GirlMoveType moveType;
	private bool isStartMove;
	private float startTime;
	private Transform girlTrans;
	private float t;
	/// <summary>
	/// номер Waypoint
	/// </summary>
	private int currentWaypointNo;
	private bool isTimeGet;
	private bool isNewVector;
	private Vector3 end;
	private Vector3 start;
	private Vector3 heading;
	private float distance;
	private Vector3 direction;
	private float curSpeed;
	private float timeCurSpeed;
	private float timeToChangeDir;
	#endregion
	#region Methods
	// Use this for initialization
	void Start ()
	{
		Init ();
	}
	// Update is called once per frame
	void Update ()
	{
		MoveGirl ();
	}

	void LateUpdate()
	{
		CheckDirection();
	}

	/// <summary>
	/// Иницилизация данных
	/// </summary>
	/// <param name="_waypoints">Массив waypoints.</param>
	/// <param name="_moveType">Тип проигрывания.</param>
	public void InitMove(Vector3[] _waypoints, GirlMoveType _moveType)
	{
		isStartMove = false;
		isTimeGet = false;
		currentWaypointNo = 0;
		t = 0f;
		isNewVector = false;
		waypoints = _waypoints;
		moveType = _moveType;
		isStartMove = true;
		timeCurSpeed = ZERO;
	}

	private void MoveGirl()
	{		
		if (!isStartMove) 
		{
			return;
		}
		if (!isTimeGet) 
		{
			startTime = Time.time;
			isTimeGet = true;
		}
		switch (moveType) 
		{
		case GirlMoveType.MOVE_BY_TIME:
			// Time mode gives each stretch to the next waypoint Duration seconds: t is this frame's
			// share of the stretch's length.
			t = Time.deltaTime * Vector3.Distance(start, end) / Duration;
			MoveLogic ();
			break;
		case GirlMoveType.MOVE_BY_SPEED:
			if(currentWaypointNo >= ZERO && timeCurSpeed < 1f)
			{
				timeCurSpeed += Time.deltaTime * TIME_UP_SPEED;
				if(timeCurSpeed >= 1f)
				{
					timeCurSpeed = 1f;
				}
				curSpeed = Mathf.Lerp(ZERO, Speed, timeCurSpeed);
			}
			if(currentWaypointNo >= waypoints.Length - 1 && timeCurSpeed < 1f)
			{
				timeCurSpeed += Time.deltaTime * TIME_DOWN_SPEED;
				if (timeCurSpeed >= 1f)
				{
					timeCurSpeed = 1f;
				}
				curSpeed = Mathf.Lerp(Speed, ZERO, timeCurSpeed);
			}
			curSpeed = Speed;
			// In speed mode the step is Speed times the frame time: Speed 3 at 60 frames per
			// second moves 0.05 units per frame.
			t = Time.deltaTime * curSpeed;
			MoveLogic ();
			break;
		}		
	}

	private void Init()
	{		
		startTime = Time.time;
		girlTrans = transform;
		timeToChangeDir = TIME_TO_CHANGE_DIR;
	}

	private void MoveLogic()
	{
		//Girl is on waypoints (a new path has no target yet)
		if (isNewVector && Vector3.Distance (girlTrans.position, end) < MIN_DISTANCE) 
		{
			// move to next
			currentWaypointNo ++;
			if (OnWaypointChange != null) 
			{
				OnWaypointChange (currentWaypointNo);
			}
			//new point
			t = 0f;
			isNewVector = false;

			// Past the last point the state is reset and the method returns before translating, so
			// the object stays where it arrived.
			if (currentWaypointNo >= waypoints.Length) 
			{
				isStartMove = false;
				isTimeGet = false;
				currentWaypointNo = 0;
				curSpeed = 0f;

				if (OnMoveComplete != null) 
				{
					OnMoveComplete ();
				}
				return;
			}
		}
		//if we start with ZERO number and ZERO this Vector, and it is not the only one
		if(currentWaypointNo == ZERO && waypoints.Length > 1 && ZeroNumbDistanceIsZero())
		{
			currentWaypointNo ++;
		}
		// A new stretch computes its start, end and unit direction once; later frames reuse them
		// until arrival.
		if (!isNewVector) {
			isNewVector = true;
			if (currentWaypointNo == 0) 
			{
				start = new Vector3 (girlTrans.position.x,
					girlTrans.position.y,
					girlTrans.position.z);
			}
			else
			{
				start = new Vector3 (waypoints [currentWaypointNo - 1].x, 
					waypoints [currentWaypointNo - 1].y, 
					waypoints [currentWaypointNo - 1].z);
			}
			end = new Vector3(waypoints[currentWaypointNo].x, 
				waypoints[currentWaypointNo].y, 
				waypoints[currentWaypointNo].z);
			heading = end - start;
			distance = heading.magnitude;
			direction = heading / distance;
		}
		// A zero-length stretch makes the direction 0/0, which is NaN, so the move is skipped and
		// the arrival check ends the stretch instead.
		if(!float.IsNaN(direction.x)&&!float.IsNaN(direction.y)&&!float.IsNaN(direction.z))
		{
			girlTrans.Translate (direction * t);
		}
	}

	private void CheckDirection()
	{
		timeToChangeDir -= Time.deltaTime;
		if (timeToChangeDir <= 0)
		{
			// Aiming again from the current position corrects drift from the straight line; this
			// runs every 0.25 seconds even when no move is in progress.
			heading = end - girlTrans.position;
			distance = heading.magnitude;
			direction = heading / distance;
			timeToChangeDir = TIME_TO_CHANGE_DIR;
		}
	}

	/// <summary>
	/// Returns true within 0.01 of the current waypoint, and leaves start, end, heading and
	/// distance set from the current position as a side effect.
	/// </summary>
	private bool ZeroNumbDistanceIsZero()
	{
		bool isZero = false;
		start = new Vector3 (girlTrans.position.x, girlTrans.position.y, girlTrans.position.z);
		end = new Vector3(waypoints[currentWaypointNo].x, waypoints[currentWaypointNo].y, waypoints[currentWaypointNo].z);
		heading = end - start;
		distance = heading.magnitude;
		if(distance < 0.01f)
		{
			isZero = true;
		}
		return isZero;
	}
	#endregion
}
