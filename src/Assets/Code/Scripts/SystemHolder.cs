/*
 * Starts the program and drives every fixed tick of the game. Awake installs a log hook that ends
 * the process on any error, checks startup invariants, and picks a run mode from the arguments
 * after "--". Only the game mode keeps running. initGame loads settings, finds required scene
 * objects, builds the World, input, network and sync objects, and turns scene props into world
 * props. FixedUpdate then runs input, manual save and load, network switching, simulation, scene
 * sync, HUD and audio, and a rotating autosave, in that order.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using Topten.JsonKit;

public class SystemHolder : MonoBehaviour
{
	/// <summary>
	/// Set once in Awake. SoundEffectManager reaches the pool holder objects through it.
	/// </summary>
	public static SystemHolder instance;
	public Material[] pipeColors;
	public int colorIndex;
	public World world;
	public SystemSync syncer;
	private NetworkManager networkManager;
	public InputActionManager inputActionManager;
	/// <summary>
	/// Idle pooled audio sources sit under FreeList and playing ones under LiveList. Both objects
	/// are created in initGame.
	/// </summary>
	[HideInInspector] public GameObject freeListObject;
	[HideInInspector] public GameObject liveListObject;
	[HideInInspector] public FirstPersonController playerObject;
	[HideInInspector] public InteractionModeSelector interactionModeSelector;
	[HideInInspector] public GameHud hud;
	[HideInInspector] public SoundEffectManager soundEffectManager = new SoundEffectManager();
	[HideInInspector] public MusicManager musicManager;
	/// <summary>
	/// Stored in settings. After a load, the world player slot with this id decides where the local
	/// player is teleported.
	/// </summary>
	public NetUid playerId;

	/// <summary>
	/// The stopwatch starts at the end of initGame. lastAutosaveTimeMs marks the last autosave or
	/// load. autosaveSlot cycles from 0 to 4.
	/// </summary>
	private Stopwatch autosaveStopwatch = new Stopwatch();
	private long lastAutosaveTimeMs;
	private int autosaveSlot;

	private static string profileFolder
	{
		// Editor runs use their own folder, so editor and built-game settings and saves stay
		// apart.
		get { return Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.isEditor ? "PipeGameInEditor" : "PipeGame"); }
	}

	static string saveGameFolder
	{
		get { return Path.Join(profileFolder, "Saves"); }
	}

	static string settingsFilePath
	{
		get { return Path.Join(profileFolder, "settings.json"); }
	}

	void loadDefaultSettings()
	{
		playerId = new NetUid(Guid.NewGuid());
	}

	void loadSettings()
	{
		var settings = new Dictionary<string, object>();

		try
		{
			settings = Json.Parse<Dictionary<string, object>>(File.ReadAllText(settingsFilePath));
		}
		catch { }

		// A missing or unparseable file leaves the dictionary empty, so this lookup throws. The
		// catch then keeps the random id from loadDefaultSettings.
		try
		{
			playerId = new NetUid((string)settings["playerId"]);
		}
		catch { } 
	}

	void saveSettings()
	{
		var settings = new Dictionary<string, object>
		{
			{"playerId", playerId.ToString() },
		};

		Directory.CreateDirectory(profileFolder);
		File.WriteAllText(settingsFilePath, Json.Format(settings));
	}

	static object mutex = new object();
	static bool hasShownError = false;

    /// <summary>
    /// Runs on any thread. Exceptions, errors and asserts flush console output and call
    /// TerminateProcess with code 1, and other log types return at once. Its own Debug.Log calls
    /// are plain log messages, so they do not re-enter this path.
    /// </summary>
    static void logMessageReceivedThreadedCallback(string logEntry, string stackTrace, LogType logType)
    {
		if (logType != LogType.Exception && logType != LogType.Error && logType != LogType.Assert)
			return;

		lock(mutex)
		{
			Debug.Log("FATAL ERRROR");
			Debug.Log(logEntry+"\n"+stackTrace);
			System.Console.Out.Flush();
			System.Console.Error.Flush();
			NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 1u);
		}
	}

	void Awake()
	{
		SUtil.DebugAssert(instance == null, "");
		instance = this;

		hasShownError = false;
		// Registered before doAsserts and SystemInit, so a failure in either one also ends the
		// process.
		Application.logMessageReceivedThreaded += logMessageReceivedThreadedCallback;

        Debug.Log("SYSTEM HOLDER AWAKE");

		doAsserts();
		SystemInit.init();

		string runMode = "run_game";
		string[] runModeArguments = new string[0];

		// Example: with arguments [exe, "--", "run_tests", "a", "b"], i is 1, runMode is
		// "run_tests", and TakeLast(5 - 1 - 2 = 2) gives ["a", "b"]. With no "--", the mode stays
		// run_game.
		var cmdlineArgs = Environment.GetCommandLineArgs();

		for (int i = 0; i < cmdlineArgs.Length; i++)
			if (cmdlineArgs[i] == "--")
			{
				runMode = cmdlineArgs[i + 1]; // works because the last item in cmdline args is an empty string
				runModeArguments = cmdlineArgs.TakeLast(cmdlineArgs.Length - i - 2).ToArray();
				break;
			}

		// run_game returns and leaves the scene running. The other modes do their work inside
		// Awake and then terminate with code 0. An unknown mode throws, and the log hook turns
		// that into code 1.
		if (runMode == "run_game")
		{
			initGame();
			return;
		}
		else if (runMode == "run_tests")
		{
			Tests.testsMain(runModeArguments);
		}
		else if (runMode == "inspect_padding")
		{
			InspectPaddingMain.inspectPaddingMain(runModeArguments);
		}
		else { throw new Exception("bad args"); }

		Debug.Log("EXIT SUCCESS");
		NativeFuncs.TerminateProcess(NativeFuncs.GetCurrentProcess(), 0u);
	}

	void initGame()
	{
		Application.targetFrameRate = 60;
		// Defaults are set first and stored values are laid over them; then the merged result is
		// written back.
		loadDefaultSettings();
		loadSettings();
		saveSettings(); // resave, so if the settings file was missing an attribute that we have a default for, it will be set, and editable to the user

		Debug.Log("player id: "+ playerId.ToString());

		freeListObject = new GameObject();
		freeListObject.name = "FreeList";

		liveListObject = new GameObject();
		liveListObject.name = "LiveList";

		// Each of these objects must exist in the scene, because FixedUpdate calls them every tick
		// without null checks.
		playerObject = FindObjectOfType<FirstPersonController>();
		SUtil.ReleaseAssert(playerObject != null, "");

		interactionModeSelector = FindObjectOfType<InteractionModeSelector>();
		SUtil.ReleaseAssert(interactionModeSelector != null, "");

		hud = FindObjectOfType<GameHud>();
		SUtil.ReleaseAssert(hud != null, "");

		musicManager = FindObjectOfType<MusicManager>();
		SUtil.ReleaseAssert(musicManager != null, "");

		world = new World();
		inputActionManager = new InputActionManager();
		networkManager = new SingleplayerNetworkManager();

		syncer = new SystemSync(world);

		// Runs once, before the first FixedUpdate, so that scene props exist as world props.
		syncer.movePropsFromSceneToSystem(world);

		// kill server on app exit, if embedded.
		Application.exitCancellationToken.Register(() =>
		{
			// The lambda reads the field at exit, so it disposes whichever network manager is
			// current at that point.
			if (networkManager != null)
				networkManager.Dispose();
		});

		autosaveStopwatch.Start();
	}

	void FixedUpdate()
	{
		InputFixed.update();

		// save game
		if (InputFixed.GetKeyDown(KeyCode.Y))
		{
			// Y overwrites the single manual save, save.bin.
			Debug.Log("Saving to save file");
			Directory.CreateDirectory(saveGameFolder);
			File.WriteAllBytes(Path.Join(saveGameFolder, "save.bin"), world.save());
		}

		// load game
		if (InputFixed.GetKeyDown(KeyCode.U))
		{
			// U loads the newest file in the save folder by last write time, which may be save.bin
			// or any autosave. A missing or empty folder throws inside the try and leaves
			// lastSaveFile null.
			string lastSaveFile = null;

			try { 
				lastSaveFile = new DirectoryInfo(saveGameFolder)
					.GetFiles()
					.OrderByDescending(info => info.LastWriteTime)
					.First()
					.FullName;
			} catch (Exception) { }

			if (lastSaveFile != null)
			{
				Debug.Log("Loading save file " + lastSaveFile);
				var bytes = File.ReadAllBytes(lastSaveFile);
				world.load(bytes);

				// Searches the 32 player slots for this id. If no slot matches, the player is not
				// moved.
				for (int i = 0; i < 32; i++)
				{
					PlayerData p = world.data.players.get(i);
					if (p.id == playerId)
					{
						playerObject.teleport(p.position, p.rotation);
						break;
					}
				}

				// Restarts the interval, so the next autosave comes three minutes after the load.
				lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
			}
			else
			{
				Debug.Log("Cannot load save file, no saves available");
			}
			
		}

		if (InputFixed.GetKeyDown(KeyCode.H))
		{
			// H, J, K and L replace the network manager with a server, a client for one of two
			// fixed hosts, or singleplayer. The old manager is always disposed first.
			networkManager.Dispose(); networkManager = new Server();
		}
		if (InputFixed.GetKeyDown(KeyCode.J))
		{
			networkManager.Dispose(); networkManager = new Client("game-host.example");
		}
		if (InputFixed.GetKeyDown(KeyCode.K))
		{
			networkManager.Dispose(); networkManager = new Client("203.0.113.10");
		}
		if (InputFixed.GetKeyDown(KeyCode.L))
		{
			networkManager.Dispose(); networkManager = new SingleplayerNetworkManager();
		}

		// The network step exchanges input first. Queued actions are then applied, the world
		// steps, and the scene is synced to the new state.
		networkManager.update(world, inputActionManager);

		InputActionManager.apply(world, inputActionManager.inputActions);
		world.update();
		syncer.sync(world);

		playerObject.updateRaycast(); // must happen after sync so rendering world matches simulation world during raycast
		interactionModeSelector.doUpdate();

		hud.doUpdate();
		musicManager.doUpdate();

		soundEffectManager.doUpdate();

		if (autosaveStopwatch.ElapsedMilliseconds - lastAutosaveTimeMs > 180000) // 3 minutes
		{
			// Slots rotate: autosave0.bin to autosave4.bin are written in turn, so the sixth
			// autosave overwrites autosave0.bin and at most five autosaves exist.
			string saveFile = Path.Join(saveGameFolder, $"autosave{autosaveSlot}.bin");
			Debug.Log("Autosaving to "+saveFile);

			Directory.CreateDirectory(saveGameFolder);
			File.WriteAllBytes(saveFile, world.save());

			lastAutosaveTimeMs = autosaveStopwatch.ElapsedMilliseconds;
			autosaveSlot = (autosaveSlot + 1) % 5;
		}
	}

	unsafe void doAsserts()
	{
		// Requires fixedDeltaTime to be 1/60 s (about 0.0166667 s), giving 60 steps per second
		// within 0.001.
		SUtil.ReleaseAssert(Math.Abs(60f - (1 / Time.fixedDeltaTime)) < 0.001f, "");

		// Fixes the byte sizes of these structs, so a layout change fails at startup.
		SUtil.ReleaseAssertEqual(sizeof(PlayerData), 40);
		SUtil.ReleaseAssertEqual(sizeof(ClientToServerPacket), 200);

		SUtil.ReleaseAssert(true, ""); // just prevents the possibility of someone commenting every line and having the function accidentally end up orphaned
	}
}

/// <summary>
/// Holds three syncers built from the same World. sync runs them in a fixed order each tick, after
/// world.update.
/// </summary>
public class SystemSync
{
	public PropSyncer propSyncer;
	public PipeSyncer pipeSyncer;
	public OtherPlayerSyncer otherPlayerSyncer;

	public const float FADEOUT_DISTANCE = 1e16f;
	public const float FADEIN_DISTANCE = 1e16f;

	public SystemSync(World world)
	{
		propSyncer = new PropSyncer(world);
		pipeSyncer = new PipeSyncer(world);
		otherPlayerSyncer = new OtherPlayerSyncer(world);
	}

	public void sync(World world)
	{
		propSyncer.sync();
		pipeSyncer.sync();
		otherPlayerSyncer.sync();
	}

	// once
	public unsafe void movePropsFromSceneToSystem(World world)
	{
		var scenePropBehaviours = GameObject.FindObjectsOfType<PropBehaviour>();

		foreach (PropBehaviour scenePropBehaviour in scenePropBehaviours)
		{
			Prop* prop = world.get(world.props.allocate());
			prop->prototypeId = scenePropBehaviour.PropPrototypeId;
			prop->position = scenePropBehaviour.transform.position;
			prop->eulerRotation = scenePropBehaviour.transform.eulerAngles;

			// Must run before the switch, because the cases read the prop's nodes and connection
			// points.
			PropLogic.setupProp(world, prop);

			switch (prop->prototypeId)
			{
				case PropPrototypeId.TeleportPad:
					{
						TeleportPadBehavior teleportPadBehaviour = scenePropBehaviour.GetComponent<TeleportPadBehavior>();
						for (int i = 0; i < prop->nodeCount; i++)
						{
							Node* node = world.get(prop->getNode(i));
							for (int j = 0; j < node->connectionPointCount; j++)
							{
								ConnectionPoint * cp = world.get(node->getConnectionPoint(j));
								cp->setStaticItemType(world, teleportPadBehaviour.fluidRequired);
							}
						}
						prop->data.telepad.group = teleportPadBehaviour.group;
					}
					break;
				case PropPrototypeId.DoorDoubleTwinInput:
					{
						DoubleDoorTwinInputBehaviour inputBehaviour = scenePropBehaviour.GetComponent<DoubleDoorTwinInputBehaviour>();
						for (int i = 0; i < prop->nodeCount; i++)
						{
							Node* node = world.get(prop->getNode(i));
							// On each node, connection point 0 takes the first needed type and
							// connection point 1 takes the second.
							world.get(node->getConnectionPoint(0))->setStaticItemType(world, inputBehaviour.neededType);
							world.get(node->getConnectionPoint(1))->setStaticItemType(world, inputBehaviour.secondNeeded);
						}
						break;
					}
				case PropPrototypeId.DoorSingle:
				case PropPrototypeId.DoorDouble:
				case PropPrototypeId.DoorGarage:
					{
						InputDoorBehaviour inputBehaviour = scenePropBehaviour.GetComponent<InputDoorBehaviour>();
						for (int i = 0; i < prop->nodeCount; i++)
						{
							Node* node = world.get(prop->getNode(i));
							for (int j = 0; j < node->connectionPointCount; j++)
							{
								ConnectionPoint *cp = world.get(node->getConnectionPoint(j));
								cp->setStaticItemType(world, inputBehaviour.neededType);
							}
						}
					}
					break;

				case PropPrototypeId.SourceMulti:
					{
						SourceMultiBehaviour multi = scenePropBehaviour.GetComponent<SourceMultiBehaviour>();
						// Only the first node's connection points are set.
						Node* node = world.get(prop->getNode(0));
						for (int j = 0; j < node->connectionPointCount; j++)
						{
							ConnectionPoint* cp = world.get(node->getConnectionPoint(j));
							cp->setStaticItemType(world, multi.fluidType);
						}
						break;
					}
				case PropPrototypeId.ToolRack:
				case PropPrototypeId.OverheadLocker:
				case PropPrototypeId.OxyRack:
				case PropPrototypeId.LootablePanel:
				case PropPrototypeId.CanisterRack:
					{
						RefreshableLootBehavior lootBehavior = scenePropBehaviour.GetComponent<RefreshableLootBehavior>();
						prop->data.refreshable.maxAmount = lootBehavior.maxAmount;
						prop->data.refreshable.givenItem = lootBehavior.itemGiven;
						prop->data.refreshable.amountPerPull = lootBehavior.amountPerPull;
						// The prop starts full, with the stored amount equal to the maximum.
						prop->data.refreshable.storedAmount = lootBehavior.maxAmount;
					}
					break;
				case PropPrototypeId.CollectableGreenSlate:
				case PropPrototypeId.CollectableHackSpike:
				case PropPrototypeId.CollectableOverrideModule:
				case PropPrototypeId.CollectablePowerCell:
				case PropPrototypeId.CollectableStruct:
				case PropPrototypeId.CollectablePlasmaCell:
				case PropPrototypeId.CollectableComponent:
				case PropPrototypeId.CollectableGeneric:
					{
						CollectableItemBehavior collectableBehaviour = scenePropBehaviour.GetComponent<CollectableItemBehavior>();
						prop->data.collectable.givenItem = collectableBehaviour.givenItem;
						prop->data.collectable.amount = collectableBehaviour.amount;
					}
					break;
				case PropPrototypeId.JunkObject:
					{
						JunkObjectBehavior junkBehaviour = scenePropBehaviour.GetComponent<JunkObjectBehavior>();
						prop->data.junk.givenItem = (Byte)junkBehaviour.givenItem;
						prop->data.junk.neededItem = (Byte)junkBehaviour.neededItem;
						prop->data.junk.meshIndex = junkBehaviour.meshIndex;
					}
					break;
				case PropPrototypeId.EndGoalSink:
					{
						EndGoalSinkBehaviour sink = scenePropBehaviour.GetComponent<EndGoalSinkBehaviour>();
						Node* node = world.get(prop->getNode(0));
						world.get(node->getConnectionPoint(0))->setStaticItemType(world, sink.startingInput);
						break;
					}
				case PropPrototypeId.ResearchNode:
					{
						ResearchNodeBehaviour researchNodeBehaviour = scenePropBehaviour.GetComponent<ResearchNodeBehaviour>();
						NodeBody nodeBody = scenePropBehaviour.GetComponent<NodeBody>();

						prop->data.researchNode.researchId = researchNodeBehaviour.startingResearchId;

						Node* node = world.get(prop->getNode(0));
						// Connection point i takes its fluid and type from the i-th
						// ConnectionPointBody, so both lists must be in the same order.
						for (int i = 0; i < node->connectionPointCount; i++)
						{
							ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
							ConnectionPointBody cpb = nodeBody.connectionPointBodies[i];
							cp->setStaticItemType(world, cpb.fluidType);
							cp->connectionType = cpb.connectionPointType;
						}
						break;
					}
			}

			UnityEngine.Object.Destroy(scenePropBehaviour.gameObject);
		}
	}
}
