/*
 * Runs the named static test methods, or when no names are given every non-public static method
 * whose name starts with test; a failing assert throws out and ends the run. Most cases start the
 * game as a separate process through runGame, feed it keys on standard input, and check the exit
 * code, the log text or the save file left in a temporary profile folder. testPropsMoveFromScene
 * and testSoundEffects instead build a World or a sound manager in this process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Tests
{
	public static void testsMain(string[] args)
	{
		// With no arguments this picks, for example, testSaveAndLoad but not runGame, playerId or
		// the public testsMain.
		string[] names = args.Length > 0 ? args : typeof(Tests).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Select(m => m.Name).Where(n => n.StartsWith("test")).ToArray();
		foreach (string name in names)
		{
			Debug.Log(name);
			MethodInfo test = typeof(Tests).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
			SUtil.ReleaseAssert(test != null, "Tests: no test named " + name);
			// The delegate is called directly, so an assert's exception reaches the caller
			// unwrapped and no later test runs.
			test.CreateDelegate<Action>()();
		}
		Debug.Log(names.Length + " passed, 0 failed");
	}

	// the game as a user runs it: its own process and profile folder, keys on standard input
	static (int exitCode, string output) runGame(string profileFolder, string keys, string arguments = "")
	{
		// Runs the entry assembly again under dotnet with the given arguments.
		var startInfo = new ProcessStartInfo("dotnet", Assembly.GetEntryAssembly().Location + " " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true };
		// testSaveAndLoad looks for the save under this folder, so each test gets a fresh profile.
		startInfo.Environment["XDG_CONFIG_HOME"] = profileFolder;
		Process process = Process.Start(startInfo);
		process.StandardInput.Write(keys);
		// Closing input is what ends the child's loop; without it ReadToEnd would wait forever.
		process.StandardInput.Close();
		// Output is drained before WaitForExit so a full pipe cannot block the child.
		string output = process.StandardOutput.ReadToEnd();
		process.WaitForExit();
		return (process.ExitCode, output);
	}

	static string playerId(string output)
	{
		// Takes the 36 characters after the first "player id: "; if the log lacks that text,
		// indexing [1] throws.
		return output.Split("player id: ")[1].Substring(0, 36);
	}

	static void testRunGameKeepsPlayerId()
	{
		string profileFolder = Directory.CreateTempSubdirectory().FullName;
		// Both runs share one profile folder, so the second must reuse the id the first stored.
		var first = runGame(profileFolder, "");
		var second = runGame(profileFolder, "");
		SUtil.ReleaseAssert(first.exitCode == 0 && playerId(first.output) == playerId(second.output), first.output + second.output);
	}

	static unsafe void testSaveAndLoad()
	{
		string profileFolder = Directory.CreateTempSubdirectory().FullName;
		string saveFile = Path.Join(profileFolder, "PipeGame/Saves/save.bin");
		var first = runGame(profileFolder, "U\nY\n");
		// With a fresh profile, the log must show the failed load and then the save, matching the
		// U then Y lines.
		SUtil.ReleaseAssert(first.output.Contains("Cannot load save file, no saves available\nSaving to save file"), first.output);

		World world = new World();
		world.load(File.ReadAllBytes(saveFile));
		// Slot 0 is the only player in this save.
		PlayerData* player = world.data.players.items;
		// Three props, as in the example scene.
		SUtil.ReleaseAssert(player->id.ToString() == playerId(first.output) && world.props.count == 3, "");

		// moved on disk: loading puts the player there, and the next save keeps that place
		player->position = new Vector3(7, 8, 9);
		File.WriteAllBytes(saveFile, world.save());
		var second = runGame(profileFolder, "U\nY\n");
		SUtil.ReleaseAssert(second.output.Contains("Loading save file " + saveFile), second.output);
		// Pool.load refills the same buffer, so player still points at slot 0 and sees the
		// reloaded position.
		world.load(File.ReadAllBytes(saveFile));
		SUtil.ReleaseAssertEqual(player->position, new Vector3(7, 8, 9));
	}

	static void testSwitchNetworkMode()
	{
		// Pressing H, J, K and L, one per tick, must not stop the save at Y or the exit with 0.
		var run = runGame(Directory.CreateTempSubdirectory().FullName, "H\nJ\nK\nL\nY\n");
		SUtil.ReleaseAssert(run.exitCode == 0 && run.output.Contains("Saving to save file"), run.output);
	}

	static void testFatalErrorsExitOne()
	{
		var badRunMode = runGame(Path.GetTempPath(), "", "-- no_such_mode");
		SUtil.ReleaseAssert(badRunMode.exitCode == 1 && badRunMode.output.Contains("FATAL ERRROR"), badRunMode.output);
		// An unknown test name or struct name must also end the process with code 1.
		SUtil.ReleaseAssertEqual(runGame(Path.GetTempPath(), "", "-- run_tests testNoSuchTest").exitCode, 1);
		SUtil.ReleaseAssertEqual(runGame(Path.GetTempPath(), "", "-- inspect_padding NoSuchStruct").exitCode, 1);
	}

	static void testInspectPadding()
	{
		var run = runGame(Path.GetTempPath(), "", "-- inspect_padding ConnectionPoint");
		// The size 8 is the 6 used bytes rounded up to the 4-byte alignment of the enum field, and
		// EXIT SUCCESS must follow directly.
		SUtil.ReleaseAssert(run.output.Contains("ConnectionPoint: 8 bytes\n\t0 connectionType: 4 bytes\n\t4 itemType: 1 bytes\n\t5 isStaticItemType: 1 bytes\n\tpadding at 6: 2 bytes\nEXIT SUCCESS"), run.output);
	}

	// the example scene (example/Program.cs) holds a twin-input door, a loot rack and a research node with its NodeBody
	static unsafe void testPropsMoveFromScene()
	{
		World world = new World();
		SystemSync syncer = new SystemSync(world);
		syncer.movePropsFromSceneToSystem(world);
		syncer.sync(world);
		// Afterwards no active PropBehaviour is left in the scene, and the World holds the
		// example's three props in creation order.
		SUtil.ReleaseAssert(GameObject.FindObjectsOfType<PropBehaviour>().Length == 0 && world.props.count == 3, "");

		Node* door = world.get(world.get(new Handle<Prop> { index = 0 })->getNode(0));
		SUtil.ReleaseAssert(door->connectionPointCount == 2 && world.get(door->getConnectionPoint(1))->itemType == ItemType.PowerCell, "");

		Prop* rack = world.get(new Handle<Prop> { index = 1 });
		// The tool rack has no nodeTable entry, so it has no nodes, and its storedAmount starts at
		// maxAmount, 5.
		SUtil.ReleaseAssert(rack->nodeCount == 0 && rack->data.refreshable.storedAmount == 5 && rack->data.refreshable.givenItem == ItemType.HackSpike, "");

		Prop* research = world.get(new Handle<Prop> { index = 2 });
		ConnectionPoint* output = world.get(world.get(research->getNode(0))->getConnectionPoint(1));
		SUtil.ReleaseAssert(research->data.researchNode.researchId == 3 && output->connectionType == ConnectionPointType.Output && output->itemType == ItemType.PlasmaCell, "");

		// Single demands that exactly one object is named ToolRack, and it must sit at the prop's
		// position, (4, 0, 2).
		SUtil.ReleaseAssertEqual(GameObject.FindObjectsOfType<Transform>().Single(t => t.gameObject.name == "ToolRack").position, rack->position);
	}

	static void testSoundEffects()
	{
		// The live and free list objects are set on SystemHolder, so the test can check which of
		// them parents the source.
		Transform liveList = (SystemHolder.instance.liveListObject = new GameObject()).transform;
		Transform freeList = (SystemHolder.instance.freeListObject = new GameObject()).transform;
		var soundEffects = new SoundEffectManager();

		soundEffects.playOnce("placeholder");
		AudioSource source = GameObject.FindObjectsOfType<AudioSource>().Single();
		SUtil.ReleaseAssert(source.isPlaying && source.transform.parent == liveList, "");

		// Moving the stub clock on by the clip's length ends it, because isPlaying compares
		// Time.time with start plus length.
		Time.time += source.clip.length;
		soundEffects.doUpdate();
		SUtil.ReleaseAssert(source.transform.parent == freeList, "");

		soundEffects.playOnce("placeholder");
		SUtil.ReleaseAssert(source.isPlaying && source.transform.parent == liveList, "the free source is used again");

		bool failed = false;
		// An unknown sound name must throw rather than return quietly.
		try { soundEffects.playOnce("no_such_sound"); } catch (Exception) { failed = true; }
		SUtil.ReleaseAssert(failed, "");
	}
}
