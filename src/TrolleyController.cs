/*
 * Drives a trolley along a chain of rollercoaster nodes, moving the kinematic body by distance
 * along each node and trailing a wagon behind it through recently passed nodes. When the chain
 * runs out, the body turns physical and flies off with its last frame's motion. A run fails after
 * more than three seconds in flight or a fall below -10 in height, and succeeds on touching an end
 * station while still on track. AttachToNode places it at a node's start, and Launch then starts
 * the motion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrolleyController : MonoBehaviour {
	public TrolleyCameraController CameraPrefab;
	[SerializeField] private Transform Wagon;
	public Rigidbody Body;
	private TrolleyCameraController camera;
	private bool isLaunched;
	private bool isFinished;
	private RollercoasterNode node;
	private float posInNode;
	private Vector3 velocity;
	private float firstTimeInFlightMode;

	private float acceleration = 1;
	private float speed = 1;

	public float WagonOffset = 2.5f;
	public float SpeedCoef = 1;

	/// <summary>
	/// The last passed nodes, at most ten, used to place the wagon on earlier nodes.
	/// </summary>
	private LinkedList<RollercoasterNode> lastNodes = new LinkedList<RollercoasterNode>();

	public event Action OnFailed;
	public event Action OnSucceed;
	public event Action<GameObject> OnStarCollected;

	void Awake() {
		isLaunched = false;
		isFinished = false;
		Body.isKinematic = true;
	}

	public TrolleyCameraController GetCamera() {
		if (camera == null) {
			camera = Instantiate(CameraPrefab.gameObject).GetComponent<TrolleyCameraController>();
			camera.SetTargetTransform(transform);
		}
		return camera;
	}
	
	void Update() {
		if (isLaunched && node != null) {
			if (!node.IsFinalNode) {
				// Slope drives speed: forward.y of -0.5 gives +0.6 per second, and a flat track (y
				// 0) slows it slightly because of the 0.1 bias.
				acceleration = -1 * (Body.transform.forward.y - 0.1f) * Time.deltaTime;
				speed = Mathf.Clamp(speed + acceleration, 0.3f, 4);
			} else {
				// On the final node speed moves 20% of the way toward 0.1 each frame.
				speed = Mathf.Lerp(speed, .1f, .2f);
			}
			
			posInNode += 15 * SpeedCoef * speed * Time.deltaTime;
			// The leftover distance carries into the next node, and at most one node is advanced
			// per frame.
			if (posInNode > node.GetLength()) {
				posInNode = posInNode - node.GetLength();
				node = node.GetNextNode();
				lastNodes.AddLast(node);

				if (lastNodes.Count > 10) {
					lastNodes.RemoveFirst();
				}
			}
			if (node != null) {
				// Per-frame displacement, kept so SetFlightMode can turn it into a launch
				// velocity.
				velocity = (node.GetPositionAt(posInNode) - Body.position);
				Body.transform.position = node.GetPositionAt(posInNode);
				Body.transform.rotation = node.GetRotationAt(posInNode);


				if (Wagon != null) {


					// Walks back through earlier nodes, adding their lengths until the offset is
					// non-negative. Example: 1 unit into a node with WagonOffset 2.5 gives -1.5; a
					// previous node of length 6 moves it to 4.5 on that node.
					float offset = posInNode - WagonOffset;

					LinkedListNode<RollercoasterNode> currentNode = lastNodes.Last;
					while (offset < 0 && currentNode != null) {
						currentNode = currentNode.Previous;

						if (currentNode != null) {
							offset += currentNode.Value.GetLength();
						} else {
							break;
						}
					}
					if (currentNode != null) {
						Wagon.position = currentNode.Value.GetPositionAt(offset);
						Wagon.rotation = currentNode.Value.GetRotationAt(offset);
					} else {

						// No earlier node is on record, so the wagon sits a fixed distance back
						// along world z.
						Wagon.position = Body.transform.position + new Vector3(0, 0, -WagonOffset);
						Wagon.rotation = Body.transform.rotation;

					}
				}
			} else {
				if (isFinished) {
					return;
				}
				SetFlightMode();
			}
		} else {
			if (node == null && !isFinished) {
				SetFlightMode();
			}
		}

		if (!isFinished) {
			// The greater-than-1 test skips the zero that marks no flight in progress.
			bool isStillInFlightMode = firstTimeInFlightMode > 1 && Time.time - firstTimeInFlightMode > 3;
			if (isStillInFlightMode || transform.position.y < -10) {
				firstTimeInFlightMode = 0;
				isLaunched = false;
				if (OnFailed != null) OnFailed();
			}
		}

	}

	void SetFlightMode() {
		// Only the first call switches to physics; later calls do nothing while the body stays
		// non-kinematic.
		if (Body.isKinematic) {
			Body.isKinematic = false;
			// Scales per-frame displacement by 50 and adds a downward push.
			Body.velocity = velocity * 50 + new Vector3(0, -5, 0);
			Body.angularVelocity = new Vector3(0f, UnityEngine.Random.Range(-30, 30), 0f);

			firstTimeInFlightMode = Time.time;
		}
	}

	public void AttachToNode(RollercoasterNode node, bool isFinished = false) {
		this.node = node;
		this.isFinished = isFinished;

		posInNode = 0;

		Body.transform.position = node.GetPositionAt(posInNode);
		Body.transform.rotation = node.GetRotationAt(posInNode);
		if (Wagon != null) {

			Wagon.position = Body.transform.position + new Vector3(0, 0, -WagonOffset);
			Wagon.rotation = Body.transform.rotation;
		}
		Body.isKinematic = true;
		Body.velocity = Vector3.zero;
		Body.angularVelocity = Vector3.zero;

		// Restarts the history at this node so the wagon never trails into a previous run.
		lastNodes.Clear();
		lastNodes.AddLast(node);

	}

	public void SetFinished(bool isFinished = false) {
		this.isFinished = isFinished;
	}

	public void Launch() {
		isLaunched = true;
		isFinished = false;

		speed = 1;
		acceleration = 0;
	}


	void OnTriggerEnter(Collider other) {
		if (!isFinished) {
			// Reaching the end station only counts while on track and not already finished.
			if (node != null && other.gameObject.CompareTag("EndStation")) {
				if (OnSucceed != null) OnSucceed();
			}	
		}

		// Stars are checked even after finishing, and the event fires only when Collect reports
		// success.
		if (other.gameObject.CompareTag("Star")) {
			bool collected = other.gameObject.GetComponent<StarController>().Collect();
			if (collected && OnStarCollected != null) OnStarCollected(other.gameObject);
		}
	}
}
