/*
 * A placeable rollercoaster track piece that measures its own path and gives a position and
 * rotation for any distance along it. The path runs from the node's own transform through the
 * children of WaypointsParent in order, or straight to EndPosition when there are none. GetLength
 * caches the segment lengths that both sampling methods read. While it is being placed, trigger
 * contacts with other nodes or the ground tint it with the wrong material, and a timer clears that
 * tint. Once finalized, it can drop a support under its midpoint if nothing else on the Node layer
 * lies below.
 */
using UnityEngine;

public class RollercoasterNode : MonoBehaviour, IRollercoasterNode {

	[SerializeField] private Material NormalMaterial;
	[SerializeField] private Material ActiveMaterial;
	[SerializeField] private Material WrongMaterial;
	[SerializeField] private SupportController SupportPrefab;

	private SupportController createdSupport;
	public string Id;
	
	[SerializeField] private Sprite Icon;
	[SerializeField] private Transform EndPosition;
	[SerializeField] private Transform WaypointsParent;

	private Transform nodeTransform;
	private RollercoasterNode nextNode;


	private float lastTimeCollided;
	private bool isCollided;
	private bool isLast;

	/// <summary>
	/// Minus one means not yet measured; once a positive value is stored it is reused, and nothing
	/// here clears it.
	/// </summary>
	private float cachedDistance = -1;
	private float[] cachedLengths;
	public bool IsFinalNode;
	public bool IsFinalized { get; private set; }
	public bool IsHintNode;
	public bool IsPregeneratedNode;

	public Transform GetBegin() {
		return GetTransform();
	}

	/// <summary>
	/// With waypoints, the last waypoint is the end, so EndPosition is used only by nodes without
	/// them.
	/// </summary>
	public Transform GetEnd() {
		if (WaypointsParent != null && WaypointsParent.childCount > 0) {
			return WaypointsParent.GetChild(WaypointsParent.childCount - 1);
		} else {
			return EndPosition;	
		}
	}

	/// <summary>
	/// Must run before GetRotationAt on waypoint nodes, because it is what fills cachedLengths.
	/// </summary>
	public float GetLength() {
		if (cachedDistance > 0) {
			return cachedDistance;
		}

		if (WaypointsParent != null && WaypointsParent.childCount > 0) {

			cachedLengths = new float[WaypointsParent.childCount];
			// Per-segment lengths are stored for GetPositionAt, and the total is their sum. Example:
			// segments 3 and 4 at right angles give total 7.
			float length = (WaypointsParent.GetChild(0).position - GetBegin().position).magnitude;
			cachedLengths[0] = length;
			for (int i = 1; i < WaypointsParent.childCount; i++) {
				cachedLengths[i] = (WaypointsParent.GetChild(i).position - WaypointsParent.GetChild(i - 1).position).magnitude;
				length += cachedLengths[i];
			}
			cachedDistance = length;
			return cachedDistance;
		}

		cachedDistance = (GetEnd().position - GetBegin().position).magnitude;
		return cachedDistance;
	}

	void Start() {
		InvokeRepeating("CheckAndResetUnableToStay", 0, .2f);
	}

	public void Init(Transform previousNodeEnd) {
		transform.position = previousNodeEnd.position;
		transform.rotation = previousNodeEnd.rotation;

		IsFinalized = false;
	}

	public void Finalize(bool withSupport = false) {
		IsFinalized = true;
		if (withSupport) {
			PlaceSupport();
		}
	}

	public Sprite GetIcon() {
		return Icon;
	}

	public Transform GetTransform() {
		// Caches the transform lookup on first use.
		return nodeTransform ?? (nodeTransform = transform);
	}

	public bool IsSameType(RollercoasterNode node) {
		return Id.Equals(node.Id);
	}

	/// <summary>
	/// Walks the cached segments until the one containing the offset, then lerps inside it.
	/// Example: lengths 3 and 4 with offset 5 skip the first segment, land in the second at t =
	/// (5-3)/4 = 0.5, halfway between waypoints 0 and 1.
	/// </summary>
	public Vector3 GetPositionAt(float offset) {
		if (WaypointsParent != null && WaypointsParent.childCount > 0) {
			GetLength();
			float currentLength = 0;
			for (int i = 0; i < cachedLengths.Length; i++) {
				if (offset <= currentLength + cachedLengths[i]) {
					if (i > 0) {
						return Vector3.Lerp(WaypointsParent.GetChild(i-1).position, WaypointsParent.GetChild(i).position, (offset - currentLength) / (cachedLengths[i]));
					} else {
						return Vector3.Lerp(GetBegin().position, WaypointsParent.GetChild(i).position, (offset - currentLength) / (cachedLengths[i]));
					}
				}

				currentLength += cachedLengths[i];
			}
		}
		
		// Reached with no waypoints, or with an offset past the total; Vector3.Lerp clamps t to 1,
		// so past the total this returns the end position.
		return Vector3.Lerp(GetBegin().position, GetEnd().position, offset/GetLength());
	}



