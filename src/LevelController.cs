/*
 * Runs one rollercoaster puzzle level: the player appends track pieces after a start node, a
 * trolley rides the resulting chain, and results are written into the level's save info. Init
 * wires the game screen, the camera and a spawned trolley, whose fail, succeed and star events
 * come back to the handlers here. OnNodeCreate and OnRemoveLast grow and shrink the linked list of
 * nodes and count piece usage against the level's limits. When the tail meets the end node within
 * distance and angle tolerances, the level becomes connected, which locks edits and allows
 * completion. In-game editor levels skip stars, keep the end node hidden until SetEndStation snaps
 * it to the tail, and can be saved to the park.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Level data that Start shows when the scene runs without an existing game screen.
    /// </summary>
    public LevelInfo DummyLevelInfo;
    public RollercoasterNode StartNode;
    public RollercoasterNode EndNode;

    private LevelInfo levelInfo;
    private TrolleyController trolley;
    private GameScreenController gameScreen;
    private CameraController mainCamera;

    /// <summary>
    /// Track pieces in ride order, including pregenerated ones; the last entry is the tail that new
    /// pieces attach to.
    /// </summary>
    private readonly LinkedList<RollercoasterNode> nodes = new LinkedList<RollercoasterNode>();
    public LinkedList<RollercoasterNode> Nodes { get { return nodes; } }
    /// <summary>
    /// Star objects from the generator; a star's index here is its index in the saved StarCollected
    /// flags. Assigned only for levels that are not in-game editor levels.
    /// </summary>
    private List<GameObject> stars;
    [HideInInspector]
    public float LevelStartTime { get; private set; }
    /// <summary>
    /// Launch count since the last Init, reported with each play event.
    /// </summary>
    private int playedCount;
    /// <summary>
    /// Not cleared by Init, so the editor tip is shown at most once per controller instance.
    /// </summary>
    private bool isEditorTipShown;

    /// <summary>
    /// Recomputed every frame by Update; false while any placed node reports a collision.
    /// </summary>
    private bool CanPlaceNode { get; set; }
    /// <summary>
    /// Set only by OnLevelConnected for non-in-game-editor levels and cleared only by
    /// OnDestroyButton; while true, adding, removing and hinting are blocked.
    /// </summary>
    private bool IsLevelConnected { get; set; }

    void Start()
    {
        // When no game screen exists, one is created from resources and shown with the dummy
        // level, so the level can run on its own.
        var gameScreenController = FindObjectOfType<GameScreenController>();
        if (gameScreenController == null)
        {
            gameScreenController = Instantiate(Resources.Load<GameObject>("Screens/GameScreen")).GetComponent<GameScreenController>();
            gameScreenController.Show(DummyLevelInfo);
        }
    }

    /// <summary>
    /// Creates the camera lazily on first use. Init must call this before ConnectWithGameObjects,
    /// which reads the mainCamera field directly.
    /// </summary>
    private CameraController GetMainCamera()
    {
        if (mainCamera == null)
        {
            mainCamera = Instantiate(ServiceLocator.Instance.ResourceLoader.GetMainCameraPrefab().gameObject).GetComponent<CameraController>();
            mainCamera.Init(gameScreen);
        }
        return mainCamera;
    }

    public void Init(GameScreenController gameScreenController, LevelInfo levelInfo)
    {
        this.levelInfo = levelInfo;
        gameScreen = gameScreenController;
        levelInfo.Reset();
        LevelHintController.Reset();

        trolley = Instantiate(ServiceLocator.Instance.ResourceLoader.TrolleyPrefab).GetComponent<TrolleyController>();

        GetMainCamera().CenterCameraTo(new Transform[] { StartNode.transform, EndNode.transform });
        gameScreen.ConnectWithGameObjects(mainCamera, trolley);

        trolley.OnFailed += OnFailed;
        trolley.OnSucceed += OnSucceed;
        trolley.OnStarCollected += OnStarCollected;

        trolley.AttachToNode(StartNode);

        CanPlaceNode = true;
        if (!levelInfo.IsInGameEditorLevel)
        {
            stars = LevelGenerator.GenerateStars(levelInfo);
            // A near-zero saved end position counts as unset, so the end node keeps its scene
            // placement.
            if (levelInfo.EndNodePosition.magnitude > 0.1f)
            {
                EndNode.transform.root.eulerAngles = levelInfo.EndNodeRotation;
                EndNode.transform.root.position = levelInfo.EndNodePosition;
            }
        }
        else
        {
            EndNode.transform.root.gameObject.SetActive(false);
            GameAnalytics.Log("level_editor_start", "id", levelInfo.name);
        }

        LevelGenerator.GenerateBlocks(levelInfo);
        // Generated nodes are fed through OnNodeCreate, so they get the same linking, usage
        // counting and connection check as player pieces.
        LevelGenerator.GenerateNodes(levelInfo, OnNodeCreate);

        if (levelInfo.IsInGameEditorLevel)
        {
            // Runs after generation so the end station can snap to the tail of any generated
            // track.
            SetEndStation();
        }

        GameAnalytics.Log("level_start", "id", levelInfo.name);
        LevelStartTime = Time.time;
        playedCount = 0;

        if (levelInfo.IsInGameEditorLevel && !isEditorTipShown)
        {
            isEditorTipShown = true;
            ServiceLocator.Instance.PopupController.Show(Localizator.localized("in_game_editor"));
        }
    }

    void OnFailed()
    {
        gameScreen.OnTrolleyFails();

        // A failed ride puts the trolley back at the start; the placed track is kept.
        trolley.AttachToNode(StartNode);
        SoundController.Play("oops", filterDuplicate: true);
    }

    void OnSucceed()
    {
        if (!levelInfo.IsEditorLevel && !levelInfo.IsInGameEditorLevel)
        {
            // In normal levels a success before the track is connected is ignored, and the trolley
            // is not reset.
            if (!IsLevelConnected)
            {
                return;
            }
            levelInfo.GetSaveInfo().IsCompleted = true;
            var list = new List<string>();

            // Only player-placed ids are saved; pregenerated pieces are skipped.
            foreach (var node in nodes)
            {
                if (node.IsPregeneratedNode)
                {
                    continue;
                }
                list.Add(node.Id);
            }

            levelInfo.GetSaveInfo().Nodes = list.ToArray();

            // Links the tail to the end station so the trolley rides onto it. The list is
            // non-empty here, because connecting needs at least one node.
            nodes.Last.Value.SetNextNode(EndNode);

            trolley.SetFinished(true);

            gameScreen.OnSucceed(levelInfo.GetSaveInfo().StarsCount);
            GameAnalytics.Log("level_complete", "id", levelInfo.name, "stars", levelInfo.GetSaveInfo().StarsCount, "time", Mathf.RoundToInt(Time.time - LevelStartTime));
        }
        else
        {
            trolley.AttachToNode(StartNode);
        }
    }

    /// <summary>
    /// Rebuilds the collected-star flags, padding with false up to the collected star's index.
    /// Example: saved [true] and the star at index 3 gives [true,false,false,true] and StarsCount
    /// 2.
    /// </summary>
    void OnStarCollected(GameObject star)
    {
        var list = new List<bool>();
        var saveInfo = levelInfo.GetSaveInfo();
        if (saveInfo.StarCollected == null)
        {
            saveInfo.StarCollected = new bool[0];
        }
        for (int i = 0; i < saveInfo.StarCollected.Length; i++)
        {
            list.Add(saveInfo.StarCollected[i]);
        }

        for (int s = 0; s < stars.Count; s++)
        {
            if (object.ReferenceEquals(stars[s], star))
            {
                for (int j = list.Count; j <= s; j++)
                {
                    list.Add(false);
                }
                list[s] = true;
                break;
            }
        }

        int starsCount = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i])
                starsCount++;
        }

        saveInfo.StarsCount = starsCount;
        saveInfo.StarCollected = list.ToArray();

        SoundController.Play("star_collected", filterDuplicate: true);
    }

    void Update()
    {
        CanPlaceNode = true;
        foreach (var node in nodes)
        {
            if (node.IsCollided())
            {
                CanPlaceNode = false;
                break;
            }
        }
    }

    /// <summary>
    /// The given node is a template that gets cloned; created set to true suppresses the connect
    /// sound and analytics.
    /// </summary>
    public void OnNodeCreate(RollercoasterNode node, bool created = false)
    {
        if (IsLevelConnected)
        {
            return;
        }

        if (!CanPlaceNode)
        {
            gameScreen.ShowMessage(Dordevel.Localizator.localized("unable_to_create_node"), true);
            return;
        }

        Transform begin;
        if (nodes.Count > 0)
        {
            begin = nodes.Last.Value.GetEnd();
            // A piece of the same type as an unfinalized tail is ignored.
            if (node.IsSameType(nodes.Last.Value))
            {
                if (!nodes.Last.Value.IsFinalized)
                {
                    return;
                }
            }
        }
        else
        {
            begin = StartNode.GetEnd();
        }

        // Enforces per-type limits; a type not listed in levelInfo.Nodes is not counted or
        // limited.
        for (var i = 0; i < levelInfo.Nodes.Length; i++)
        {
            if (node.IsSameType(levelInfo.Nodes[i].Node))
            {
                if (levelInfo.Nodes[i].UsedCount >= levelInfo.Nodes[i].Count)
                {
                    return;
                }
                levelInfo.Nodes[i].UsedCount++;
                break;
            }
        }

        var nodeObject = Instantiate(node.gameObject);
        var nodeScript = nodeObject.GetComponent<RollercoasterNode>();
        // The new piece is linked after the current tail, or after StartNode when the list is
        // empty, before it is appended.
        if (nodes.Count > 0)
        {
            nodes.Last.Value.SetNextNode(nodeScript);
        }
        else
        {
            StartNode.SetNextNode(nodeScript);
        }
        nodes.AddLast(nodeScript);

        nodes.Last.Value.Init(begin);
        // The argument is true on every fifth node (counts 5, 10, 15...).
        nodes.Last.Value.Finalize(nodes.Count % 5 == 0);

        LevelGenerator.CheckNodeConnectedWithBlock(levelInfo, nodes);

        UpdateActiveNodes();

        if (!levelInfo.IsEditorLevel && !levelInfo.IsInGameEditorLevel)
        {
            // Connected when the tail end lies within 0.1 units of the end node's start (squared
            // distance under 0.01) and their rotations differ by less than 30 degrees.
            var position1 = nodes.Last.Value.GetPositionAt(nodes.Last.Value.GetLength());
            var position2 = EndNode.GetPositionAt(0);
            var isConnectedByPosition = (position1 - position2).sqrMagnitude < 0.01f;

            var rot1 = nodes.Last.Value.GetRotationAt(nodes.Last.Value.GetLength());
            var rot2 = EndNode.GetRotationAt(0);
            var isConnectedByRotation = Quaternion.Angle(rot1, rot2) < 30f;

            if (isConnectedByPosition && isConnectedByRotation)
            {
                OnLevelConnected(created);
            }
        }

        GetMainCamera().CenterCameraTo(new Transform[] { nodes.Last.Value.transform });

        if (LevelHintController.CheckAndResetHint(nodes))
        {
            gameScreen.ShowMessage(Dordevel.Localizator.localized("good"), true);
        }

        if (levelInfo.IsInGameEditorLevel)
        {
            EndNode.transform.root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In-game editor levels never lock; they only get the sound and analytics when created is
    /// false.
    /// </summary>
    private void OnLevelConnected(bool created)
    {
        if (!levelInfo.IsInGameEditorLevel)
        {
            IsLevelConnected = true;
            gameScreen.OnLevelConnected();

            DisableActiveNodes();
        }

        if (!created)
        {
            SoundController.Play("connected", filterDuplicate: true);
            GameAnalytics.Log("level_connected", "id", levelInfo.name, "time", Mathf.RoundToInt(Time.time - LevelStartTime));
        }
    }

    public void OnRemoveLast()
    {
        if (nodes.Count == 0)
        {
            return;
        }

        if (IsLevelConnected)
        {
            return;
        }

        // Pregenerated pieces at the tail are taken out of the list without being destroyed or
        // refunded. Then one player piece is removed. Example: [A, B, C(pre)] drops C from the
        // list and destroys B.
        while (nodes.Count > 0 && nodes.Last.Value.IsPregeneratedNode)
        {
            nodes.Last.Value.SetIsLast(false);
            nodes.RemoveLast();
        }

        if (nodes.Count == 0)
        {
            return;
        }

        for (var i = 0; i < levelInfo.Nodes.Length; i++)
        {
            if (levelInfo.Nodes[i].Node.IsSameType(nodes.Last.Value))
            {
                // Refunds one use of the removed piece's type, clamped to the range 0 to Count.
                levelInfo.Nodes[i].UsedCount = Mathf.Clamp(levelInfo.Nodes[i].UsedCount - 1, 0, levelInfo.Nodes[i].Count);
                break;
            }
        }

        Destroy(nodes.Last.Value.gameObject);
        nodes.RemoveLast();

        UpdateActiveNodes();

        if (nodes.Count > 0)
        {
            GetMainCamera().CenterCameraTo(new Transform[] { nodes.Last.Value.transform });
        }

        if (levelInfo.IsInGameEditorLevel)
        {
            EndNode.transform.root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys player pieces but leaves pregenerated ones in the scene, empties the list and
    /// unlocks connection so the track can be rebuilt.
    /// </summary>
    public void OnDestroyButton()
    {
        levelInfo.Reset();

        foreach (var node in nodes)
        {
            if (node.IsPregeneratedNode)
            {
                continue;
            }
            Destroy(node.gameObject);
        }
        nodes.Clear();
        IsLevelConnected = false;
        gameScreen.ResetControls();

        if (levelInfo.IsInGameEditorLevel)
        {
            EndNode.transform.root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Marks only the tail as last and rechecks supports after the chain changes.
    /// </summary>
    void UpdateActiveNodes()
    {
        foreach (var node in nodes)
        {
            node.SetIsLast(object.ReferenceEquals(node, nodes.Last.Value));
            node.CheckSupports();
        }
    }

    void DisableActiveNodes()
    {
        foreach (var node in nodes)
        {
            node.SetIsLast(false);
        }
    }

    public void OnPlay()
    {
        // The trolley is null until Init has run.
        if (trolley == null)
        {
            return;
        }

        trolley.Launch();
        // mainCamera was created by Init through GetMainCamera.
        mainCamera.AttachCameraTo(trolley.transform);
        playedCount++;

        GameAnalytics.Log("level_play", "id", levelInfo.name, "time", Mathf.RoundToInt(Time.time - LevelStartTime), "count", playedCount);
    }

    public bool CanMakeHint()
    {
        // Hints are offered only for levels that allow them and while the track is not yet
        // connected.
        return levelInfo != null && levelInfo.ShowHintButton && !IsLevelConnected && LevelHintController.CanMakeHint(levelInfo, nodes);
    }

    public void MakeHint()
    {
        LevelHintController.CreateHint(levelInfo, nodes, StartNode);
    }

    /// <summary>
    /// Snaps the end station onto the tail. Its root is rotated to the tail end's rotation combined
    /// with the local rotation of the station end's parent. It is then shifted so that its begin
    /// point lands on the tail end. The same tolerances decide a silent connection.
    /// </summary>
    public void SetEndStation()
    {
        if (levelInfo.IsInGameEditorLevel && nodes.Count > 0)
        {
            EndNode.transform.root.gameObject.SetActive(true);

            var rot = EndNode.GetEnd().parent.localRotation;
            EndNode.transform.root.rotation = nodes.Last.Value.GetEnd().rotation * rot;

            var diff = EndNode.GetBegin().position - EndNode.transform.root.position;
            EndNode.transform.root.position = nodes.Last.Value.GetEnd().position - diff;

            var position1 = nodes.Last.Value.GetPositionAt(nodes.Last.Value.GetLength());
            var position2 = EndNode.GetPositionAt(0);
            var isConnectedByPosition = (position1 - position2).sqrMagnitude < 0.01f;

            var rot1 = nodes.Last.Value.GetRotationAt(nodes.Last.Value.GetLength());
            var rot2 = EndNode.GetRotationAt(0);
            var isConnectedByRotation = Quaternion.Angle(rot1, rot2) < 30f;

            if (isConnectedByPosition && isConnectedByRotation)
            {
                OnLevelConnected(true);
            }

            DordevelLocator.getPlugin().ShowInterstitial();
        }
        else if (levelInfo.IsInGameEditorLevel)
        {
            // With no nodes placed, the editor's end station stays hidden.
            EndNode.transform.root.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses the existing created info when it has a title; otherwise a new one is titled from the
    /// park prefix plus a timestamp.
    /// </summary>
    public void SaveLevelToPark()
    {
        var created = new LevelInfo.LevelInfoCreated();
        if (levelInfo.CreatedInfo != null && !String.IsNullOrEmpty(levelInfo.CreatedInfo.Title))
        {
            created = levelInfo.CreatedInfo;
        }
        else
        {
            created.Title = levelInfo.ParkInfo.LevelCreatedTitle + Constants.Timestamp;
            created.ScneneName = levelInfo.SceneName;
        }

        var nodeList = new List<string>();
        // Unlike OnSucceed, every node id is saved, including pregenerated ones.
        foreach (var node in nodes)
        {
            nodeList.Add(node.Id);
        }

        created.Nodes = nodeList.ToArray();

        PlayerData.SaveLevel(created);
        // Cached park levels are reset so the new save shows up.
        levelInfo.ParkInfo.ResetCachedLevels();

        GameAnalytics.Log("level_editor_saved", "id", levelInfo.name, "nodesCount", nodeList.Count);
        ServiceLocator.Instance.PopupController.Show(Localizator.localized("saved"));
    }
}
