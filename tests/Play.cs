// Starts the game as the example does (its scene, its commands) on a data folder of its own.
using System.IO;
using DopplerInteractive.TidyTileMapper.Utilities;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play {
	public static string Start(string dataPath = null) {
		// Without a folder, a new temporary one is made. The engine, asset pools, store and colour
		// tracker are reset before the scene is built.
		dataPath = dataPath ?? Directory.CreateTempSubdirectory("game").FullName;
		EngineHost.Reset();
		AssetPool.ClearPools();
		StorageMap.ClearInstance();
		ColorTracker.Instance.Reset();
		EngineHost.DataPath = dataPath;
		EngineHost.SceneLoader = Scene.Build;
		Scene.Build();
		return dataPath;
	}

	public static void Type(params string[] commands) {
		// Each command is split on spaces and must be accepted by Program.Perform, or the test
		// fails.
		foreach (string command in commands) Assert.True(Program.Perform(command.Split(' ')));
	}

	public static string StartGame(string dataPath = null) {
		dataPath = Start(dataPath);
		// Four seconds reach the title, Space starts the introduction, and three more seconds
		// reach the Game phase.
		Type("wait 4", "Space", "wait 3");
		return dataPath;
	}

	public static T Named<T>(string name) where T : Component {
		return System.Array.Find(Object.FindObjectsOfType(typeof(T)) as T[], c => c.name == name);
	}

	public static GameController Controller { get { return GameController.GetInstance(); } }
	public static GameMap Map { get { return GameMap.GetInstance(); } }
	public static PlayerObject Player { get { return Map.GetPlayer(); } }
}
