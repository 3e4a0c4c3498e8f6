/*
 * Runs the configured games standalone in Unity. Start builds one GameHandler for all games, each
 * with PlayerPrefs persistence named after its content and placeholder tracking, and then one
 * keyboard controller per game. Every Update ticks all input controllers first and the handler
 * second. OnDestroy stops the handler.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
  public class StandaloneGameHandlerController : MonoBehaviour
  {
    public GameData[] games;

    private GameHandler gameHandler;
    private List<InputController> inputControllers;

    void Start()
    {
      inputControllers = new List<InputController>(games.Length);

      List<GameDataAndParameters> gameDataAndParameters = new List<GameDataAndParameters>();
      foreach (GameData eachGameData in games)
      {
        // Persistence is keyed by each game's content name.
        gameDataAndParameters.Add(new GameDataAndParameters()
        {
          gameData = eachGameData,
          gameParameters = new GameParameters()
          {
            dataPersistence = new PlayerPrefsDataPersistance(eachGameData.content.name),
            tracking = new PlaceholderRetroBoxTracking()
          }
        });
      }

      gameHandler = new GameHandler(gameDataAndParameters);

      foreach (GameData eachGameData in games)
      {
        // Each controller writes to its own game's InputState, but all of them read the same
        // keyboard.
        var inputComponent = new KeyboardInputController(eachGameData.inputState);
        inputControllers.Add(inputComponent);
      }
    }

    void Update()
    {
      // Input is ticked before the handler, so the games see this frame's keys.
      foreach (var inputController in inputControllers)
      {
        inputController.Tick();
      }

      gameHandler.Tick();
    }

    void OnDestroy()
    {
      gameHandler.Stop();
    }
  }
}
