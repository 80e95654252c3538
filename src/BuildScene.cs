/*
 * Lists the game's scenes, each tagged with its scene file path.
 */
using UnityEngine;

public enum BuildScene {
    [SceneFilePath("Scenes/Initializing")]
    Initializing,
	[SceneFilePath("Scenes/Menu")]
	Menu,
	[SceneFilePath("Scenes/GamePlay")]
	Game,
	[SceneFilePath("Scenes/TutorialScene")]
    Tutorial
}