	public Quaternion GetRotationAt(float offset) {

		// Same segment search as GetPositionAt, but it reads cachedLengths without calling
		// GetLength first.
		if (WaypointsParent != null && WaypointsParent.childCount > 0) {


			float length = 0;
			for (int i = 0; i < cachedLengths.Length; i++) {
				if (offset <= length + cachedLengths[i]) {
					if (i > 0) {
						return Quaternion.Lerp(WaypointsParent.GetChild(i-1).rotation, WaypointsParent.GetChild(i).rotation, (offset - length) / (cachedLengths[i]));
					} else {
						return Quaternion.Lerp(GetBegin().rotation, WaypointsParent.GetChild(i).rotation, (offset - length) / (cachedLengths[i]));
					}
				}

				length += cachedLengths[i];
			}
		}

		// Without waypoints the rotation turns smoothly from the start to the end orientation in
		// proportion to the offset.
		return Quaternion.Slerp(GetBegin().rotation, GetEnd().rotation, offset/GetLength());
	}


	public void SetNextNode(RollercoasterNode node) {
		nextNode = node;
	}

	public RollercoasterNode GetNextNode() {
		return nextNode;
	}

	/// <summary>
	/// The wrong material wins over everything; otherwise the last placed node shows the active
	/// material and the rest the normal one.
	/// </summary>
	public void SetUnableToPlaceState(bool unableToPlace) {

		
		isCollided = unableToPlace;
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++) {
			renderers[i].material = unableToPlace ? WrongMaterial : (isLast ? ActiveMaterial : NormalMaterial);
		}
	}

	/// <summary>
	/// Called every 0.2 seconds from Start; clears the wrong state once no trigger contact has been
	/// reported for more than 0.2 seconds.
	/// </summary>
	void CheckAndResetUnableToStay() {
		if (lastTimeCollided < Time.time - .2f) {
			SetUnableToPlaceState(false);
		}
	}

	/// <summary>
	/// Each frame of overlap with another node or the ground refreshes the timestamp that keeps the
	/// wrong tint on.
	/// </summary>
	private void OnTriggerStay(Collider other) {
		if (other.gameObject.CompareTag("node") || other.gameObject.CompareTag("Ground")) {
			lastTimeCollided = Time.time;
			SetUnableToPlaceState(true);
		}
	}

	public void SetIsLast(bool isLast) {
		this.isLast = isLast;
	}

	public bool IsCollided() {
		return isCollided;
	}

	public void CheckSupports() {
		if (createdSupport != null) {
			createdSupport.gameObject.SetActive(CanPlaceSupport());
		}
	}

	public void PlaceSupport() {
        
        if (SupportPrefab == null) {
            return;
        }
        // A node whose up vector points downward gets no support.
        if ( transform.up.y < 0 ) {
            return;
        }
		if (CanPlaceSupport()) {
			Vector3 position = GetPositionAt(GetLength()/2);
			createdSupport = Instantiate(SupportPrefab.gameObject).GetComponent<SupportController>();
            createdSupport.Place(position);
		}
	}

	/// <summary>
	/// Casts down up to 100 units from the path midpoint against the Node layer; a hit on any
	/// transform other than this node's own blocks the support.
	/// </summary>
	private bool CanPlaceSupport() {
		Vector3 position = GetPositionAt(GetLength()/2);

		int layerMask = LayerMask.GetMask("Node");
		RaycastHit[] hits = Physics.RaycastAll(position, Vector3.down, 100f, layerMask);
		for (int i = 0; i < hits.Length; i++) {
			RaycastHit hit = hits[i]; 
			if (hit.transform != transform) {
				return false;
			}
		}
		
		return true;

	}

	/// <summary>
	/// Called from OnDestroy too, so a removed node takes its support with it.
	/// </summary>
	public void DestroySupport() {
		if (createdSupport != null) {
			Destroy(createdSupport.gameObject);
		}
	}

	void OnDestroy() {
		DestroySupport();
	}
}
